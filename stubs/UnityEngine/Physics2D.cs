// Stand-in for Unity's 2D physics queries (Unity engine): Collider2D, BoxCollider2D, Physics2D.RaycastAll, RaycastHit2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public virtual bool OverlapPoint(Vector2 point) => false;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		// The world box: position + offset, size times the lossy scale (rotation ignored).
		public override bool OverlapPoint(Vector2 point)
		{
			Vector3 s = transform.lossyScale, p = transform.position;
			float cx = p.x + offset.x * s.x, cy = p.y + offset.y * s.y;
			float hx = System.Math.Abs(size.x * s.x) / 2, hy = System.Math.Abs(size.y * s.y) / 2;
			return point.x >= cx - hx && point.x <= cx + hx && point.y >= cy - hy && point.y <= cy + hy;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance => 0;
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		/// <summary>With a zero direction: every active, enabled collider containing the point, lowest world z first.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
		{
			var hits = new List<Collider2D>();
			foreach (GameObject go in Host.AllObjects())
				if (go.activeInHierarchy)
					hits.AddRange(go.GetComponents<Collider2D>().Where(c => c.enabled && c.OverlapPoint(origin)));
			return hits.OrderBy(c => c.transform.position.z).Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
		}

		public static Collider2D OverlapPoint(Vector2 point) => RaycastAll(point, Vector2.zero).Select(h => h.collider).FirstOrDefault();
	}
}
