using UnityEngine;

/// <summary>
/// Base of the game's one-of-a-kind behaviours. Instance is the object assigned to s_instance while it
/// is alive, else the scene's object of that type, else a new GameObject made for it. There is no Awake
/// here: GameController and GameplayInfo assign s_instance in their own Awake, and the other subclasses
/// are found in the scene.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T s_instance;

	// The object found or made by Instance. It is kept apart from s_instance, because a subclass whose
	// Awake has not run yet would otherwise find itself there and destroy itself as a duplicate.
	private static T s_found;

	public static T Instance
	{
		get
		{
			if (s_instance != null)
				return s_instance;

			if (s_found == null)
				s_found = FindObjectOfType<T>();

			if (s_found == null)
				s_found = new GameObject(typeof(T).Name).AddComponent<T>();

			// AddComponent runs Awake, which may have assigned s_instance.
			return s_instance != null ? s_instance : s_found;
		}
	}
}
