// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera mapping world units to screen pixels.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5;
		public float aspect => (float)Screen.width / Screen.height;

		/// <summary>The first enabled Camera on an active live GameObject tagged "MainCamera", else the first enabled Camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in Host.AllObjects())
					if (go.activeInHierarchy)
						foreach (Camera c in go.GetComponents<Camera>())
							if (c.enabled)
							{
								if (go.tag == "MainCamera") return c;
								first ??= c;
							}
				return first;
			}
		}

		float PixelsPerUnit => Screen.height / (2 * orthographicSize);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) * PixelsPerUnit + Screen.width / 2f, (position.y - c.y) * PixelsPerUnit + Screen.height / 2f, position.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit + c.x, (position.y - Screen.height / 2f) / PixelsPerUnit + c.y, c.z + position.z);
		}
	}
}
