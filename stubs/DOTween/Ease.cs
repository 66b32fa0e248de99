// Stand-in for DG.Tweening's Ease, LoopType and RotateMode (DOTween): the members the game uses, with the ease curves.
using System;

namespace DG.Tweening
{
	public enum Ease { Unset, Linear, OutSine, InExpo, OutExpo, OutQuad }

	public enum LoopType { Restart, Yoyo, Incremental }

	public enum RotateMode { Fast, FastBeyond360 }

	static class EaseMath
	{
		// Eased progress of t (0..1); Unset is DOTween's default ease, OutQuad.
		public static float Evaluate(Ease ease, float t) => ease switch
		{
			Ease.Linear => t,
			Ease.OutSine => MathF.Sin(t * MathF.PI * 0.5f),
			Ease.InExpo => t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f)),
			Ease.OutExpo => t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t),
			_ => t * (2f - t),
		};
	}
}
