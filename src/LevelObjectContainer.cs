/*
 * Editor-created asset describing a level package: its level number range, unlock requirement,
 * image, name key, two costs and the levels it holds.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelObjectContainer", menuName = "SylaNia/LevelObjectContainer")]
public class LevelObjectContainer : ScriptableObject
{
    public int m_nStartLevelNo;
    public int m_nEndLevelNo;

    public int m_nRequirementToUnlock;

    public Sprite m_packageImage;
    public string m_packageNameID;

    public uint m_nPackageCost;
    public uint m_nPackageCostWithAd;

    public List<LevelObject> m_levelObjects;
}
