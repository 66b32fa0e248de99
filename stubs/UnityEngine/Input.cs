// Stand-in for UnityEngine.Input and UnityEngine.KeyCode (Unity engine): keys pressed through Host.Key.
namespace UnityEngine
{
	public static class Input
	{
		// A key sent by Host.Key is pressed and released within the frame that follows.
		public static bool GetKeyUp(KeyCode key) => Host.s_keys.Contains(key);
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
	}
}
