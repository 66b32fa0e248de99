// Stand-in for UnityEngine.Renderer, SpriteRenderer and ParticleSystem (Unity engine): drawing state only, nothing is drawn.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 size { get; set; } = Vector2.one;
	}

	public class ParticleSystem : Component
	{
		bool m_playing;
		float m_startTime;
		float m_duration = 1;
		bool m_loop;
		Color m_startColor = Color.white;

		// isPlaying stays true for main.duration of game time (or until Stop if it loops).
		public bool isPlaying => m_playing && (m_loop || Time.time < m_startTime + m_duration);
		public MainModule main => new MainModule(this);
		public void Play() { m_playing = true; m_startTime = Time.time; }
		public void Play(bool withChildren) => Play();
		public void Stop() => m_playing = false;
		public void Stop(bool withChildren) => Stop();
		/// <summary>
		/// Empty here because no particles exist, whereas Unity's Clear removes the system's live
		/// particles.
		/// </summary>
		public void Clear() { }

		public struct MainModule
		{
			readonly ParticleSystem m_system;
			internal MainModule(ParticleSystem system) => m_system = system;
			/// <summary>
			/// Only value.color is kept; Unity's MinMaxGradient can also hold gradients or
			/// two-color ranges, selected by its mode.
			/// </summary>
			public MinMaxGradient startColor { get => m_system.m_startColor; set => m_system.m_startColor = value.color; }
			public float duration { get => m_system.m_duration; set => m_system.m_duration = value; }
			public bool loop { get => m_system.m_loop; set => m_system.m_loop = value; }
		}

		public struct MinMaxGradient
		{
			public Color color { get; set; }
			public MinMaxGradient(Color color) => this.color = color;
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}
	}
}
