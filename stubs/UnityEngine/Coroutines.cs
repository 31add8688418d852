// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. What a coroutine may yield.
using System.Collections;

namespace UnityEngine
{
	public sealed class WaitForEndOfFrame
	{
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}
	}
}
