using DG.Tweening;
using MelriNor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The in-game HUD: level number, coins, and the reload, hint and next buttons, which hand their
/// presses to the callbacks given in Initialize. The buttons are off while the level is not
/// playable (spawning a new level, the end-of-level animation, a collision).
/// </summary>
public class HudController : MonoBehaviour
{
	public Text m_levelText;
	public Text m_coinsText;
	public Button m_reloadButton;
	public Button m_hintButton;
	public Button m_nextButton;

	// The GameplayInfo the coins callback is registered with, to unregister from it.
	private GameplayInfo m_info;
	private UnityAction m_onHint;

	public void Initialize(UnityAction onNextLevel, UnityAction onReload, UnityAction onHint)
	{
		ButtonOnPressCallParent.Wire(m_reloadButton, onReload);
		ButtonOnPressCallParent.Wire(m_nextButton, onNextLevel);
		m_onHint = onHint;
		ButtonOnPressCallParent.Wire(m_hintButton, OnHintPressed);

		if (m_info == null)
		{
			m_info = GameplayInfo.Instance;
			m_info.RegisterCoinsChanged(OnCoinsChanged);
		}

		OnCoinsChanged(m_info.m_save.m_nAvailableCoins);
		UpdateLevelText();
		// Off until the level has spawned (OnGameStarted).
		SetButtonsInteractable(false);
	}

	/// <summary>
	/// Hints are free while the free levels last, and with the no-ads-and-hints purchase; past them
	/// a rewarded video acquires the rights for this level, after the player agrees.
	/// </summary>
	private void OnHintPressed()
	{
		MainAnalyticsService.StaticReportEvent(AnalyticsEventName.HINTS_BUTTON_CLICKED);
		PlayerSave save = GameplayInfo.Instance.m_save;
		if (!save.IsHintFreeCompleted() || MapController.Instance.m_hintService.m_bHintRightsAcquired || save.m_bHasNoAdsAndHints)
		{
			// The hint service is switched first: the callback reads its new state.
			MapController.Instance.m_hintService.SwitchEnabled();
			CallOnHint();
		}
		else
		{
			WindowFactory.CreateAndShowMessageWindow("HINT_MESSAGE", true, true,
				() => MainAnalyticsService.StaticReportEvent(AnalyticsEventName.HINTS_BUTTON_NO_CLICKED), null, OnHintYes);
		}
	}

	private void OnHintYes()
	{
		MainAnalyticsService.StaticReportEvent(AnalyticsEventName.HINTS_BUTTON_YES_CLICKED);
		MainAdsService ads = GameController.Instance.m_adsService;
		if (!ads.IsRewardedVideoReady())
			return;

		ads.m_onRewardedFinish += OnHintRewardedFinish;
		ads.ShowRewardedVideo();
	}

	private void OnHintRewardedFinish()
	{
		GameController.Instance.m_adsService.m_onRewardedFinish -= OnHintRewardedFinish;
		HintService hintService = MapController.Instance.m_hintService;
		hintService.m_bHintRightsAcquired = hintService.m_bEnabled = true;
		MainAnalyticsService.StaticReportEvent(AnalyticsEventName.HINT_REWARD_PUZZLE_SOLUTION);
		CallOnHint();
	}

	private void CallOnHint()
	{
		if (m_onHint != null)
			m_onHint();
	}

	private void OnCoinsChanged(ulong nCoins)
	{
		if (m_coinsText != null)
			m_coinsText.text = nCoins.ToString();
	}

	private void UpdateLevelText()
	{
		if (m_levelText != null)
			m_levelText.text = GameplayInfo.Instance.GetDisplayCurrentLevelNo().ToString();
	}

	private void SetButtonsInteractable(bool bInteractable)
	{
		foreach (Button button in new[] { m_reloadButton, m_hintButton, m_nextButton })
		{
			if (button != null)
				button.interactable = bInteractable;
		}
	}

	public void OnGameStarted()
	{
		UpdateLevelText();
		SetButtonsInteractable(true);
	}

	public void OnStartNewLevel()
	{
		UpdateLevelText();
		SetButtonsInteractable(false);
	}

	public void OnReload()
	{
		UpdateLevelText();
		SetButtonsInteractable(true);
	}

	public void OnEndLevel()
	{
		SetButtonsInteractable(false);
	}

	public void OnCollisionStarted()
	{
		SetButtonsInteractable(false);
	}

	public void ShakeAnim()
	{
		transform.DOKill(true);
		transform.DOShakePosition(Constants.COLLISION_EXPLOSIION_DURATION, 0.1f);
	}

	void OnDestroy()
	{
		if (m_info != null)
			m_info.UnregisterCoinsChanged(OnCoinsChanged);
	}
}
