// Stand-in for Unity's Component (the engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal long order;
		internal bool awoken;
		internal bool started;
		internal bool running;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.transform; } }

		public override string name
		{
			get { return go == null ? base.name : go.name; }
			set
			{
				if (go == null)
					base.name = value;
				else
					go.name = value;
			}
		}

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in go.components)
			{
				if (c is T)
					list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		// Components of this object and its descendants that are active in the hierarchy.
		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(transform, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, List<T> list)
		{
			if (!t.go.activeInHierarchy)
				return;
			foreach (Component c in t.go.components)
			{
				if (c is T)
					list.Add((T)(object)c);
			}
			foreach (Transform child in t.children)
				Collect(child, list);
		}

		// Whether the life-cycle messages treat this component as enabled.
		internal virtual bool isEnabled { get { return true; } }

		internal void ResetRuntimeState()
		{
			destroyed = false;
			awoken = false;
			started = false;
			running = false;
		}
	}
}
