// Stand-in for UnityEngine.MonoBehaviour (Unity engine): messages by name (run by Host) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken, m_enableCalled, m_started, m_pending;
		[NonSerialized] internal List<Coroutine> m_coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_gameObject == null || !m_gameObject.activeInHierarchy || m_destroyed)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = this, m_routine = routine };
			m_coroutines.Add(co);
			Host.s_coroutines.Add(co);
			Host.Advance(co);
			return co;
		}

		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine co in m_coroutines.ToArray()) if (co.m_routine == routine) Host.Finish(co, false); }
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_owner == this) Host.Finish(routine, false); }
		public void StopAllCoroutines() { foreach (Coroutine co in m_coroutines.ToArray()) Host.Finish(co, false); }

		public static void print(object message) => Debug.Log(message);
	}
}
