using System;

/// <summary>
/// The cross-promotion list as it comes from remote config JSON.
/// </summary>
[Serializable]
public class RemoteCrossPromoData<T>
{
	public T[] m_crossPromoDataArray;
}
