using System;

/// <summary>
/// One slot of the daily wheel of fortune (GameParameters.m_wheelOfFortuneRewards).
/// </summary>
[Serializable]
public class Reward
{
	public uint m_nCoins;
}
