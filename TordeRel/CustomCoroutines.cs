using System.Collections;
using System.Collections.Generic;

namespace TordeRel.Coroutines
{
	public static class CustomCoroutines
	{
		public enum SyncState
		{
			Idle,
			Running
		}

		public enum SyncMode
		{
			StartNowSkipIfAlreadyRunning,
			Incremental
		}

		/// <summary>
		/// Turns an IEnumerable coroutine into the engine's IEnumerator, running every yielded
		/// IEnumerable or IEnumerator in place and handing other values on to the engine.
		/// </summary>
		public static IEnumerator Run(IEnumerable routine)
		{
			var stack = new Stack<IEnumerator>();
			stack.Push(routine.GetEnumerator());
			while (stack.Count > 0)
			{
				var top = stack.Peek();
				if (!top.MoveNext())
				{
					stack.Pop();
					continue;
				}
				var current = top.Current;
				if (current is IEnumerable nested && !(current is string))
					stack.Push(nested.GetEnumerator());
				else if (current is IEnumerator inPlace)
					stack.Push(inPlace);
				else
					yield return current;
			}
		}
	}
}
