// Stand-in for Unity's player loop (the engine is not available here): the host API that builds scenes and runs frames.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Engine
	{
		sealed class Scene
		{
			internal string name;
			internal int buildIndex;
			internal Action build;
		}

		// Every printed line goes through Print, which hands it to Output.
		public static Action<string> Output = Console.WriteLine;
		public static float fixedStep = 1f / 30f;
		public static bool quitRequested;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "standin-persistent-data");
		public static string resourcesPath = "Resources";
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		// Raised by Reset so that other stand-ins can clear their static state.
		public static event Action Resetting;

		public static int frameCount { get; private set; }

		// Every object and component alive, in creation order, and the running coroutines.
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static long nextOrder;
		internal static bool building;

		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<string, Scene> scenesByName = new Dictionary<string, Scene>();
		static readonly Dictionary<int, Scene> scenesByIndex = new Dictionary<int, Scene>();
		static Scene pendingScene;
		static bool loadedOnce;
		static List<string> pendingClicks = new List<string>();
		static List<string> clicks = new List<string>();

		public static void Print(string line)
		{
			if (Output != null)
				Output(line);
		}

		internal static void PrintException(Exception e)
		{
			Print("error: " + e);
		}

		// --- scenes ---

		public static void RegisterScene(string name, int buildIndex, Action build)
		{
			var s = new Scene { name = name, buildIndex = buildIndex, build = build };
			scenesByName[name] = s;
			scenesByIndex[buildIndex] = s;
		}

		// The load happens at the start of the next frame.
		public static void LoadScene(string name)
		{
			Scene s;
			if (name != null && scenesByName.TryGetValue(name, out s))
				pendingScene = s;
			else
				Print("error: Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
		}

		public static void LoadScene(int index)
		{
			Scene s;
			if (scenesByIndex.TryGetValue(index, out s))
				pendingScene = s;
			else
				Print("error: Level '' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
		}

		static void DoLoad(Scene s)
		{
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.destroyed && (object)g.transform.parentT == null && !g.dontDestroy)
					DestroyNow(g);
			}
			building = true;
			try
			{
				s.build();
			}
			catch (Exception e)
			{
				PrintException(e);
			}
			finally
			{
				building = false;
			}
			foreach (Component c in components.ToArray())
			{
				if (!c.destroyed && !c.awoken && c.go.activeInHierarchy)
					Wake(c);
			}
			if (loadedOnce)
			{
				foreach (Component c in components.ToArray())
				{
					if (!c.destroyed && c.awoken && c.go.activeInHierarchy)
						Messages.Send(c, "OnLevelWasLoaded", s.buildIndex, true);
				}
			}
			loadedOnce = true;
		}

		// --- frames ---

		public static void Step()
		{
			if (pendingScene != null)
			{
				Scene s = pendingScene;
				pendingScene = null;
				DoLoad(s);
			}
			frameCount++;
			// Time moves by exactly fixedStep each frame in this stub, unlike Unity, where a
			// frame's time is the real time that passed.
			Time.now += fixedStep;
			Input.NextFrame();
			foreach (Component c in components.ToArray())
			{
				if (!c.destroyed && c.running && !c.started)
				{
					c.started = true;
					Messages.Send(c, "Start");
				}
			}
			// One FixedUpdate and one physics step run per frame here, unlike Unity, which runs
			// FixedUpdate zero, one or several times a frame as the elapsed time needs.
			Call("FixedUpdate");
			PhysicsWorld.Step(fixedStep);
			Call("Update");
			ResumeCoroutines();
			clicks = pendingClicks;
			pendingClicks = new List<string>();
			// OnGUI runs once a frame here, unlike Unity, which calls it at least twice a frame,
			// for layout and for repaint, and again for each input event.
			Call("OnGUI");
			clicks.Clear();
			EndOfFrame();
			DestroyPending();
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		// Sends the message to every started, running component.
		static void Call(string message)
		{
			foreach (Component c in components.ToArray())
			{
				if (!c.destroyed && c.running && c.started)
					Messages.Send(c, message);
			}
		}

		static void ResumeCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.finished)
					continue;
				if (!co.OwnerCanRun())
				{
					co.Stop();
					continue;
				}
				if (co.lastStepFrame != frameCount && co.Ready())
					co.Resume();
			}
			coroutines.RemoveAll(co => co.finished);
		}

		static void EndOfFrame()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.finished || !co.waitsForEndOfFrame)
					continue;
				if (co.OwnerCanRun())
					co.Resume();
				else
					co.Stop();
			}
			coroutines.RemoveAll(co => co.finished);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner == (object)owner)
					co.Stop();
			}
		}

		// --- life cycle ---

		// Serializer defaults, Awake, then OnEnable if enabled and still active.
		internal static void Wake(Component c)
		{
			if (c.awoken || c.destroyed)
				return;
			c.awoken = true;
			Serializer.FillDefaults(c);
			Messages.Send(c, "Awake");
			if (!c.destroyed && c.go.activeInHierarchy && c.isEnabled)
				Enable(c);
		}

		internal static void Enable(Component c)
		{
			if (c.running || c.destroyed)
				return;
			c.running = true;
			Messages.Send(c, "OnEnable");
		}

		internal static void Disable(Component c)
		{
			if (!c.running)
				return;
			c.running = false;
			Messages.Send(c, "OnDisable");
		}

		internal static void Activated(GameObject g)
		{
			if (building)
				return;
			foreach (Component c in g.components.ToArray())
			{
				if (c.destroyed || !g.activeInHierarchy)
					continue;
				if (!c.awoken)
					Wake(c);
				else if (c.isEnabled)
					Enable(c);
			}
		}

		internal static void Deactivated(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				Disable(c);
				if (c is MonoBehaviour)
					StopCoroutines((MonoBehaviour)c);
			}
		}

		// --- destruction ---

		internal static void QueueDestroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed || pendingDestroy.Contains(obj))
				return;
			pendingDestroy.Add(obj);
		}

		static void DestroyPending()
		{
			for (int round = 0; round < 100 && pendingDestroy.Count > 0; round++)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list)
					DestroyNow(o);
			}
		}

		// OnDisable then OnDestroy; for a GameObject, on all its components and its children's.
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed)
				return;
			if (obj is GameObject)
			{
				var g = (GameObject)obj;
				var tree = new List<GameObject>();
				GameObject.Collect(g.transform, tree);
				foreach (GameObject o in tree)
					Deactivated(o);
				foreach (GameObject o in tree)
				{
					foreach (Component c in o.components.ToArray())
					{
						if (c.awoken && !c.destroyed)
							Messages.Send(c, "OnDestroy");
					}
				}
				foreach (GameObject o in tree)
				{
					foreach (Component c in o.components)
						c.destroyed = true;
					o.destroyed = true;
				}
				g.transform.SetParentRaw(null);
			}
			else if (obj is Transform)
			{
				Print("error: Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component)
			{
				var c = (Component)obj;
				Disable(c);
				if (c is MonoBehaviour)
					StopCoroutines((MonoBehaviour)c);
				if (c.awoken)
					Messages.Send(c, "OnDestroy");
				c.destroyed = true;
				if (c.go != null)
					c.go.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		// --- input ---

		public static void SetButton(string name, bool down)
		{
			Input.SetButton(name, down);
		}

		public static void SetAxis(string name, float value)
		{
			Input.SetAxis(name, value);
		}

		// The touches of the next frame only.
		public static void SetTouches(params Touch[] touches)
		{
			Input.SetTouches(touches);
		}

		// --- GUI ---

		// GUI.Button(rect, label) is true for that label in the next OnGUI pass.
		public static void ClickGUI(string label)
		{
			pendingClicks.Add(label);
		}

		internal static bool ConsumeGUIClick(string label)
		{
			return clicks.Remove(label);
		}

		// --- world ---

		// The live components of that type, in creation order.
		internal static List<T> LiveObjects<T>()
		{
			var list = new List<T>();
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T)
					list.Add((T)(object)c);
			}
			return list;
		}

		// Back to a blank world: no objects, no scenes, time 0, no input; nothing is called on the objects.
		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
					c.destroyed = true;
			}
			foreach (Coroutine co in coroutines.ToArray())
				co.Stop();
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			scenesByName.Clear();
			scenesByIndex.Clear();
			pendingScene = null;
			loadedOnce = false;
			building = false;
			nextOrder = 0;
			frameCount = 0;
			Time.now = 0.0;
			quitRequested = false;
			pendingClicks.Clear();
			clicks.Clear();
			Input.Reset();
			PlayerPrefs.Forget();
			PhysicsWorld.Reset();
			Application.Reset();
			Random.Reseed();
			if (Resetting != null)
				Resetting();
		}
	}
}
