// Stand-in for DG.Tweening's ShortcutExtensions, TweenSettingsExtensions and TweenExtensions (DOTween): the calls the game makes.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		// Kills the tweens whose target is exactly this component; returns how many.
		public static int DOKill(this Component target, bool complete = false)
			=> DOTween.KillWhere(t => ReferenceEquals(t.m_target, target), complete);

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> new TweenerCore<Vector3>(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration, Lerp);

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration, Lerp);

		// Fast turns the shortest way on each axis; FastBeyond360 turns by the whole difference of the Euler angles.
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
			=> new TweenerCore<Vector3>(target, () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, Lerp,
				(start, end) => mode == RotateMode.FastBeyond360 ? end : start + new Vector3(Shortest(end.x - start.x), Shortest(end.y - start.y), Shortest(end.z - start.z)));

		public static Tweener DOScale(this Transform target, float endValue, float duration)
			=> new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, Lerp);

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
			=> new TweenerCore<float>(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration, Lerp);

		// Swings the scale by punch and back past the start (by elasticity), decaying, ending exactly at the start.
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
		{
			int swings = Math.Max(2, (int)(vibrato * duration));
			Vector3[] path = new Vector3[swings + 2];
			for (int i = 1; i <= swings; i++)
				path[i] = punch * ((swings - i + 1f) / swings * (i % 2 == 1 ? 1f : -elasticity));
			return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, Vector3.zero, duration, (start, end, x) => start + OnPath(path, x));
		}

		// Moves the local position to random offsets in the XY plane (each turned about 180 degrees, give or
		// take randomness, from the last), shrinking if fadeOut, and ends exactly where it began.
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			int shakes = Math.Max(2, (int)(vibrato * duration));
			Vector3[] path = new Vector3[shakes + 2];
			float angle = Random(0f, 360f);
			for (int i = 1; i <= shakes; i++)
			{
				if (i > 1) angle += 180f + Random(-randomness, randomness);
				float size = fadeOut ? strength * (shakes - i + 1f) / shakes : strength, a = angle * MathF.PI / 180f;
				path[i] = new Vector3(MathF.Cos(a) * size, MathF.Sin(a) * size, 0f);
			}
			return new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), Vector3.zero, duration, (start, end, x) => start + OnPath(path, x));
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
			=> new TweenerCore<float>(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, Lerp);

		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
			=> new TweenerCore<Color>(target, () => target.color, c => target.color = c, endValue, duration, (a, b, x) => a + (b - a) * x);

		static float Lerp(float a, float b, float x) => a + (b - a) * x;
		static Vector3 Lerp(Vector3 a, Vector3 b, float x) => a + (b - a) * x;
		static float Shortest(float degrees) => ((degrees % 360f) + 540f) % 360f - 180f;
		static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
		static float Random(float min, float max) => min + (float)DOTween.s_random.NextDouble() * (max - min);

		// The offset at progress x (only its fraction counts) along evenly timed points; the path starts and ends at zero.
		static Vector3 OnPath(Vector3[] path, float x)
		{
			float f = (x - MathF.Floor(x)) * (path.Length - 1);
			int i = Math.Min((int)f, path.Length - 2);
			return Lerp(path[i], path[i + 1], f - i);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_ease = ease; return t; }

		public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, t.m_loopType);

		// -1 loops forever; 0 counts as 1.
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t.m_owner != null) return t;
			t.m_loops = loops < 0 ? -1 : Math.Max(1, loops);
			t.m_loopType = loopType;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t.m_owner == null) t.m_delay = delay; return t; }

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_onComplete = action; return t; }

		public static Sequence Append(this Sequence s, Tween t) => s.Insert(s.m_duration, t);

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			if (t != null && t != s && !t.m_killed && t.m_owner == null) s.Add(atPosition, t, null);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval) { s.m_duration += interval; return s; }

		public static Sequence PrependInterval(this Sequence s, float interval) { s.Shift(interval); return s; }

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			if (callback != null) s.Add(s.m_duration, null, callback);
			return s;
		}
	}

	public static class TweenExtensions
	{
		// complete: jumps to the end and calls OnComplete first. A tween inside a sequence is controlled by its sequence.
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.m_killed || t.m_owner != null) return;
			if (complete) t.Complete();
			t.m_killed = true;
			(t as Sequence)?.KillItems();
		}

		// Back to the start values and plays again from the beginning (with its delay if includeDelay).
		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
		{
			if (t == null || t.m_killed || t.m_owner != null) return;
			if (changeDelayTo >= 0f) t.m_delay = changeDelayTo;
			t.Rewind();
			t.m_delayElapsed = includeDelay ? 0f : t.m_delay;
		}
	}
}
