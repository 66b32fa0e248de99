// Stand-in for UnityEngine.Font (Unity engine): a font asset; only its name matters here.
namespace UnityEngine
{
	public class Font : Object
	{
		public Font() { name = ""; }
		public Font(string name) { this.name = name; }
	}
}
