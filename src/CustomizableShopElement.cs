using System;
using UnityEngine;

/// <summary>
/// One ball skin or theme of the shop, set up in the GameParameters asset. m_nID is its index in
/// GameParameters.m_customizableElements.
/// </summary>
[Serializable]
public class CustomizableShopElement
{
	public int m_nID;
	public eCustomizableType m_eType;
	public eFireballType m_fireballType;
	public Sprite m_shopElementIcon;
	public Sprite m_shopElementGlow;
	public bool m_bHasInGameRotation;
	// The ball or theme a first launch starts with.
	public bool m_bIsDefault;
	// Free elements (0 or less) are unlocked at the first launch unless reserved for a bundle.
	public int m_nPrice;
	public bool m_bIsReservedForPrometheusBundle;
	public bool m_bIsReservedForVIPBundle;
}
