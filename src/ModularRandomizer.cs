using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws one of the added items at random, each with a chance proportional to its weight.
/// </summary>
public class ModularRandomizer<T>
{
	private readonly List<T> m_items = new List<T>();
	private readonly List<float> m_weights = new List<float>();
	private float m_fTotalWeight;

	/// <summary>
	/// Only the weight takes part in the draw; the other arguments are accepted for the callers'
	/// signature. A negative weight counts as 0.
	/// </summary>
	public void Add(T item, int nModule, float fWeight, float fWeightStep, bool bEnabled)
	{
		m_items.Add(item);
		m_weights.Add(Mathf.Max(0f, fWeight));
	}

	public bool IsEmpty()
	{
		return m_items.Count == 0;
	}

	public void Initialize()
	{
		m_fTotalWeight = 0f;
		foreach (float fWeight in m_weights)
			m_fTotalWeight += fWeight;
	}

	/// <summary>
	/// A weighted draw; when every weight is 0 all items are equally likely. Default of T when empty.
	/// </summary>
	public T GetRandom()
	{
		if (IsEmpty())
			return default(T);

		if (m_fTotalWeight <= 0f)
			return m_items[Random.Range(0, m_items.Count)];

		float fValue = Random.Range(0f, m_fTotalWeight);
		for (int i = 0; i < m_items.Count; ++i)
		{
			fValue -= m_weights[i];
			if (fValue < 0f)
				return m_items[i];
		}
		// Range's upper end is inclusive: the full total lands on the last weighted item.
		for (int i = m_items.Count - 1; i > 0; --i)
			if (m_weights[i] > 0f)
				return m_items[i];
		return m_items[0];
	}
}
