// Stand-in for Unity's Transform (the engine is not available here): a hierarchy with local and world placement.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		/// <summary>
		/// Internal in this stub, unlike Unity, where Transform.lossyScale is a public read-only
		/// property.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); }
		}

		// Setting the parent keeps the world position and rotation.
		public Transform parent
		{
			get { return parentT; }
			set
			{
				if ((object)value == parentT || (object)value == this)
					return;
				for (Transform p = value; (object)p != null; p = p.parentT)
				{
					if ((object)p == this)
						return;
				}
				Vector3 worldPos = position;
				Quaternion worldRot = rotation;
				go.ChangeActive(() =>
				{
					SetParentRaw(value);
					position = worldPos;
					rotation = worldRot;
				});
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if ((object)parentT != null)
				parentT.children.Remove(this);
			parentT = value;
			if ((object)value != null)
				value.children.Add(this);
		}

		public Transform root
		{
			get
			{
				Transform r = this;
				while (r.parentT != null)
					r = r.parentT;
				return r;
			}
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public int childCount { get { return children.Count; } }

		// A child by name, or a path of names separated by '/'.
		public Transform FindChild(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform child in current.children)
				{
					if (child.go.name == part)
					{
						found = child;
						break;
					}
				}
				if (found == null)
					return null;
				current = found;
			}
			return current;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f)
				return;
			rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPos + localRot * Vector3.Scale(localScl, p);
			return parentT == null ? local : parentT.TransformPoint(local);
		}

		/// <summary>
		/// Internal in this stub, while Unity's Transform.InverseTransformPoint is public.
		/// </summary>
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentT == null ? p : parentT.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (local - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}
}
