/*
 * Keeps one controller alive across scene loads, wires the map, HUD, menus and outside services at
 * start, then drives a private state value through play, win, failure, menus and scene
 * transitions. The map and HUD call back into it, and each handler acts only in the states it
 * lists, so repeated or late callbacks are ignored. Start-up and per-level popups are chained:
 * each window's close callback re-enters the deciding method, and day stamps in the save limit
 * each popup to once a day. An interstitial's close is recorded in a flag that Update consumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class GameController : Singleton<GameController>
{
	/// <summary>
	/// Every callback and button below is gated by these states; a call that arrives in a state a
	/// handler does not list does nothing.
	/// </summary>
	private enum eGameState
	{
		eInitializing,
		ePlaying,
		eWon,
		eTransitionLevelMenu,
		eLevelMenu,
		eTransitionToGame,
		eTransitionPackageMenu,
		ePackageMenu,
		eFailed,
		eGameEnded
	}

	public const string LEVEL_DIR = "Assets/Resources/Levels/";

	public MapController m_mapController;

	public HudController m_hudController;

	public GameParameters m_gameParameters;

	public LevelsMenu m_levelMenu;

	public PackagesMenu m_packagesMenu;

	[HideInInspector]
	public CrossPromoModel m_crossPromo;

	public NotificationService m_notificationService;

	public FacebookService m_facebookService;

	[HideInInspector]
	public SocialServices m_socialService;

	[HideInInspector]
	public MainAdsService m_adsService;

	/// <summary>
	/// Set by the ad-close handler and consumed by Update, which clears it and advances the level
	/// once.
	/// </summary>
	bool m_bAfterInterstitalClosed;

	public DynamicLinksHandler m_dynamicLinkHandler;

	private eGameState m_eState;

	void Awake()
	{
		// A copy arrives whenever a scene holding this object loads; it hands its scene-bound map,
		// HUD and menu references to the surviving instance and destroys itself.
		if (Singleton<GameController>.s_instance != null)
		{
			Singleton<GameController>.s_instance.m_mapController = m_mapController;
			Singleton<GameController>.s_instance.m_hudController = m_hudController;
			Singleton<GameController>.s_instance.m_levelMenu = m_levelMenu;
			Singleton<GameController>.s_instance.m_packagesMenu = m_packagesMenu;

			Destroy(gameObject);
		}
		else
		{
			m_eState = eGameState.eInitializing;

			Singleton<GameController>.s_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	// Use this for initialization
	void Start()
	{
		Singleton<GameplayInfo>.Instance.Initialize(m_gameParameters);

		InitializeManagers();

		int nGameOpen = Singleton<GameplayInfo>.Instance.m_save.m_nGameOpenedNumber;
		// Reports the first ten opens and then every tenth: counts 0 to 9, 10, 20 and 30 report,
		// 15 does not.
		if (nGameOpen < 10 || nGameOpen % 10 == 0)
			MainAnalyticsService.StaticReportEvent("back_" + nGameOpen);
	}

	void InitializeManagers()
	{
		// Subscribes to remote-config changes before the fetch is activated or requested below, so
		// fetched values reach the parameters asset.
		m_gameParameters.Initialize();

		//Add OneSignal
		OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null).HandleNotificationOpened(HandleNotificationOpened).EndInit();

		OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

		//Add Analytics
		new MainAnalyticsService(new List<IAnalyticsService> {
			new FirebaseAnalyticsService(),
			new UnityAnalyticsService(),
		});

		MainAnalyticsService.StaticReportEvent("appStart");

		m_crossPromo = new CrossPromoModel();
		m_crossPromo.Initialize();

		m_mapController.Initialize(OnLevelCompleted, OnLevelFailed, OnReload);

		m_hudController.Initialize(AdvanceToNextLevel, OnReload, OnHintEnabled);
		LocalizationService.Initialize();

		m_socialService = new SocialServices();
		if (Singleton<GameplayInfo>.Instance.m_save.m_bGPSAutoAuthenticate)
			m_socialService.Authenticate();

		RemoteConfig.ActivateFetched();
		RemoteConfig.Fetch(OnRemoteConfigReady);

		m_facebookService.Initialize();

		m_dynamicLinkHandler.Initialize();

		InitializeAdsService();
		BaseTenjin tenjin = Tenjin.getInstance(m_gameParameters.TENJIN_APP_ID);

		if (Singleton<GameplayInfo>.Instance.m_save.m_bIsGDPRAccepted)
			tenjin.OptIn();
		else
			tenjin.OptOut();

		tenjin.Connect();

		m_notificationService.Initialize();

		// On first run the consent window continues straight to DecideStart, skipping the VIP,
		// notification-reward and cross-promo step.
		if (!Singleton<GameplayInfo>.Instance.m_save.m_bIsGDPRShown)
			WindowFactory.CreateAndShowGDPRWindow(DecideStart);
		else
			DecideInitialStart();
	}

	/// <summary>
	/// Shows at most one popup per call and re-enters itself from that popup's close callback, so
	/// several popups chain before DecideStart.
	/// </summary>
	void DecideInitialStart()
	{
		PlayerSave save = Singleton<GameplayInfo>.Instance.m_save;
		if (save.m_bHasVIPSubscription == false && save.m_bIAPEnabled == true)
		{
			// The stamp Y*1000+D (year, day of year) changes once per calendar day because D never
			// exceeds 366; DecideStart shares this field, so the VIP offer cannot appear twice in
			// one day.
			if (save.m_nLastIAPShown != (DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear))
			{
				save.m_nLastIAPShown = DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear;
				WindowFactory.CreateAndShowVIPWindow(DecideInitialStart);
				return;
			}

		}

		// Receiving the reward re-enters this method, while the cross-promo window ends the chain
		// in DecideStart.
		if (m_notificationService.HasNotificationReward())
			m_notificationService.ReceiveReward(DecideInitialStart);
		else if (m_crossPromo.CanShowWindowCrossPromo())
			m_crossPromo.ShowCrossPromoWindow(DecideStart);
		else
			DecideStart();
	}

	static void HandleNotificationOpened(OSNotificationOpenedResult result)
	{
		NotificationService.s_strOpenedNotificationID = result.notification.payload.notificationID;
	}

	void InitializeAdsService()
	{
		var list = new List<IAdService>();

		list.Add(new AppodealAdsService(m_gameParameters.APPODEAL_ANDROID_APP_ID, m_gameParameters.APPODEAL_IOS_APP_ID));

		m_adsService = new MainAdsService(list);
		m_adsService.SetAdRate(m_gameParameters.m_nAdRate);

		var adPriority = new[] { "startapp", };

		m_adsService.Initialize(adPriority, Singleton<GameplayInfo>.Instance.m_save.m_bIsGDPRAccepted);
	}

	void OnRemoteConfigReady()
	{
		Debug.Log("FETCH COMPLETED!!!!");
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// On resume, except during initialization, consent is re-applied to the attribution SDK
		// and it reconnects, with each object null-checked first.
		if (!pauseStatus)
		{
			switch (m_eState)
			{
				case eGameState.eInitializing:
					break;
				default:
					{
						BaseTenjin tenjin = Tenjin.getInstance(m_gameParameters.TENJIN_APP_ID);
						if (tenjin)
						{
							if (Singleton<GameplayInfo>.Instance && Singleton<GameplayInfo>.Instance.m_save && Singleton<GameplayInfo>.Instance.m_save.m_bIsGDPRAccepted)
								tenjin.OptIn();
							else
								tenjin.OptOut();

							tenjin.Connect();
						}
						else
							Debug.Log("Tenjin is NULL!!!");
					}break;
			}
		}
	}



	/// <summary>
	/// Per-level popup chain: the VIP offer once enough levels are played, then the daily wheel,
	/// each once per day stamp and re-entering on close, then the tutorial and spawn.
	/// </summary>
	void DecideStart()
	{
		PlayerSave save = Singleton<GameplayInfo>.Instance.m_save;
		if (m_gameParameters.m_nLVLShowBundleOffer <= save.GetLevelsPlayed() && save.m_bHasVIPSubscription == false && save.m_bIAPEnabled == true)
		{
			if (save.m_nLastIAPShown != (DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear))
			{
				save.m_nLastIAPShown = DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear;
				WindowFactory.CreateAndShowVIPWindow(DecideStart);
				return;
			}

		}

		if (save.m_bHasDailyReward)
		{
			if (save.m_nLastDailyShown != (DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear))
			{
				save.m_nLastDailyShown = DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear;
				WindowFactory.CreateAndShowWOFWindow(m_gameParameters.m_wheelOfFortuneRewards, DecideStart);
				return;
			}
		}

		if (Singleton<GameplayInfo>.Instance.HasTutorialText())
		{
			var level = Singleton<GameplayInfo>.Instance.GetCurrentLevelObject();
			WindowFactory.CreateAndShowTutorialWindow(level.m_tutorialText, level.m_tutorialSprite, level.m_tutorialSecSprite);
			StartCoroutine(Spawn());
		}
		else
			StartCoroutine(Spawn());
	}

	/// <summary>
	/// Switches to playing only after spawning, which is what enables the completion and failure
	/// callbacks.
	/// </summary>
	IEnumerator Spawn()
	{
		yield return new WaitForSeconds(0.3f);

		m_mapController.Spawn();

		m_eState = eGameState.ePlaying;
		m_hudController.OnGameStarted();

		yield return new WaitForSeconds(MelriNor.Constants.BUBBLY_SPAWN_DURATION);
	}

	IEnumerator InitializeNextLevel()
	{
		yield return new WaitForSeconds(0.02f);
		m_mapController.Initialize(OnLevelCompleted, OnLevelFailed, OnReload);


		m_hudController.OnStartNewLevel();

		DecideStart();
	}

	void OnReload()
	{
		// Ignored while initializing, so repeated reload taps cannot start overlapping spawns.
		if (m_eState != eGameState.eInitializing)
		{
			m_eState = eGameState.eInitializing;
			Singleton<GameplayInfo>.Instance.OnReload();
			m_mapController.OnReload();
			m_hudController.OnReload();

			StartCoroutine(Spawn());
		}
	}

	bool TryShowInterstital()
	{
		var save = Singleton<GameplayInfo>.Instance.m_save;
		// Needs ads enabled and the ad-free level count reached; true tells the caller that
		// advancing waits for the ad to close.
		if (save.m_bNoAds == false && save.GetLevelsPlayed() >= m_gameParameters.m_nAdFreeMaxLevel)
		{
			if (m_adsService.IsInterstialAdReady())
			{
				if (m_adsService.ShowIntestitialAd())
				{
					// Counting stops at 50; reports fire for shows 1 to 10, then 20, 30, 40 and
					// 50.
					if (save.m_nInterstialAdsShown < 50)
					{
						save.m_nInterstialAdsShown++;

						if (save.m_nInterstialAdsShown <= 10 || save.m_nInterstialAdsShown % 10 == 0)
							MainAnalyticsService.StaticReportEvent("view_interstetial_" + save.m_nInterstialAdsShown);
					}

					// The handler removes itself on close, so it runs once per shown ad.
					m_adsService.m_onAdClose += OnInterstitialAdClosed;

					return true;
				}
			}
		}
		return false;
	}

	void OnInterstitialAdClosed()
	{
		m_adsService.m_onAdClose -= OnInterstitialAdClosed;
		// The advance is deferred to the next Update rather than run inside the ad callback.
		m_bAfterInterstitalClosed = true;
	}

	IEnumerator WaitAndFinishLevel()
	{
		m_hudController.OnEndLevel();

		yield return new WaitForSeconds(0.35f);
		yield return StartCoroutine(m_mapController.AnimateWin());

		yield return new WaitForSeconds(1.75f);


		GameplayInfo info = Singleton<GameplayInfo>.Instance;

		bool bShowAdditionalReward = false;
		// Extra reward when levels played minus the activation level is a non-negative multiple of
		// the step: activation 5, step 3 gives levels 5, 8, 11; 4 and 6 do not.
		int nPlayedLevels = info.m_save.GetLevelsPlayed() - m_gameParameters.m_nScoreRewardActivateLevel;
		if (nPlayedLevels >= 0)
			bShowAdditionalReward = (nPlayedLevels % m_gameParameters.m_nScoreRewardStep) == 0;

		WindowManager.HideAll();
		// The shield value before this level is the current percentage minus what this level
		// earned.
		WindowFactory.CreateAndShowScoreWindow(OnReload, AdvanceToNextLevel,
			info.GetDisplayCurrentLevelNo(), info.GetCurrentShieldProcentage() - info.GetShieldProcEarnedThisLevel(),
			info.GetCurrentShieldProcentage(), info.GetCoinsEarnedThisLevel(), bShowAdditionalReward);
	}

	IEnumerator WaitAndFailLevel(GameObject head, bool bBomb)
	{
		m_hudController.OnCollisionStarted();

		// Bombs add a delay; then explode, shake after half a duration, implode after one more,
		// and wait one more.
		if (bBomb)
		{
			yield return new WaitForSeconds(MelriNor.Constants.WAIT_BOMB_EXPLODE);
		}

		Singleton<SoundManager>.Instance.PlayCollisionSound();
		StartCoroutine(m_mapController.Explode(head));
		yield return new WaitForSeconds(MelriNor.Constants.COLLISION_EXPLOSIION_DURATION * 0.5f);
		m_hudController.ShakeAnim();
		yield return new WaitForSeconds(MelriNor.Constants.COLLISION_EXPLOSIION_DURATION);
		m_mapController.Implode();
		yield return new WaitForSeconds(MelriNor.Constants.COLLISION_EXPLOSIION_DURATION);

		GameplayInfo info = Singleton<GameplayInfo>.Instance;
		// An active shield absorbs the crash: play resumes without a reload, and the HUD resets
		// only when the map's shield check returns false.
		if (info.IsShieldActive())
		{
			m_eState = eGameState.ePlaying;

			info.ConsumeShield();
			if (!m_mapController.VerifyShieldEndOfLevel())
			{
				m_hudController.OnReload();
			}
		}
		else
		{
			// Reviving fully charges the shield before the reload.
			if (info.GetCurrentLevelObject().m_bShowReviveWindow)
				WindowFactory.CreateAndShowReviveWindow(OnReload, OnRevive);
			else
				OnReload();
		}

	}

	void OnRevive()
	{
		Singleton<GameplayInfo>.Instance.FullyChargeShield();
		OnReload();
	}

	void OnLevelFailed(GameObject head, bool bIsBomb)
	{
		Debug.Log("OnLevelFailed " + m_eState);
		// Switching to failed first makes further collision reports do nothing until the level
		// restarts.
		switch (m_eState)
		{
			case eGameState.ePlaying:
				{
					m_eState = eGameState.eFailed;
					StartCoroutine(WaitAndFailLevel(head, bIsBomb));
				}
				break;
		}

	}

	void OnLevelCompleted()
	{
		// The won state blocks repeat completions and is the only state in which
		// AdvanceToNextLevel acts.
		switch (m_eState)
		{
			case eGameState.ePlaying:
				{
					m_eState = eGameState.eWon;

					Singleton<GameplayInfo>.Instance.OnLevelWon();

					m_socialService.ReportScore(Singleton<GameplayInfo>.Instance.m_save.GetLevelsPlayed(), SocialServicesConfig.GetLeaderboardID());
					StartCoroutine(WaitAndFinishLevel());
				}
				break;
		}
	}

	void AdvanceToNextLevel()
	{
		switch (m_eState)
		{
			case eGameState.eWon:
				{
					if (!TryShowInterstital())
						OnAdvanceToNextLevel();
				}
				break;
		}
	}

	void OnAdvanceToNextLevel()
	{

		// False means no next level exists; the ended state then only allows going to the package
		// menu.
		if (Singleton<GameplayInfo>.Instance.AdvanceToNextLevel())
		{
			m_eState = eGameState.eInitializing;
			m_mapController.EndLevel();

			PlayerSave save = Singleton<GameplayInfo>.Instance.m_save;

			if (save.m_bRateEnabled == true && Singleton<GameplayInfo>.Instance.GetDisplayCurrentLevelNo() >= m_gameParameters.m_nRateGameLevel)
			{
				if (save.m_nLastRateShown != (DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear))
				{
					save.m_nLastRateShown = DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear;
					WindowFactory.CreateAndShowRateWindow(ContinueInitializeNextLevel);
				}
				else
					ContinueInitializeNextLevel();
			}
			else
			{
				ContinueInitializeNextLevel();
			}
		}
		else
		{
			m_eState = eGameState.eGameEnded;
		}
	}

	void ContinueInitializeNextLevel()
	{
		StartCoroutine(InitializeNextLevel());
	}

	IEnumerator GoToScene(int nScene)
	{
		WindowManager.HideAll();
		yield return new WaitForSeconds(0.5f);

		// Callers use 0 for the game, 1 for the package menu and 2 for the level menu; the pending
		// transition state decides what to initialize after loading.
		yield return SceneManager.LoadSceneAsync(nScene);

		switch (m_eState)
		{
			case eGameState.eTransitionLevelMenu:
				{
					m_eState = eGameState.eLevelMenu;
					m_levelMenu.Initialize(GoToPackagesMenu);
				}
				break;
			case eGameState.eTransitionToGame:
				{
					m_eState = eGameState.eInitializing;
					m_mapController.Initialize(OnLevelCompleted, OnLevelFailed, OnReload);
					m_hudController.Initialize(AdvanceToNextLevel, OnReload, OnHintEnabled);

					DecideStart();
				}
				break;
			case eGameState.eTransitionPackageMenu:
				{
					m_eState = eGameState.ePackageMenu;
					m_packagesMenu.Initialize(GoToLevelMenu, GoToGame);
				}
				break;
		}
	}

	public void GoToLevelMenu()
	{
		switch (m_eState)
		{
			case eGameState.ePackageMenu:
				{
					m_eState = eGameState.eTransitionLevelMenu;
					StartCoroutine(GoToScene(2));
				}
				break;
		}
	}

	public void GoToGame()
	{
		switch (m_eState)
		{
			case eGameState.ePackageMenu:
			case eGameState.eLevelMenu:
				{
					m_eState = eGameState.eTransitionToGame;
					StartCoroutine(GoToScene(0));
				}
				break;
		}
	}

	public void GoToPackagesMenu()
	{
		switch (m_eState)
		{
			case eGameState.eGameEnded:
			case eGameState.ePlaying:
			case eGameState.eLevelMenu:
				{
					m_eState = eGameState.eTransitionPackageMenu;

					//change scene
					StartCoroutine(GoToScene(1));
				}
				break;
		}

	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			switch (m_eState)
			{
				case eGameState.ePackageMenu:
					{
						WindowFactory.CreateAndShowMessageWindow("QUIT_MESSAGE", true, true, null, null, Application.Quit);
					}
					break;
				case eGameState.eInitializing:
				case eGameState.ePlaying:
					{
						// In game the back key first closes any open window and asks to quit only
						// when none is open; a message window other than the quit prompt is
						// closed, while the quit prompt stays up.
						var window = WindowManager.StaticIsTopMostWindow<MessageWindow>();
						if (window == null)
						{
							//pause window
							if (WindowManager.StaticHideTopMostWindow() == false)
								WindowFactory.CreateAndShowMessageWindow("QUIT_MESSAGE", true, true, null, null, GoToPackagesMenu);
						}
						else if (window.m_messageText.m_strKey != "QUIT_MESSAGE")
							WindowManager.StaticHideTopMostWindow();
					}
					break;
				case eGameState.eLevelMenu:
					{
						GoToPackagesMenu();
					}
					break;
			}
		}



		if (m_bAfterInterstitalClosed)
		{
			m_bAfterInterstitalClosed = false;
			OnAdvanceToNextLevel();
		}
	}

	void OnHintEnabled()
	{
		m_mapController.OnEnableDisableHints();
	}

}
