// Stand-in for Unity's ScriptableObject (the engine is not available here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		static readonly Dictionary<string, Type> byName = new Dictionary<string, Type>();

		// Finds the class by name in every loaded assembly; null (and an error line) when there is none.
		public static ScriptableObject CreateInstance(string className)
		{
			Type type = Find(className);
			if (type == null)
			{
				Engine.Print("error: Instance of " + className + " couldn't be created because there is no script with that name.");
				return null;
			}
			return CreateInstance(type);
		}

		// Also used by the Resources stand-in.
		internal static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serializer.FillDefaults(so);
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
			return so;
		}

		static Type Find(string className)
		{
			Type found;
			if (className == null)
				return null;
			if (byName.TryGetValue(className, out found))
				return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
						found = t;
				}
				if (found != null)
					break;
			}
			if (found != null)
				byName[className] = found;
			return found;
		}
	}
}
