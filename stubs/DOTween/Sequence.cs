// Stand-in for DG.Tweening.Sequence (DOTween): tweens and callbacks placed on one timeline that plays (and loops) as one tween.
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		// A tween or a callback at its place on the timeline; m_done once passed in the current loop.
		sealed class Item
		{
			public float m_start, m_end;
			public Tween m_tween;
			public TweenCallback m_callback;
			public bool m_done;
		}

		readonly List<Item> m_items = new List<Item>();
		int m_loop;         // the loop being played
		float m_local;      // position within it

		internal Sequence() { }

		internal void Add(float at, Tween tween, TweenCallback callback)
		{
			Item item = new Item { m_start = at, m_end = at, m_tween = tween, m_callback = callback };
			if (tween != null)
			{
				// A nested tween is played by the sequence only, never on its own and never forever.
				tween.m_owner = this;
				if (tween.m_loops < 0) tween.m_loops = 1;
				item.m_end = at + tween.m_delay + tween.FullDuration;
			}
			// Kept sorted by start (stable), so tweens that start later read values left by earlier ones.
			int i = m_items.Count;
			while (i > 0 && m_items[i - 1].m_start > at) i--;
			m_items.Insert(i, item);
			if (item.m_end > m_duration) m_duration = item.m_end;
		}

		internal void Shift(float interval)
		{
			foreach (Item item in m_items) { item.m_start += interval; item.m_end += interval; }
			m_duration += interval;
		}

		internal override bool Goto(float position)
		{
			m_started = true;
			float full = FullDuration;
			int loop;
			float local;
			if (position >= full) { loop = m_loops < 0 ? 0 : m_loops - 1; local = m_duration; }
			else { loop = (int)(position / m_duration); local = position - loop * m_duration; }
			m_position = position;
			while (m_loop < loop)
			{
				if (!Advance(m_duration)) return false;
				if (m_killed) return true;
				m_loop++;
				RewindItems();
			}
			return Advance(local);
		}

		// Plays the current loop up to local time b: every item not yet passed whose start b has reached.
		bool Advance(float b)
		{
			m_local = b;
			for (int i = 0; i < m_items.Count && !m_killed; i++)
			{
				Item item = m_items[i];
				if (item.m_done || b < item.m_start) continue;
				if (item.m_callback != null) { item.m_done = true; DOTween.Call(item.m_callback); continue; }
				Tween t = item.m_tween;
				float c = b - item.m_start - t.m_delay;
				if (c < 0f) continue;
				if (!t.Goto(System.MathF.Min(c, t.FullDuration))) return false;
				if (c >= t.FullDuration) { item.m_done = true; DOTween.Call(t.m_onComplete); }
			}
			return true;
		}

		void RewindItems()
		{
			m_local = 0f;
			for (int i = m_items.Count - 1; i >= 0; i--)
			{
				m_items[i].m_done = false;
				m_items[i].m_tween?.Rewind();
			}
		}

		internal override void Rewind()
		{
			m_position = 0f;
			m_loop = 0;
			RewindItems();
		}

		internal void KillItems()
		{
			foreach (Item item in m_items)
			{
				if (item.m_tween == null) continue;
				item.m_tween.m_killed = true;
				(item.m_tween as Sequence)?.KillItems();
			}
		}
	}
}
