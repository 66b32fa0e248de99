/*
 * Builds and shows the popups: each public method creates one window type through CreateAndShow
 * and passes its arguments unchanged to that window's Initialize, after which WindowManager puts
 * the window on top of its stack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Creates each window: a root GameObject named after the window type with its window component,
/// which builds its own children; then shows it through WindowManager.
/// </summary>
public static class WindowFactory
{
	/// <summary>
	/// The window is made bare as a scene root named after T (for example "VIPWindow"), Initialize
	/// then builds its children and callbacks, and only after that is it pushed to WindowManager,
	/// so the stack never holds a half-built window.
	/// </summary>
	private static void CreateAndShow<T>(Action<T> initialize) where T : Window
	{
		T window = new GameObject(typeof(T).Name).AddComponent<T>();
		initialize(window);
		WindowManager.Show(window);
	}

	/// <summary>
	/// The last two arguments are optional and reach MessageWindow.Initialize as null when left
	/// out.
	/// </summary>
	public static void CreateAndShowMessageWindow(string strMessageKey, bool bShowClose, bool bShowYes, UnityAction onAction, string strButtonKey, UnityAction onOtherAction = null, string strMessageValue = null)
	{
		CreateAndShow<MessageWindow>(w => w.Initialize(strMessageKey, bShowClose, bShowYes, onAction, strButtonKey, onOtherAction, strMessageValue));
	}

	public static void CreateAndShowCrossWindow(UnityAction onClose, RemoteSingleCrossPromoData data)
	{
		CreateAndShow<CrossWindow>(w => w.Initialize(onClose, data));
	}

	public static void CreateAndShowUnlockBallWindow(UnityAction onClose, CustomizableShopElement element)
	{
		CreateAndShow<UnlockBallWindow>(w => w.Initialize(onClose, element));
	}

	public static void CreateAndShowGDPRWindow(UnityAction onClose)
	{
		CreateAndShow<GDPRWindow>(w => w.Initialize(onClose));
	}

	public static void CreateAndShowVIPWindow(UnityAction onClose)
	{
		CreateAndShow<VIPWindow>(w => w.Initialize(onClose));
	}

	/// <summary>
	/// WOFWindow grants the coins itself when spun; onClose runs only after the window has been
	/// hidden.
	/// </summary>
	public static void CreateAndShowWOFWindow(List<Reward> rewards, UnityAction onClose)
	{
		CreateAndShow<WOFWindow>(w => w.Initialize(rewards, onClose));
	}

	/// <summary>
	/// There is no close callback here: TutorialWindow closes itself through its own Close button
	/// with none.
	/// </summary>
	public static void CreateAndShowTutorialWindow(string strText, Sprite sprite, Sprite secSprite)
	{
		CreateAndShow<TutorialWindow>(w => w.Initialize(strText, sprite, secSprite));
	}

	public static void CreateAndShowScoreWindow(UnityAction onReload, UnityAction onNext, int nLevelNo, float fShieldFrom, float fShieldTo, uint nCoins, bool bShowAdditionalReward)
	{
		CreateAndShow<ScoreWindow>(w => w.Initialize(onReload, onNext, nLevelNo, fShieldFrom, fShieldTo, nCoins, bShowAdditionalReward));
	}

	public static void CreateAndShowReviveWindow(UnityAction onReload, UnityAction onRevive)
	{
		CreateAndShow<ReviveWindow>(w => w.Initialize(onReload, onRevive));
	}

	public static void CreateAndShowRateWindow(UnityAction onClose)
	{
		CreateAndShow<RateWindow>(w => w.Initialize(onClose));
	}
}
