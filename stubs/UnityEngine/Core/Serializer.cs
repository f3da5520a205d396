// Stand-in for Unity's serializer defaults (the engine is not available here): no serialized field is left null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serializer
	{
		/// <summary>
		/// Nesting stops after 7 levels in this stub, which is fewer than the 10 levels Unity's
		/// serializer allows.
		/// </summary>
		const int MaxDepth = 7;

		// Before Awake: null serialized strings, lists, arrays and [Serializable] classes get blank values.
		internal static void FillDefaults(object target)
		{
			Fill(target, 1);
		}

		static void Fill(object obj, int depth)
		{
			if (obj == null || depth > MaxDepth)
				return;
			for (Type t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
						continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
						continue;
					if (!IsSerializedField(f.FieldType))
						continue;
					object v = f.GetValue(obj);
					object nv = Value(f.FieldType, v, depth);
					if (!ReferenceEquals(v, nv) || f.FieldType.IsValueType)
						f.SetValue(obj, nv);
				}
			}
		}

		static object Value(Type type, object v, int depth)
		{
			if (type == typeof(string))
				return v ?? "";
			if (typeof(Object).IsAssignableFrom(type))
				return v;
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				if (v == null)
					return Array.CreateInstance(et, 0);
				var array = (Array)v;
				for (int i = 0; i < array.Length; i++)
					array.SetValue(Value(et, array.GetValue(i), depth), i);
				return v;
			}
			if (IsList(type))
			{
				Type et = type.GetGenericArguments()[0];
				if (v == null)
					return Activator.CreateInstance(type);
				var list = (IList)v;
				for (int i = 0; i < list.Count; i++)
					list[i] = Value(et, list[i], depth);
				return v;
			}
			if (IsCustom(type))
			{
				if (v == null)
				{
					if (type.IsValueType || depth + 1 > MaxDepth)
						return v;
					ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					if (ctor == null)
						return v;
					v = ctor.Invoke(null);
				}
				Fill(v, depth + 1);
			}
			return v;
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		// Types the serializer keeps: plain values, strings, objects, engine structs, [Serializable] classes and
		// structs of the game, and one-level arrays and lists of those.
		static bool IsSerializedField(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (IsList(t))
				return IsElement(t.GetGenericArguments()[0]);
			return IsElement(t);
		}

		static bool IsElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsValueType && t.Namespace == "UnityEngine")
				return true;
			return IsCustom(t);
		}

		static bool IsCustom(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t.IsArray || t.IsAbstract || t.IsGenericType || t.IsInterface)
				return false;
			if ((t.Attributes & TypeAttributes.Serializable) == 0)
				return false;
			if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
				return false;
			string ns = t.Namespace ?? "";
			return ns != "System" && !ns.StartsWith("System.") && !ns.StartsWith("Microsoft.");
		}
	}
}
