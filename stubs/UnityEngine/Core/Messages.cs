// Stand-in for Unity's script messaging (the engine is not available here): finds message methods by exact name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly MethodInfo[] none = new MethodInfo[0];

		// The methods of that name with at most one parameter, declared by the most derived class that has one.
		internal static MethodInfo[] Find(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				cache[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found))
				return found;
			found = none;
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				var list = new List<MethodInfo>();
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						list.Add(m);
				}
				if (list.Count > 0)
				{
					found = list.ToArray();
					break;
				}
			}
			byName[name] = found;
			return found;
		}

		internal static bool Send(object target, string name)
		{
			return Send(target, name, null, false);
		}

		// Calls the message on the target; an exception is printed and the caller goes on. False when there is no such method.
		internal static bool Send(object target, string name, object arg, bool hasArg)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			if (methods.Length == 0)
				return false;
			MethodInfo pick = null;
			if (hasArg)
			{
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && Accepts(ps[0].ParameterType, arg))
					{
						pick = m;
						break;
					}
				}
			}
			if (pick == null)
			{
				foreach (MethodInfo m in methods)
				{
					if (m.GetParameters().Length == 0)
						pick = m;
				}
			}
			if (pick == null && !hasArg)
				pick = methods[0];
			if (pick == null)
			{
				Engine.Print("error: Failed to call function " + name + " of class " + target.GetType().Name + ": the argument does not match");
				return true;
			}
			object[] args = null;
			ParameterInfo[] parameters = pick.GetParameters();
			if (parameters.Length == 1)
			{
				Type pt = parameters[0].ParameterType;
				object value = hasArg ? arg : null;
				if (value == null && pt.IsValueType)
					value = Activator.CreateInstance(pt);
				args = new object[] { value };
			}
			try
			{
				object result = pick.Invoke(target, args);
				if (result is IEnumerator && target is MonoBehaviour)
					((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Engine.PrintException(e.InnerException ?? e);
			}
			return true;
		}

		static bool Accepts(Type parameterType, object arg)
		{
			if (arg == null)
				return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
			return parameterType.IsInstanceOfType(arg);
		}

		// SendMessage: every component of an active object that has the method, disabled ones included.
		internal static bool SendToObject(GameObject g, string name, object arg, bool hasArg, bool requireReceiver)
		{
			bool found = false;
			if (!g.destroyed && g.activeInHierarchy)
			{
				foreach (Component c in g.components.ToArray())
				{
					if (!c.destroyed && Send(c, name, arg, hasArg))
						found = true;
				}
			}
			if (!found && requireReceiver)
				Engine.Print("error: SendMessage " + name + " has no receiver!");
			return found;
		}
	}
}
