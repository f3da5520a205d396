// Stand-in for Unity's physics step (the engine is not available here): moves bodies, stops them at solid boxes, sends contact messages.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class PhysicsWorld
	{
		const float Touch = 1e-3f;

		// Pairs in contact after the last step, with whether the pair is a trigger pair.
		static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

		internal static void Reset()
		{
			contacts.Clear();
		}

		internal static void Step(float dt)
		{
			var bodies = new List<Rigidbody>();
			var colliders = new List<Collider>();
			foreach (Component c in Engine.components.ToArray())
			{
				if (c.destroyed || !c.go.activeInHierarchy)
					continue;
				if (c is Rigidbody)
					bodies.Add((Rigidbody)c);
				else if (c is Collider && ((Collider)c).enabled)
					colliders.Add((Collider)c);
			}
			foreach (Rigidbody rb in bodies)
				rb.Integrate(dt);

			var bodyOf = new Dictionary<Collider, Rigidbody>();
			foreach (Collider c in colliders)
				bodyOf[c] = c.attachedRigidbody;

			var now = new Dictionary<(Collider, Collider), bool>();
			var order = new List<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					Rigidbody ra = bodyOf[a];
					Rigidbody rb = bodyOf[b];
					if ((object)ra == null && (object)rb == null)
						continue;
					if ((object)ra == (object)rb)
						continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger)
						Separate(a, b, ra, rb);
					if (!Overlap(a.WorldBox(), b.WorldBox()))
						continue;
					now[(a, b)] = trigger;
					order.Add((a, b));
				}
			}

			var before = contacts;
			contacts = now;
			foreach (var pair in order)
			{
				bool trigger = now[pair];
				bool was;
				bool known = before.TryGetValue(pair, out was) && was == trigger;
				if (trigger)
					Raise(pair.Item1, pair.Item2, known ? "OnTriggerStay" : "OnTriggerEnter", true);
				else if (!known)
					Raise(pair.Item1, pair.Item2, "OnCollisionEnter", false);
			}
			foreach (var old in before)
			{
				if (now.ContainsKey(old.Key))
					continue;
				// No Exit when one side was disabled, deactivated or destroyed.
				if (!Usable(old.Key.Item1) || !Usable(old.Key.Item2))
					continue;
				Raise(old.Key.Item1, old.Key.Item2, old.Value ? "OnTriggerExit" : "OnCollisionExit", old.Value);
			}
		}

		static bool Usable(Collider c)
		{
			return !c.destroyed && c.enabled && c.go != null && !c.go.destroyed && c.go.activeInHierarchy;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x + Touch && bmin.x <= amax.x + Touch
				&& amin.y <= bmax.y + Touch && bmin.y <= amax.y + Touch
				&& amin.z <= bmax.z + Touch && bmin.z <= amax.z + Touch;
		}

		// Pushes a body out of a solid box along the axis of least penetration, leaving the faces touching.
		static void Separate(Collider a, Collider b, Rigidbody ra, Rigidbody rb)
		{
			Bounds ba = a.WorldBox();
			Bounds bb = b.WorldBox();
			float px = System.Math.Min(ba.max.x - bb.min.x, bb.max.x - ba.min.x);
			float py = System.Math.Min(ba.max.y - bb.min.y, bb.max.y - ba.min.y);
			float pz = System.Math.Min(ba.max.z - bb.min.z, bb.max.z - ba.min.z);
			if (px <= 0f || py <= 0f || pz <= 0f)
				return;
			// The body that moves is pushed; with two bodies, the faster one.
			Rigidbody mover = ra;
			float sign = 1f;
			if ((object)mover == null || ((object)rb != null && rb.velocity.sqrMagnitude > ra.velocity.sqrMagnitude))
			{
				mover = rb;
				sign = -1f;
			}
			Vector3 d = ba.center - bb.center;
			Vector3 push;
			if (px <= py && px <= pz)
				push = new Vector3(d.x >= 0f ? px : -px, 0f, 0f);
			else if (py <= pz)
				push = new Vector3(0f, d.y >= 0f ? py : -py, 0f);
			else
				push = new Vector3(0f, 0f, d.z >= 0f ? pz : -pz);
			mover.transform.position = mover.transform.position + push * sign;
		}

		// Sends the message to both sides: each collider's object and, if different, its rigidbody's object.
		static void Raise(Collider a, Collider b, string message, bool trigger)
		{
			Send(a, b, message, trigger);
			Send(b, a, message, trigger);
		}

		static void Send(Collider self, Collider other, string message, bool trigger)
		{
			object arg = trigger ? (object)other : new Collision(other);
			Deliver(self.go, message, arg);
			Rigidbody rb = self.attachedRigidbody;
			if ((object)rb != null && (object)rb.go != (object)self.go)
				Deliver(rb.go, message, arg);
		}

		static void Deliver(GameObject g, string message, object arg)
		{
			if (g.destroyed || !g.activeInHierarchy)
				return;
			foreach (Component c in g.components.ToArray())
			{
				if (!c.destroyed && c.awoken)
					Messages.Send(c, message, arg, true);
			}
		}
	}
}
