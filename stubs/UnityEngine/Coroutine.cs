// Stand-in for Unity's yield instructions (Unity engine): Coroutine, YieldInstruction, CustomYieldInstruction,
// WaitForSeconds, WaitForFixedUpdate, AsyncOperation. Host.Frame resumes coroutines on them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal object m_wait;
		internal int m_frame;
		internal float m_until;
		internal bool m_done;
		internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
		internal Coroutine() { }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) => m_seconds = seconds;
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		/// <summary>
		/// Handlers added after completion never run here; Unity invokes them at once.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Complete() { isDone = true; progress = 1; completed?.Invoke(this); }
	}
}
