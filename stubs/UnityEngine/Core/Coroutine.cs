// Stand-in for Unity's Coroutine (the engine is not available here): a routine stepped by Engine each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly List<Coroutine> waiters = new List<Coroutine>();
		internal object wait;
		internal double resumeAt;
		internal int lastStepFrame = -1;
		internal bool finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal override bool keepWaiting { get { return !finished; } }

		internal bool waitsForEndOfFrame { get { return wait is WaitForEndOfFrame; } }

		// Whether what the routine yielded lets it go on now.
		internal bool Ready()
		{
			if (wait is WaitForSeconds)
				return Time.now >= resumeAt - 1e-6;
			if (wait is WaitForEndOfFrame)
				return false;
			if (wait is YieldInstruction)
				return !((YieldInstruction)wait).keepWaiting;
			return true;
		}

		// Runs the routine up to its next yield; a yielded IEnumerator runs as a child first.
		internal void Resume()
		{
			if (finished)
				return;
			lastStepFrame = Engine.frameCount;
			while (true)
			{
				if (stack.Count == 0)
				{
					Finish(true);
					return;
				}
				IEnumerator e = stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Engine.PrintException(ex);
					Finish(false);
					return;
				}
				if (finished)
					return;
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator)
				{
					stack.Push((IEnumerator)y);
					continue;
				}
				wait = y;
				if (y is WaitForSeconds)
					resumeAt = Time.now + ((WaitForSeconds)y).seconds;
				else if (y is Coroutine && !((Coroutine)y).finished)
					((Coroutine)y).waiters.Add(this);
				return;
			}
		}

		internal void Stop()
		{
			Finish(false);
		}

		void Finish(bool notify)
		{
			if (finished)
				return;
			finished = true;
			stack.Clear();
			wait = null;
			if (!notify)
				return;
			// Whoever waits on this routine goes on at once.
			foreach (Coroutine w in waiters.ToArray())
			{
				if (!w.finished && w.wait == this && w.OwnerCanRun())
					w.Resume();
			}
			waiters.Clear();
		}

		internal bool OwnerCanRun()
		{
			return !owner.destroyed && owner.go != null && !owner.go.destroyed && owner.go.activeInHierarchy;
		}
	}
}
