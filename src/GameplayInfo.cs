/*
 * Keeps the player's level progress, coins, shield and purchase state in a persisted save, with
 * one instance that survives scene loads. Initialize must run first: it prepares the save, works
 * out the current package and level from it, grants the free customizable elements on first launch
 * and starts polling the store for subscription state. Play then goes through OnLevelWon, followed
 * by AdvanceToNextLevel or OnReload, and the current position is a container index, a package
 * index inside it and a level index inside that package. Coin, shield, skin and subscription
 * changes reach listeners added through the Register/UnRegister pairs. The store callbacks
 * OnPurchaseComplete and OnPurchaseFailed apply purchases to the save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class GameplayInfo : Singleton<GameplayInfo>
{
    /// <summary>
    /// Indexed by m_nCurrentPackageContainer; each entry holds m_packages, and each package holds
    /// the m_levelObjects that m_nCurrentLevel indexes.
    /// </summary>
    public List<PackageObjectContainer> m_packageContainer;
    /// <summary>
    /// Set to 0 in Initialize and not changed anywhere else in this class.
    /// </summary>
    private int m_nCurrentPackageContainer;
    /// <summary>
    /// Package index inside the current container; whenever it changes it is copied into
    /// m_save.m_nLastPackagePlayed so the next launch resumes there.
    /// </summary>
    private int m_nCurrentLevelObjectContainer;
    /// <summary>
    /// Shield points, mirrored into m_save.m_nLives on every change; the shield counts as active
    /// once this reaches m_nShieldEnableValue.
    /// </summary>
    private uint m_nCurrentShield;
    /// <summary>
    /// Zero-based level inside the current package; GetDisplayCurrentLevelNo adds the package's
    /// start number for display.
    /// </summary>
    public int m_nCurrentLevel;

    // Delegates
    private UnityAction<float> m_onShieldChanged;
    private UnityAction<CustomizableShopElement> m_onBallSkinChanged;
    private UnityAction<bool> m_onSubscriptionBought;

    /// <summary>
    /// Package picked in the menu, held until GoToLevel applies it.
    /// </summary>
    private int m_nSelectedPackage;

    public PlayerSave m_save;

    private UnityAction<ulong> m_onCoinsChanged;

    /// <summary>
    /// Reward of the last win, read by the result getters and reset to zero by OnReload and
    /// AdvanceToNextLevel.
    /// </summary>
    private uint m_coinsWonThisLevel;
    private uint m_nShieldPointsWonThisLevel;


    private GameParameters m_gameParameters;

    /// <summary>
    /// Only the first instance survives: a later copy destroys its own GameObject and returns
    /// before it can overwrite s_instance.
    /// </summary>
    void Awake()
    {
        if (s_instance != null)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        s_instance = this;

        GameObject.DontDestroyOnLoad(gameObject);
    }

    public void Initialize(GameParameters gameParams)
    {
        // The save must be initialized before any of its fields are read below.
        m_save.Initialize(new PlayerPrefsService("YOUR_PLAYERPREFS_ENCRYPTION_KEY"));

        Singleton<SoundService>.Instance.Initialize();

        m_nCurrentShield = m_save.m_nLives;

        m_nCurrentPackageContainer = 0;
        m_nCurrentLevelObjectContainer = m_save.m_nLastPackagePlayed;
        // Clamps the saved level to the package's last index, e.g. a saved level 12 in a package
        // of 10 levels gives min(12, 9) = 9.
        m_nCurrentLevel = Mathf.Min(m_save.GetLastLevelPlayedFromPackage(m_nCurrentLevelObjectContainer), m_packageContainer[m_nCurrentPackageContainer].m_packages[m_nCurrentLevelObjectContainer].m_levelObjects.Count - 1);

        // A ball selection of -1 is treated as a first launch. The loop walks the elements from
        // last to first, unlocking every free element that no bundle reserves and selecting the
        // default ball and theme; if several are marked default, the one with the lowest index
        // wins because it is assigned last. Only free elements can become the default.
        if (m_save.m_nCurrentCustomizableEl == -1)
        {
            for (int i = gameParams.m_customizableElements.Count-1; i >= 0; --i)
            {
                if (gameParams.m_customizableElements[i].m_nPrice <= 0)
                {
                    if(!gameParams.m_customizableElements[i].m_bIsReservedForPrometheusBundle && !gameParams.m_customizableElements[i].m_bIsReservedForVIPBundle)
                        m_save.SetCustomizableElementUnlocked(gameParams.m_customizableElements[i].m_nID);

                    if (gameParams.m_customizableElements[i].m_eType == eCustomizableType.eBalls && gameParams.m_customizableElements[i].m_bIsDefault)
                        m_save.m_nCurrentCustomizableEl = gameParams.m_customizableElements[i].m_nID;

                    if (gameParams.m_customizableElements[i].m_eType == eCustomizableType.eTheme && gameParams.m_customizableElements[i].m_bIsDefault)
                        m_save.m_nCurrentTheme = gameParams.m_customizableElements[i].m_nID;

                }
            }
        }

        m_gameParameters = gameParams;
        // Counts launches in the save.
        ++m_save.m_nGameOpenedNumber;

        // The coroutine retries every half second until the store has finished initializing.
        StartCoroutine(CheckSubscriptionCoroutine());
    }

    public void RegisterShieldChanged(UnityAction<float> onLivesChanged)
    {
        m_onShieldChanged += onLivesChanged;
    }

    public void RegisterBallSkinChanged(UnityAction<CustomizableShopElement> onBallSkinChanged)
    {
        m_onBallSkinChanged += onBallSkinChanged;
    }

    public void RegisterOnSubscriptionBought(UnityAction<bool> onSubscrBought)
    {
        m_onSubscriptionBought += onSubscrBought;
    }

    public void UnRegisterOnSubscriptionBought(UnityAction<bool> onSubscrBought)
    {
        m_onSubscriptionBought -= onSubscrBought;
    }

    public void UnRegisterBallSkinChanged(UnityAction<CustomizableShopElement> onBallSkinChanged)
    {
        m_onBallSkinChanged -= onBallSkinChanged;
    }
    public void UnRegisterShieldChanged(UnityAction<float> onLivesChanged)
    {
        m_onShieldChanged -= onLivesChanged;
    }

    public void RegisterCoinsChanged(UnityAction<ulong> onCoinsChanged)
    {
        m_onCoinsChanged += onCoinsChanged;
    }

    public void UnregisterCoinsChanged(UnityAction<ulong> onCoinsChanged)
    {
        m_onCoinsChanged -= onCoinsChanged;
    }

    public void OnLivesChanged(int nIncrement, bool bUndo)
    {
    }

    /// <summary>
    /// Ratio of shield points to the activation value, e.g. 3 of 5 gives 0.6; it is not clamped, so
    /// 7 of 5 gives 1.4.
    /// </summary>
    public float GetCurrentShieldProcentage()
    {
        return (float)m_nCurrentShield / m_gameParameters.m_nShieldEnableValue;
    }

    public bool IsShieldActive()
    {
        return (float)m_nCurrentShield / m_gameParameters.m_nShieldEnableValue >= 1.0f;
    }

    public int GetDisplayCurrentLevelNo()
    {
        // E.g. level index 3 in a package starting at 21 displays as 24.
        return m_nCurrentLevel + m_packageContainer[m_nCurrentPackageContainer].m_packages[m_nCurrentLevelObjectContainer].m_nStartLevelNo;
    }

    public LevelObject GetCurrentLevelObject()
    {
        return m_packageContainer[m_nCurrentPackageContainer].m_packages[m_nCurrentLevelObjectContainer].m_levelObjects[m_nCurrentLevel];
    }

    public bool HasTutorialText()
    {
        return m_packageContainer[m_nCurrentPackageContainer].m_packages[m_nCurrentLevelObjectContainer].m_levelObjects[m_nCurrentLevel].m_bIsTutorial;
    }

    public string GetTutorialText()
    {
        return m_packageContainer[m_nCurrentPackageContainer].m_packages[m_nCurrentLevelObjectContainer].m_levelObjects[m_nCurrentLevel].m_tutorialText;
    }

    public void FullyChargeShield()
    {
        // The chained assignment updates the session value and the save together; listeners get a
        // full 1.0.
        m_save.m_nLives = m_nCurrentShield = m_gameParameters.m_nShieldEnableValue;

        if(m_onShieldChanged != null)
            m_onShieldChanged(1.0f);

    }

    public void ConsumeShield()
    {
        // Emptying the shield is mirrored into the save, and listeners get 0.
        m_nCurrentShield = 0;
        m_save.m_nLives = m_nCurrentShield;

        if(m_onShieldChanged != null)
            m_onShieldChanged(0.0f);
    }

    public void OnLevelWon()
    {
        // Rewards are granted only the first time a level is won in the current package; on a
        // replay the reward fields keep what OnReload or AdvanceToNextLevel last set.
        if (!m_save.WasLevelPlayedCurrentPackage(m_nCurrentLevel))
        {
            // E.g. 10 coins per level with a multiplier of 2 gives 20; the coins are added
            // silently and ReceiveEndOfLevelReward notifies listeners later.
            m_coinsWonThisLevel = m_gameParameters.m_nCoinsPerLevel  * m_save.m_nPerLevelCoinMultiplier;
            // No shield points are earned while the shield is already active.
            m_nShieldPointsWonThisLevel = IsShieldActive() ? 0 : m_gameParameters.m_nIncrementShield;

            m_save.m_nLives = m_nCurrentShield += m_nShieldPointsWonThisLevel;
            m_save.m_nAvailableCoins += m_coinsWonThisLevel;
        }

        // The count before marking the level lets the analytics step below fire only when this win
        // actually raised the total.
        int numLevelsPlayedBefore = m_save.GetLevelsPlayed();
        m_save.SetLevelPlayedCurrentPackage(m_nCurrentLevel);
        // Records the following level index as the furthest reached in the last package.
        m_save.SetMaxLevelPlayedLastPackage(m_nCurrentLevel + 1);

        // Finishing the last level of any package except the final one unlocks the next package
        // and points the save at its level 0; in the final package nothing is unlocked here.
        if(m_nCurrentLevel + 1 >= m_packageContainer[m_nCurrentPackageContainer].m_packages[m_nCurrentLevelObjectContainer].m_levelObjects.Count &&
            m_packageContainer[m_nCurrentPackageContainer].m_packages.Count-1 > m_nCurrentLevelObjectContainer)
        {
            m_save.SetPackageUnlocked(m_nCurrentLevelObjectContainer + 1);
            m_save.m_nLastPackagePlayed = m_nCurrentLevelObjectContainer + 1;
            m_save.SetMaxLevelPlayedLastPackage(0);
        }

        // Check if we need to complete the tutorial
        if (!m_save.IsHintTutorialCompleted() && m_save.GetLevelsPlayed() > m_gameParameters.m_nFreeHintMaxLevel)
        {
            // Once more levels than m_nFreeHintMaxLevel have been played, the free-hint period and
            // the hint tutorial are both marked complete, once.
            m_save.SetHintFreeCompleted();
            m_save.SetHintTutorialCompleted();

            // Report Event
            MainAnalyticsService.StaticReportEvent("onboarding_completed");
        }

        int numLevelsPlayedAfter = m_save.GetLevelsPlayed();
        // Reporting depends on the total changing, so replays of already counted levels send
        // nothing.
        if (numLevelsPlayedAfter != numLevelsPlayedBefore)
        {
            // Below 100 every new total is reported; from 100 on only multiples of 5, e.g. 99 and
            // 100 are sent, 101 is not, 105 is.
            if (numLevelsPlayedAfter < 100 || numLevelsPlayedAfter % 5 == 0)
            {
                // Report Event
                MainAnalyticsService.StaticReportEvent("level_completed_" + numLevelsPlayedAfter);
            }
        }    
    }

    public void ReceiveEndOfLevelReward()
    {
        // Pushes the balance that OnLevelWon raised without notifying anyone.
        m_onCoinsChanged(m_save.m_nAvailableCoins);
    }

    public void OnReload()
    {
        m_coinsWonThisLevel = 0;
        m_nShieldPointsWonThisLevel = 0;
    }

    /// <summary>
    /// Returns false only after the last level of the final package: the game is marked finished,
    /// the level index is stepped back so it still points at a real level, and an end window opens
    /// whose callback returns to the packages menu.
    /// </summary>
    public bool AdvanceToNextLevel()
    {
        m_coinsWonThisLevel = 0;
        m_nShieldPointsWonThisLevel = 0;

        ++m_nCurrentLevel;

        bool bAdvance = true;
        // Still inside the current package: only the furthest-reached level is saved.
        if (m_nCurrentLevel < m_packageContainer[m_nCurrentPackageContainer].m_packages[m_nCurrentLevelObjectContainer].m_levelObjects.Count)
        {
            m_save.SetMaxLevelPlayedLastPackage(m_nCurrentLevel);
        }
        else
        {
            // Past the end of a package that is not the last: move to level 0 of the next package
            // and save that position.
            if (m_packageContainer[m_nCurrentPackageContainer].m_packages.Count - 1 > m_nCurrentLevelObjectContainer)
            {
                m_nCurrentLevelObjectContainer++;
                m_nCurrentLevel = 0;

                m_save.m_nLastPackagePlayed = m_nCurrentLevelObjectContainer;
                m_save.SetMaxLevelPlayedLastPackage(m_nCurrentLevel);
            }
            else
            {
                m_save.m_bGameplayFinished = true;
                // Undoes the increment above so GetCurrentLevelObject keeps a valid index.
                --m_nCurrentLevel;

                WindowFactory.CreateAndShowMessageWindow("END_GAME", true, false, Singleton<GameController>.Instance.GoToPackagesMenu, "close");

                bAdvance = false;
            }

           
        }

        return bAdvance;
    }

    public PackageObjectContainer GetCurrentPackageObjectContainer()
    {
        return m_packageContainer[m_nCurrentPackageContainer];
    }

    public void OnLevelSelected(int nSelectedPackage)
    {
        m_nSelectedPackage = nSelectedPackage;
    }

    public int GetSelectedPackage()
    {
        return m_nSelectedPackage;
    }

    /// <summary>
    /// Adds to the unsigned balance and hands listeners the new total.
    /// </summary>
    public void IncrementCoins(uint nCoins)
    {
        m_save.m_nAvailableCoins += nCoins;


        m_onCoinsChanged(m_save.m_nAvailableCoins);
    }

    public bool HasCoinsToBuy(uint nCoins)
    {
        return m_save.m_nAvailableCoins >= nCoins;
    }

    /// <summary>
    /// The balance is checked before subtracting so the unsigned value cannot wrap below zero; on
    /// refusal it returns false and listeners hear nothing.
    /// </summary>
    public bool DecrementCoins(uint nCoins)
    {
        if (m_save.m_nAvailableCoins >= nCoins)
        {
            m_save.m_nAvailableCoins -= nCoins;

            m_onCoinsChanged(m_save.m_nAvailableCoins);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the package stored by OnLevelSelected, so that call comes first; the package is also
    /// saved as the last one played.
    /// </summary>
    public void GoToLevel(int nLevelNo)
    {
        m_nCurrentLevel = nLevelNo;

        m_nCurrentLevelObjectContainer = m_nSelectedPackage;

        m_save.m_nLastPackagePlayed = m_nCurrentLevelObjectContainer;
    }

    /// <summary>
    /// Same ratio as GetCurrentShieldProcentage, applied to this level's gain only.
    /// </summary>
    public float GetShieldProcEarnedThisLevel()
    {
        return (float)m_nShieldPointsWonThisLevel / m_gameParameters.m_nShieldEnableValue;
    }

    public uint GetCoinsEarnedThisLevel()
    {
        return m_coinsWonThisLevel;
    }

    public void OnChangeCurrentSkin(int nID)
    {
        // nID is used as a list index here and in GetCurrentBallSkin, so this relies on each
        // element's m_nID matching its position in m_customizableElements.
        CustomizableShopElement element = m_gameParameters.m_customizableElements[nID];

        // Ball and theme changes both notify the ball-skin listeners; any other type changes
        // nothing.
        switch (element.m_eType)
        {
            case eCustomizableType.eBalls:
                {
                    m_save.m_nCurrentCustomizableEl = nID;
                    m_onBallSkinChanged(element);
                }
                break;
            case eCustomizableType.eTheme:
                {
                    m_save.m_nCurrentTheme = nID;
                    m_onBallSkinChanged(element);
                }
                break;
        }
    }

    public CustomizableShopElement GetCurrentBallSkin()
    {
        return m_gameParameters.m_customizableElements[m_save.m_nCurrentCustomizableEl];
    }

    private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
    {
        var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
        if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
        {
            Debug.Log("The product receipt does not contain enough information");
            return false;
        }
        var store = (string)receipt_wrapper["Store"];
        var payload = (string)receipt_wrapper["Payload"];

        if (payload != null)
        {
            switch (store)
            {
                case "GooglePlay":
                    {
                        var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                        if (!payload_wrapper.ContainsKey("json"))
                        {
                            Debug.Log("The product receipt does not contain enough information, the 'json' field is missing");
                            return false;
                        }
                        var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                        if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload"))
                        {
                            Debug.Log("The product receipt does not contain enough information, the 'developerPayload' field is missing");
                            return false;
                        }
                        var developerPayloadJSON = (string)original_json_payload_wrapper["developerPayload"];
                        var developerPayload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(developerPayloadJSON);
                        if (developerPayload_wrapper == null || !developerPayload_wrapper.ContainsKey("is_free_trial") || !developerPayload_wrapper.ContainsKey("has_introductory_price_trial"))
                        {
                            Debug.Log("The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                            return false;
                        }
                        return true;
                    }
                case "AppleAppStore":
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns false until store initialization completes, then true whatever the subscription
    /// state, which stops the polling coroutine. If the store reports the subscription cancelled or
    /// expired while the save still holds it, no-ads stays on only when another purchase grants it,
    /// and both multipliers are halved to undo the doubling applied at purchase, e.g. 4 back to 2.
    /// </summary>
    bool CheckSubscription()
    {
        if(CodelessIAPStoreListener.initializationComplete)
        {
            Debug.Log("IAP Initialization Completed!"); 
            if (CodelessIAPStoreListener.Instance.IsSubscriptionCancelledOrExpired() && m_save.m_bHasVIPSubscription)
            {
                if(m_save.m_bHasPrometheusBundle || m_save.m_bHasNoAdsAndHints)
                    m_save.m_bNoAds = true;
                else
                    m_save.m_bNoAds = false;

                m_save.m_nPerLevelCoinMultiplier /= 2;
                m_save.m_nDailyRewardMultiplier /= 2;
                m_save.m_bHasVIPSubscription = false;

                Debug.Log("VIP Subscription Cancellled!!!");

                if(m_onSubscriptionBought != null)
                    m_onSubscriptionBought(false);
            }

            return true;
        }
        else
        {
            Debug.Log("IAP Initialization NOT YET Completed!");
            return false;
        }
    }


    /// <summary>
    /// Polls every half second until CheckSubscription succeeds once.
    /// </summary>
    IEnumerator CheckSubscriptionCoroutine()
    {
        while (!CheckSubscription())
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Chooses the grant by product id. Non-consumables are guarded by a save flag, so a repeated
    /// callback does not apply them twice, while each consumable adds coins from m_iapCoinsReward
    /// at positions 0 to 3 every time. After the grant, the price, currency and receipt fields are
    /// passed on as a transaction.
    /// </summary>
    public void OnPurchaseComplete(Product product)
    {
        Debug.Log("OnPurchaseComplete " + product.definition.id);

        switch (product.definition.id)
        {
            case "firenoads":
                {
                    if (!m_save.m_bHasNoAdsAndHints)
                    {
                        m_save.m_bHasNoAdsAndHints = true;
                        m_save.m_bNoAds = true;

                    }
                }
                break;
            case "subscription_2":
                {
                    if (!m_save.m_bHasVIPSubscription)
                    {
                        Debug.Log("STARMAN subscription bought!");

                        m_save.m_bHasVIPSubscription = true;

                        bool bIsNew = false;
                        // Unlocks every VIP-reserved element not yet unlocked; bIsNew becomes true
                        // only when at least one was newly unlocked.
                        for (int i = 0; i < m_gameParameters.m_customizableElements.Count; ++i)
                        {
                            var customizableItem = m_gameParameters.m_customizableElements[i];

                            if(customizableItem.m_bIsReservedForVIPBundle && !m_save.IsCustomizableElementUnlocked(customizableItem.m_nID))
                            {
                                bIsNew = true;
                                m_save.SetCustomizableElementUnlocked(customizableItem.m_nID);
                            }
                        }

                        if (bIsNew)
                        {
                            StartCoroutine(DeliverVIPRewards());
                        }

                        m_save.m_bNoAds = true;
                        // Doubled here and halved again by CheckSubscription when the subscription
                        // lapses.
                        m_save.m_nPerLevelCoinMultiplier *= 2;
                        m_save.m_nDailyRewardMultiplier *= 2;

                        if (!m_save.m_bHasDailyReward)
                        {
                            m_save.m_bHasDailyReward = true;
                        }

                        if (m_onSubscriptionBought != null)
                            m_onSubscriptionBought(true);
                    }
                }
                break;
            case "consumable_1":
                {
                    IncrementCoins(m_gameParameters.m_iapCoinsReward[0]);
                }
                break;
            case "consumable_2":
                {
                    IncrementCoins(m_gameParameters.m_iapCoinsReward[1]);
                }
                break;
            case "consumable_3":
                {
                    IncrementCoins(m_gameParameters.m_iapCoinsReward[2]);
                }
                break;
            case "consumable_4":
                {
                    IncrementCoins(m_gameParameters.m_iapCoinsReward[3]);
                }
                break;
            case "prometheus_bundle":
                {
                    if (!m_save.m_bHasPrometheusBundle)
                    {
                        m_save.m_bNoAds = true;
                        m_save.m_bHasDailyReward = true;
                        m_save.SetCustomizableElementUnlocked(m_gameParameters.m_nPrometheusSkin);

                        IncrementCoins(m_gameParameters.m_nBundlesCoins);
                        // Opens the unlock window for the bundle's skin, indexed by
                        // m_nPrometheusSkin like other element IDs.
                        WindowFactory.CreateAndShowUnlockBallWindow(null, m_gameParameters.m_customizableElements[m_gameParameters.m_nPrometheusSkin]);

                        m_save.m_bHasPrometheusBundle = true;

                        
                    }
                }
                break;

        }

        // Price and currency come from the product metadata; the receipt is parsed as JSON, and
        // the method stops if that gives nothing.
        decimal dec = product.metadata.localizedPrice;
        double unit_price = decimal.ToDouble(dec);
        string iso_currency = product.metadata.isoCurrencyCode;
        var receiptJSON = (Dictionary<string, object>)MiniJson.JsonDecode(product.receipt);

        if (receiptJSON == null) return;

        var json = (string)receiptJSON["Payload"];

        string transaction_id = product.definition.id;

        // The nested payload supplies the "json" and "signature" strings sent with the
        // transaction, which uses the product id as its transaction id and a quantity of 1.
        var Json = (Dictionary<string, object>)MiniJson.JsonDecode(json);
        if (Json != null)
        {
            var inapp_purchase_data = (string)Json["json"];
            var inapp_data_signature = (string)Json["signature"];

            BaseTenjin instance = Tenjin.getInstance(m_gameParameters.TENJIN_APP_ID);
            instance.Transaction(transaction_id, iso_currency, 1, unit_price, null, inapp_purchase_data, inapp_data_signature);
        }
    }

    /// <summary>
    /// Shows an unlock window for every VIP-reserved element, including ones unlocked earlier, half
    /// a second apart.
    /// </summary>
    private IEnumerator DeliverVIPRewards()
    {
        foreach (var element in m_gameParameters.m_customizableElements)
        {
            if(element.m_bIsReservedForVIPBundle)
            {
                WindowFactory.CreateAndShowUnlockBallWindow(null, element);
                yield return new WaitForSeconds(0.5f);
            }

        }
        
    }

    /// <summary>
    /// Closes the pending message window and shows an error unless the user cancelled.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        WindowManager.HideWindow<MessageWindow>();

        if(reason != PurchaseFailureReason.UserCancelled)
            WindowFactory.CreateAndShowMessageWindow("ERROR_MSG", true, false, null, "close");
    }
}
