// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data asset object with no GameObject.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Host.Send(so, "Awake");
			Host.Send(so, "OnEnable");
			return so;
		}
	}
}
