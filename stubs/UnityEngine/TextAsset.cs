// Stand-in for UnityEngine.TextAsset (Unity engine): a text or binary file loaded as an asset.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
		// Host-side: a text asset over a file's bytes (Resources.Load).
		public TextAsset(byte[] bytes) { m_bytes = bytes; name = ""; }

		public string text => Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
		public byte[] bytes => m_bytes;
		public override string ToString() => text;
	}
}
