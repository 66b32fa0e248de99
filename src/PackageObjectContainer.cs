/*
 * Editor-created asset holding the list of level package containers.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PackageObjectContainer", menuName = "SylaNia/PackageObjectContainer")]
public class PackageObjectContainer : ScriptableObject
{
    public List<LevelObjectContainer> m_packages;
}
