// Stand-in for UnityEngine.AudioSource and AudioClip (Unity engine): a device's sound; each play prints one line.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		/// <summary>
		/// Only Stop clears this here; Unity also clears it when a non-looping clip finishes.
		/// </summary>
		public bool isPlaying { get; private set; }

		public void PlayOneShot(AudioClip clip) => Host.Print($"[Audio] PlayOneShot {ClipName(clip)}{Muted}");
		public void PlayOneShot(AudioClip clip, float volumeScale) => PlayOneShot(clip);
		public void Play() { isPlaying = true; Host.Print($"[Audio] Play {ClipName(clip)}{Muted}"); }
		public void Stop() => isPlaying = false;

		string Muted => mute || volume <= 0 ? " (muted)" : "";
		static string ClipName(AudioClip c) => c != null ? c.name : "none";
	}
}
