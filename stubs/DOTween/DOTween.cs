// Stand-in for DG.Tweening.DOTween (DOTween): the tween manager, advanced by the engine stand-in once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> s_tweens = new List<Tween>();
		internal static System.Random s_random = new System.Random(1);

		static DOTween()
		{
			Host.s_onFrame += Update;
			Host.s_onReset += () => { s_tweens.Clear(); s_random = new System.Random(1); };
		}

		public static Sequence Sequence() => new Sequence();

		public static int Kill(object targetOrId, bool complete = false) => KillWhere(t => ReferenceEquals(t.m_target, targetOrId), complete);

		internal static void Add(Tween t) => s_tweens.Add(t);

		// Kills (optionally completing) every playing tween that is not inside a sequence and matches; returns the count.
		internal static int KillWhere(Predicate<Tween> match, bool complete)
		{
			int count = 0;
			foreach (Tween t in s_tweens.ToArray())
			{
				if (t.m_killed || t.m_owner != null || !match(t)) continue;
				count++;
				t.Kill(complete);
			}
			return count;
		}

		// Tweens created during this frame's update wait for the next frame; killed ones are dropped.
		static void Update(float delta)
		{
			int count = s_tweens.Count;
			for (int i = 0; i < count && i < s_tweens.Count; i++)
			{
				Tween t = s_tweens[i];
				if (!t.m_killed && t.m_owner == null) t.Update(delta);
			}
			s_tweens.RemoveAll(t => t.m_killed || t.m_owner != null);
		}

		// Runs a tween callback; an exception in it is logged, as Unity logs it, and the frame goes on.
		internal static void Call(TweenCallback callback)
		{
			if (callback == null) return;
			try { callback(); }
			catch (Exception e) { Debug.LogError($"{e.GetType().Name}: {e.Message}"); }
		}
	}
}
