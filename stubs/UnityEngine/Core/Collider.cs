// Stand-in for Unity's Collider, BoxCollider and Collision (the engine is not available here): axis-aligned boxes.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// Set by the host's scene builders.
		public bool isTrigger { get; set; }

		public Bounds bounds { get { return WorldBox(); } }

		internal virtual Bounds WorldBox()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// The rigidbody on this object or, failing that, on the nearest parent.
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.parentT)
				{
					Rigidbody rb = t.go.GetComponent<Rigidbody>();
					if ((object)rb != null)
						return rb;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// Rotation is ignored: the box stays aligned with the world axes.
		internal override Bounds WorldBox()
		{
			Vector3 scale = transform.lossyScale;
			Vector3 s = Vector3.Scale(size, scale);
			s = new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z));
			return new Bounds(transform.position + Vector3.Scale(center, scale), s);
		}
	}

	public class Collision
	{
		readonly Collider other;

		internal Collision(Collider other)
		{
			this.other = other;
		}

		public Collider collider { get { return other; } }
	}
}
