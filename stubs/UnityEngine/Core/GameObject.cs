// Stand-in for Unity's GameObject (the engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool dontDestroy;
		Transform t;

		public GameObject()
		{
			name = "New Game Object";
			t = new Transform();
			Attach(t);
			Engine.objects.Add(this);
		}

		// A copy's bare object for Instantiate: same name and active flag, placed under parent.
		internal GameObject(GameObject source, Transform parent)
		{
			name = source.name;
			activeSelfFlag = source.activeSelfFlag;
			t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
			Attach(t);
			t.SetParentRaw(parent);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return t; } }

		public bool activeSelf { get { return activeSelfFlag; } }

		internal bool activeInHierarchy
		{
			get { return activeSelfFlag && (t.parentT == null || t.parentT.go.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			ChangeActive(() => activeSelfFlag = value);
		}

		// Sets the active flag of this object and of all its descendants.
		public void SetActiveRecursively(bool state)
		{
			ChangeActive(() => SetFlags(t, state));
		}

		static void SetFlags(Transform tr, bool state)
		{
			tr.go.activeSelfFlag = state;
			foreach (Transform child in tr.children)
				SetFlags(child, state);
		}

		// Applies a change, then enables or disables the components of every object whose activeInHierarchy changed.
		internal void ChangeActive(Action change)
		{
			var objs = new List<GameObject>();
			Collect(t, objs);
			var was = new bool[objs.Count];
			for (int i = 0; i < objs.Count; i++)
				was[i] = objs[i].activeInHierarchy;
			change();
			for (int i = 0; i < objs.Count; i++)
			{
				GameObject g = objs[i];
				if (g.destroyed || g.activeInHierarchy == was[i])
					continue;
				if (was[i])
					Engine.Deactivated(g);
				else
					Engine.Activated(g);
			}
		}

		internal static void Collect(Transform tr, List<GameObject> list)
		{
			list.Add(tr.go);
			foreach (Transform child in tr.children)
				Collect(child, list);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
				return ReplaceTransform(type);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (r.type != null && GetComponent(r.type) == null)
					AddComponent(r.type);
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (!Engine.building && activeInHierarchy)
				Engine.Wake(c);
			return c;
		}

		// Adding a RectTransform replaces the plain Transform, keeping its place and children.
		Transform ReplaceTransform(Type type)
		{
			if (t.GetType() == type)
				return t;
			var n = (Transform)Activator.CreateInstance(type, true);
			n.go = this;
			n.order = t.order;
			n.localPosition = t.localPosition;
			n.localRotation = t.localRotation;
			n.localScale = t.localScale;
			n.parentT = t.parentT;
			if (n.parentT != null)
				n.parentT.children[n.parentT.children.IndexOf(t)] = n;
			foreach (Transform child in t.children)
			{
				child.parentT = n;
				n.children.Add(child);
			}
			components[components.IndexOf(t)] = n;
			int at = Engine.components.IndexOf(t);
			if (at >= 0)
				Engine.components[at] = n;
			t.destroyed = true;
			t = n;
			return n;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			c.order = Engine.nextOrder++;
			components.Add(c);
			Engine.components.Add(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			}
			return null;
		}

		// First active object with that name.
		public static GameObject Find(string name)
		{
			// Only an exact name matches here, unlike Unity, whose Find also takes a path of names
			// joined by slashes.
			foreach (GameObject g in Engine.objects)
			{
				if (!g.destroyed && g.name == name && g.activeInHierarchy)
					return g;
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			Messages.SendToObject(this, methodName, null, false, true);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.SendToObject(this, methodName, value, true, options != SendMessageOptions.DontRequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			var objs = new List<GameObject>();
			Collect(t, objs);
			bool found = false;
			foreach (GameObject g in objs)
			{
				if (!g.destroyed && g.activeInHierarchy && Messages.SendToObject(g, methodName, null, false, false))
					found = true;
			}
			if (!found && options != SendMessageOptions.DontRequireReceiver)
				Engine.Print("error: BroadcastMessage " + methodName + " has no receiver!");
		}
	}
}
