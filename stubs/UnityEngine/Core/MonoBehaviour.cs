// Stand-in for Unity's MonoBehaviour (the engine is not available here): scripts and their coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Runs the routine's first step at once; returns null when the object is inactive, as the engine does.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (destroyed || go == null || !go.activeInHierarchy)
			{
				Engine.Print("error: Coroutine couldn't be started because the game object '" + (go == null ? "" : go.name) + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			co.Resume();
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in Engine.coroutines.ToArray())
			{
				if (co.owner == this && co.routine == routine)
					co.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
