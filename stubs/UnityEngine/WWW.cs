// Stand-in for UnityEngine.WWW (Unity engine, obsolete web request): downloads in the background with HttpClient
// (http/https) or reads a file:// URL from disk; polled through isDone, which turns true on a later frame.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();

		readonly Task m_task;
		readonly int m_startFrame;
		byte[] m_bytes;
		string m_error;

		public WWW(string url)
		{
			this.url = url;
			m_startFrame = Time.frameCount;
			m_task = Task.Run(Fetch);
		}

		public string url { get; }

		/// <summary>True once the request finished, at the earliest on the frame after it was made.</summary>
		public bool isDone => m_task.IsCompleted && Time.frameCount != m_startFrame;

		/// <summary>Null on success, else the failure (HTTP status, missing file...).</summary>
		public string error => isDone ? m_error : null;

		public byte[] bytes => isDone && m_bytes != null ? m_bytes : Array.Empty<byte>();

		public string text => Encoding.UTF8.GetString(bytes);

		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(2, 2);
				LoadImageIntoTexture(tex);
				return tex;
			}
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
			if (!isDone) throw new InvalidOperationException("WWW is not finished downloading yet");
			if (m_bytes != null) texture.LoadImage(m_bytes);
		}

		/// <summary>Frees the request; nothing is held here beyond the downloaded bytes.</summary>
		public void Dispose() => m_bytes = null;

		async Task Fetch()
		{
			try
			{
				if (url == null) throw new ArgumentNullException(nameof(url));
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					m_bytes = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
					return;
				}
				using HttpResponseMessage response = await s_client.GetAsync(url);
				m_bytes = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Cannot read file: " + e.Message : e.Message;
			}
		}
	}
}
