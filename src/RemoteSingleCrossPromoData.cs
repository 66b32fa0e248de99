using System;
using UnityEngine;

/// <summary>
/// One promoted app from the remote config JSON. The sprites are made from the downloaded images at run
/// time and are not part of the JSON.
/// </summary>
[Serializable]
public class RemoteSingleCrossPromoData
{
	public string m_strBundleID;
	public string m_strAppURL;
	public string m_strImageURL;
	public string m_strMiniImageURL;
	// Weight of this app in the random pick.
	public float m_fPriority;

	[NonSerialized]
	public Sprite m_sprite;
	[NonSerialized]
	public Sprite m_miniSprite;
}
