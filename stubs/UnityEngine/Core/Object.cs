// Stand-in for Unity's Object (the engine is not available here): null tests see destroyed objects as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		static bool IsLive(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return IsLive(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null)
				return !IsLive(b);
			if ((object)b == null)
				return !IsLive(a);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		// Same object, or null compared with a destroyed one (so lists and dictionaries still find destroyed objects).
		public override bool Equals(object other)
		{
			if (ReferenceEquals(this, other))
				return true;
			return other == null && destroyed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Destroyed at the end of the current frame.
		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored in this stub; Unity refuses to destroy an asset
			// unless it is true.
			Engine.DestroyNow(obj);
		}

		// Marks the root object of a GameObject or component so that scene loads keep it.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
				go = ((Component)target).go;
			if ((object)go == null)
				return;
			go.transform.root.go.dontDestroy = true;
		}

		public static Object Instantiate(Object original)
		{
			if (!IsLive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject)
				return Cloner.CloneGameObject((GameObject)original);
			if (original is Component)
			{
				Component c = (Component)original;
				GameObject copy = Cloner.CloneGameObject(c.go);
				int index = c.go.components.IndexOf(c);
				return copy.components[index];
			}
			Object clone = original.ShallowCopy();
			clone.destroyed = false;
			clone.name = original.name + "(Clone)";
			return clone;
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}
	}

	// Copies a GameObject tree for Instantiate: a memberwise copy of each component, with the references to
	// objects inside the copied tree pointed at their copies.
	internal static class Cloner
	{
		internal static GameObject CloneGameObject(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			var made = new List<Component>();
			GameObject root = CopyTree(original, null, map, made);
			root.name = original.name + "(Clone)";
			root.transform.localPosition = original.transform.position;
			root.transform.localRotation = original.transform.rotation;
			foreach (Component c in made)
				Remap(c, map);
			if (!Engine.building)
			{
				foreach (Component c in made)
				{
					if (!c.destroyed && c.go.activeInHierarchy)
						Engine.Wake(c);
				}
			}
			return root;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> made)
		{
			var dst = new GameObject(src, parent);
			map[src] = dst;
			foreach (Component c in src.components)
			{
				Component copy;
				if (c is Transform)
				{
					copy = dst.transform;
					Transform t = (Transform)c;
					dst.transform.localPosition = t.localPosition;
					dst.transform.localRotation = t.localRotation;
					dst.transform.localScale = t.localScale;
				}
				else
				{
					// A memberwise copy keeps every field, serialized or not, and shares nested
					// class instances with the original, unlike Unity, which copies a component
					// through serialization.
					copy = (Component)c.ShallowCopy();
					copy.ResetRuntimeState();
					dst.Attach(copy);
					made.Add(copy);
				}
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children)
				CopyTree(child.go, dst.transform, map, made);
			return dst;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (IsEngineBase(t))
					continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object)
					{
						Object mapped;
						if (map.TryGetValue((Object)v, out mapped))
							f.SetValue(c, mapped);
					}
					else if (v is Array && !f.IsInitOnly)
					{
						Array copy = (Array)((Array)v).Clone();
						for (int i = 0; i < copy.Length; i++)
						{
							Object mapped;
							if (copy.GetValue(i) is Object o && map.TryGetValue(o, out mapped))
								copy.SetValue(mapped, i);
						}
						f.SetValue(c, copy);
					}
					else if (v is IList && v.GetType().IsGenericType && !f.IsInitOnly)
					{
						IList copy = (IList)Activator.CreateInstance(v.GetType());
						foreach (object item in (IList)v)
						{
							Object mapped;
							copy.Add(item is Object o && map.TryGetValue(o, out mapped) ? mapped : item);
						}
						f.SetValue(c, copy);
					}
				}
			}
		}

		// The engine's own base classes keep their bookkeeping fields as the copy set them.
		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(RectTransform);
		}
	}
}
