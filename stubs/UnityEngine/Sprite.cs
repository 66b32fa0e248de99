// Stand-in for UnityEngine.Sprite (Unity engine): a rectangle of a texture with a pivot, drawn by renderers.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
		public Vector2 pivot { get; private set; }

		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			if (texture == null) return null;
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(rect.width * pivot.x, rect.height * pivot.y), name = "" };
		}

		// Host-side: a named blank placeholder sprite (100 x 100 transparent pixels, one world unit), for the
		// start program and tests, which have no image files of the game.
		public static Sprite Blank(string name)
		{
			Sprite sprite = Create(new Texture2D(100, 100) { name = name }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			return sprite;
		}
	}
}
