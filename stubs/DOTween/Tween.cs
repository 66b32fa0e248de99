// Stand-in for DG.Tweening's Tween, Tweener and TweenCallback (DOTween): a timed change of one value over game time.
using System;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal object m_target;
		internal float m_duration, m_delay, m_delayElapsed, m_position;
		internal int m_loops = 1;
		internal LoopType m_loopType;
		internal Ease m_ease;
		internal TweenCallback m_onComplete;
		internal bool m_killed, m_started;
		internal Sequence m_owner;

		internal Tween() => DOTween.Add(this);

		// Time of all loops (after the delay); infinite for loops -1.
		internal float FullDuration => m_duration <= 0f ? 0f : m_loops < 0 ? float.PositiveInfinity : m_duration * m_loops;

		internal bool TargetDestroyed => m_target is UnityEngine.Object o && o == null;

		// Renders the tween at a position 0..FullDuration (starting it first if needed); false if it must be killed.
		internal abstract bool Goto(float position);

		// Back to position 0: started tweens show their start values again.
		internal abstract void Rewind();

		// One frame of a tween that is not inside a sequence.
		internal void Update(float delta)
		{
			if (TargetDestroyed) { m_killed = true; return; }
			if (m_delayElapsed < m_delay)
			{
				m_delayElapsed += delta;
				if (m_delayElapsed < m_delay) return;
				delta = m_delayElapsed - m_delay;
				m_delayElapsed = m_delay;
			}
			float full = FullDuration, position = MathF.Min(m_position + delta, full);
			if (!Goto(position)) { m_killed = true; return; }
			if (position >= full && !m_killed) Finish();
		}

		// Jumps to the end (finite loops only) and calls OnComplete; used by Kill(true) and DOKill(true).
		internal void Complete()
		{
			if (m_killed || m_loops < 0 || m_owner != null) return;
			m_delayElapsed = m_delay;
			if (Goto(FullDuration)) Finish(); else m_killed = true;
		}

		void Finish()
		{
			m_killed = true;
			DOTween.Call(m_onComplete);
		}
	}

	public abstract class Tweener : Tween
	{
		// Sets the value at progress x: loop index plus eased progress within the loop (x = 0 start, 1 end value).
		internal abstract void Apply(float x);

		internal abstract void Startup();

		internal override bool Goto(float position)
		{
			if (TargetDestroyed) return false;
			if (!m_started) { m_started = true; Startup(); }
			float full = FullDuration;
			int loop;
			float t;
			if (position >= full) { loop = m_loops < 0 ? 0 : m_loops - 1; t = 1f; }
			else { loop = (int)(position / m_duration); t = position / m_duration - loop; }
			m_position = position;
			if (m_loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
			float e = EaseMath.Evaluate(m_ease, t);
			Apply(m_loopType == LoopType.Incremental ? loop + e : e);
			return true;
		}

		internal override void Rewind()
		{
			m_position = 0f;
			if (m_started && !TargetDestroyed) Apply(0f);
		}
	}

	// The tweener of one value of type T, read through a getter when it starts and written through a setter.
	sealed class TweenerCore<T> : Tweener
	{
		readonly Func<T> m_getter;
		readonly Action<T> m_setter;
		readonly Func<T, T, float, T> m_evaluate;   // (start, end, x) -> value
		readonly Func<T, T, T> m_endFromStart;      // optional: the end value once the start is known
		readonly T m_endValue;
		T m_start, m_end;

		internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> evaluate, Func<T, T, T> endFromStart = null)
		{
			m_target = target;
			m_getter = getter;
			m_setter = setter;
			m_endValue = endValue;
			m_duration = duration;
			m_evaluate = evaluate;
			m_endFromStart = endFromStart;
		}

		internal override void Startup()
		{
			m_start = m_getter();
			m_end = m_endFromStart == null ? m_endValue : m_endFromStart(m_start, m_endValue);
		}

		internal override void Apply(float x) => m_setter(m_evaluate(m_start, m_end, x));
	}
}
