using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stack of open windows, the last shown on top. Hiding a window destroys its GameObject.
/// Windows destroyed some other way (a scene load) are dropped from the stack when next looked at.
/// </summary>
public static class WindowManager
{
	private static readonly List<Window> s_windows = new List<Window>();

	public static void Show(Window window)
	{
		s_windows.Add(window);
	}

	public static void Hide(Window window)
	{
		s_windows.Remove(window);

		if (window != null && !window.IsClosed)
		{
			window.MarkClosed();
			window.gameObject.SetActive(false);
			Object.Destroy(window.gameObject);
		}
	}

	private static Window GetTopMost()
	{
		s_windows.RemoveAll(w => w == null || w.IsClosed);
		return s_windows.Count > 0 ? s_windows[s_windows.Count - 1] : null;
	}

	/// <summary>
	/// The top window when it is a T, else null.
	/// </summary>
	public static T StaticIsTopMostWindow<T>() where T : class
	{
		return GetTopMost() as T;
	}

	/// <summary>
	/// Dismisses the top window (its close callback runs); false when no window is open.
	/// </summary>
	public static bool StaticHideTopMostWindow()
	{
		Window top = GetTopMost();
		if (top == null)
			return false;

		top.OnBackPressed();
		return true;
	}

	public static void HideWindow<T>()
	{
		foreach (Window window in s_windows.ToArray())
		{
			if (window is T)
				Hide(window);
		}
	}

	public static void HideAll()
	{
		foreach (Window window in s_windows.ToArray())
			Hide(window);
	}
}
