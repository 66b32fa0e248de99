/*
 * Chooses one cross promotion from a JSON list in remote config and gets its images ready for
 * display. Refresh runs on Initialize and whenever RemoteConfig activates new values, and it sends
 * the bundle IDs to the listener on s_showAvailabilityRequest. That listener answers through
 * SetAvailable with the IDs that may be shown. One of them is picked by priority, and its main and
 * optional mini images are loaded from a file cache or downloaded; once every needed sprite is
 * set, the pick moves from m_randomedData to m_dataInUse and isReady turns true. Cached files are
 * tracked with PlayerPrefs flags keyed by the cleaned bundle ID plus URL.
 */
using MelriNor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

public class CrossPromo : Singleton<CrossPromo>
{
    const string c_strEnabledKey        = "crossPromo_enabled";
    const string c_strEnabledMiniKey    = "crossPromoMini_enabled";
    const string c_strCrossPromoJSON    = "crossPromoJSON";

    /// <summary>
    /// Invoked synchronously from Refresh, and the listener answers by calling SetAvailable with
    /// the subset it allows.
    /// </summary>
    public static UnityAction <List<string>> s_showAvailabilityRequest = null; 

    private bool                                    m_bCrossPromoMiniEnabled;
    private bool                                    m_bIsReady;
    private RemoteCrossPromoData<RemoteSingleCrossPromoData>   m_downloadedData;
    /// <summary>
    /// m_randomedData is the pick still loading. m_dataInUse is the last pick whose sprites were
    /// all set, and it stays in use while a new pick loads.
    /// </summary>
    private RemoteSingleCrossPromoData              m_randomedData;
    private RemoteSingleCrossPromoData              m_dataInUse;
    private ModularRandomizer<RemoteSingleCrossPromoData>   m_promoRandomizer;

    private void OnEnable()
    {
        RemoteConfig.m_onChange = (UnityAction) Delegate.Combine(RemoteConfig.m_onChange, new UnityAction(Refresh));
    }

    private void OnDisable()
    {
        RemoteConfig.m_onChange = (UnityAction)Delegate.Remove(RemoteConfig.m_onChange, new UnityAction(Refresh));
    }

    static string RemoveSpecialCharacters(string str)
    {
        return new Regex("[^\\w\\d]").Replace(str, string.Empty);
    }

    public static void Initialize()
    {
        Instance.Refresh();
    }

	private void Refresh()
	{
        // Both switches default to on when remote config has no value for them or has failed.
        bool crossPromoEnabled  = RemoteConfig.GetBool(c_strEnabledKey, true);
        m_bCrossPromoMiniEnabled = RemoteConfig.GetBool(c_strEnabledMiniKey, true);

        if (crossPromoEnabled)
        {
            string data = RemoteConfig.GetString(c_strCrossPromoJSON);
            m_downloadedData = JsonUtility.FromJson<RemoteCrossPromoData<RemoteSingleCrossPromoData>>(data);
            Debug.Log("DOWNLOaDED DATA " + data);

            // When parsing gives null, the earlier pick and ready state stay untouched.
            if (m_downloadedData == null) {
                Debug.Log("No cross promo available remotely or not yet downloaded. Aborting.");
                return;
            }
            PrepareAndSendRequestForAvailablePromo();
        } else {
            // Turning the promo off remotely drops the ready promotion at once, so CrossPromoModel
            // stops offering it. A download still running for the pick is stopped with it.
            StopAllCoroutines();
            m_randomedData = null;
            m_dataInUse     = null;
            m_bIsReady      = false;
        }
	}

    /// <summary>
    /// Collects every bundle ID in the list, duplicates included, and hands them to the listener.
    /// With no listener or no list, the flow stops here and no pick is made.
    /// </summary>
    private void PrepareAndSendRequestForAvailablePromo()
    {
        List <string> bundleIDs = new List<string>();

        if (m_downloadedData.m_crossPromoDataArray != null)
        {
            foreach (RemoteSingleCrossPromoData data in m_downloadedData.m_crossPromoDataArray)
                bundleIDs.Add(data.m_strBundleID);

            if (s_showAvailabilityRequest != null)
                s_showAvailabilityRequest(bundleIDs);
            else
                Debug.Log("There is noone to listen to request! Aborting cross promo initialization");
        } else {
            Debug.Log("DOWNLOaDED DATA is null");
        }
    }

    /// <summary>
    /// Needs a prior Refresh that set m_downloadedData, since the randomizer reads its list.
    /// </summary>
    public static void SetAvailable(List <string> availableForShow)
    {
        Instance.SetupRandomizerAndRandom(availableForShow);
        Instance.Setup();
    }

    private void SetupRandomizerAndRandom(List <string> availableforShow)
    {
        m_promoRandomizer = new ModularRandomizer<RemoteSingleCrossPromoData> ();

        // Only entries whose bundle ID the listener returned are added, each weighted by its
        // m_fPriority.
        foreach (RemoteSingleCrossPromoData crossPromoData in m_downloadedData.m_crossPromoDataArray)
        {
            if(availableforShow.Contains(crossPromoData.m_strBundleID))
                m_promoRandomizer.Add(
                    crossPromoData, 
                    2, 
                    crossPromoData.m_fPriority, 
                    0.0f,
                    true);
        }
        
        // With nothing allowed, m_randomedData keeps its previous value and Setup works on that.
        if (m_promoRandomizer.IsEmpty()) {
            Debug.Log("No cross promo available at this time");
            return;
        }

        m_promoRandomizer.Initialize();
        m_randomedData = m_promoRandomizer.GetRandom();
        Debug.Log("Cross Promo succesfully randomed.");
    }

    private void Setup()
    {
        if (m_randomedData == null)
            return;

        if(string.IsNullOrEmpty(m_randomedData.m_strAppURL))
            return;

        // Skips the download when the promotion already in use has the same main image URL and
        // either the same mini URL or mini disabled, so the same pick is not loaded again.
        if(m_dataInUse != null)
            if(m_dataInUse.m_strImageURL == m_randomedData.m_strImageURL)
                if(m_dataInUse.m_strMiniImageURL == m_randomedData.m_strMiniImageURL || !m_bCrossPromoMiniEnabled)
                    return;

       TryDownload();
    }

    /// <summary>
    /// Each image tries the cached file first, and a flag pointing at an unreadable file is cleared
    /// before the image is downloaded again. StopAllCoroutines drops any download left from an
    /// earlier pick. The mini step calls it only when the main step started no download, so both
    /// downloads for one pick can run together. With mini disabled, only the main image is handled.
    /// </summary>
    private void TryDownload()
    {
        bool bCoroutineStarted = false;

        if(IsCrossPromoSaved(RemoveSpecialCharacters(m_randomedData.m_strBundleID + m_randomedData.m_strImageURL)))
        {
            Texture2D texture = Load(RemoveSpecialCharacters(m_randomedData.m_strBundleID + m_randomedData.m_strImageURL));

            if (texture == null)
            {
                Debug.Log("Unable to open cross promo image. Downloading...");
                SetCrossPromoSavedNoMore(RemoveSpecialCharacters(m_randomedData.m_strBundleID + m_randomedData.m_strImageURL));

                StopAllCoroutines();
                StartCoroutine(DownloadAndCacheImages(m_randomedData.m_strImageURL, m_randomedData.m_strBundleID, false));

                bCoroutineStarted = true;
            } else
                SetupSprite(TextureToSprite(texture), false);
        } else {
            StopAllCoroutines();
            StartCoroutine(DownloadAndCacheImages(m_randomedData.m_strImageURL, m_randomedData.m_strBundleID, false));

            bCoroutineStarted = true;
        }

        if (!m_bCrossPromoMiniEnabled)
            return;

        if (IsCrossPromoSaved(RemoveSpecialCharacters(m_randomedData.m_strBundleID + m_randomedData.m_strMiniImageURL)))
        {
            Texture2D texture = Load(RemoveSpecialCharacters(m_randomedData.m_strBundleID + m_randomedData.m_strMiniImageURL));

            if (texture == null)
            {
                Debug.Log("Unable to open cross promo image. Downloading...");
                SetCrossPromoSavedNoMore(RemoveSpecialCharacters(m_randomedData.m_strBundleID + m_randomedData.m_strMiniImageURL));

                if(!bCoroutineStarted) StopAllCoroutines();
                StartCoroutine(DownloadAndCacheImages(m_randomedData.m_strMiniImageURL, m_randomedData.m_strBundleID, true));
            } else
                SetupSprite(TextureToSprite(texture), true);
        } else {
            if (!bCoroutineStarted) StopAllCoroutines();
            StartCoroutine(DownloadAndCacheImages(m_randomedData.m_strMiniImageURL, m_randomedData.m_strBundleID, true));
        }
    }

    /// <summary>
    /// Called once per image, from the cache path or after a download. The pick becomes the one in
    /// use only when the main sprite exists and the mini sprite exists or mini is off; until then
    /// isReady and data keep their former values.
    /// </summary>
    private void SetupSprite(Sprite sprite, bool mini)
    {
        Debug.Log("Cross promo data downloaded (mini : " + mini + ")");
        if(!mini)
            m_randomedData.m_sprite = sprite;
        else
            m_randomedData.m_miniSprite = sprite;

        if(m_randomedData.m_sprite != null)
            if (m_randomedData.m_miniSprite != null || !m_bCrossPromoMiniEnabled)
            {
                Debug.Log("Cross promo data READY");
                m_dataInUse         = m_randomedData;
                m_randomedData      = null;
                m_bIsReady          = true;
            }
    }

    private void RejectNewData()
    {
        m_randomedData = null;
    }

   /// <summary>
   /// Polls the request each frame until it is done. On success the texture is written to disk and
   /// flagged before the sprite is set, so a later pick of the same URL loads from cache. On a
   /// request error the coroutine ends without a sprite, and the pick never becomes ready.
   /// </summary>
   private IEnumerator DownloadAndCacheImages(string url, string bundleID, bool mini)
    {
        if (!string.IsNullOrEmpty(url))
        {
            Debug.Log("Downloading cross promo image.");
            WWW www = new WWW(url);

            while (!www.isDone)
                yield return null;

            Texture2D texture = null;

            if (string.IsNullOrEmpty(www.error))
            {
                texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                www.LoadImageIntoTexture(texture);
                www.Dispose();
                texture.filterMode = FilterMode.Point;

                SaveTexture(texture, RemoveSpecialCharacters(bundleID + url));
                SetCrossPromoSaved(RemoveSpecialCharacters(bundleID + url));
            } else {
                Debug.LogError("URL error, aborting." + www.error);
                www.Dispose();
                yield break;
            }

            SetupSprite(TextureToSprite(texture), mini);
        } else {
            Debug.LogError("Incorrect cross promo image url: " + url);
        }
    }

    private static Sprite TextureToSprite(Texture2D texture)
    {
        Rect rect = new Rect(0, 0, texture.width, texture.height);
        Vector2 pivot = new Vector2(0.5f, 0.5f);

        return Sprite.Create(texture, rect, pivot);
    }

    private static void SaveTexture(Texture2D texture, string fileName)
    {
        Debug.Log("Caching cross promo image with following fileName: " + fileName + ".jpg");

        byte[]      bytes   = texture.EncodeToPNG();
        // FileMode.Create overwrites any earlier file of the same name under persistentDataPath.
        FileStream  file    = File.Open(Application.persistentDataPath  + "/" + 
                                        fileName + ".jpg", FileMode.Create, FileAccess.Write);

        BinaryWriter    binaryWriter = new BinaryWriter(file);
        binaryWriter.Write(bytes);

        file.Close();
    }

    /// <summary>
    /// Reads the file SaveTexture writes for the same name, and LoadImage failing to decode the
    /// bytes also gives null.
    /// </summary>
    private static Texture2D Load(string fileName)
    {
        Debug.Log("Loading cross promo image from cache with following fileName: " + fileName + ".jpg");
        Texture2D   texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);

        // A missing or unreadable file returns null, so TryDownload falls back to downloading.
        if (!File.Exists(Application.persistentDataPath + "/" + fileName + ".jpg"))
            return null;

        FileStream  file    = new FileStream(Application.persistentDataPath  + "/" + 
                                             fileName + ".jpg", FileMode.OpenOrCreate, FileAccess.Read);

        Byte[] bytes = new Byte[file.Length];
        file.Read(bytes, 0, (int) file.Length);

        bool bLoaded = texture.LoadImage(bytes);
        file.Close();
        texture.filterMode = FilterMode.Point;

        return bLoaded ? texture : null;
    }

    public bool IsCrossPromoSaved(string fileName)
    {
        // A key never set reads as 0, so an image counts as cached only after SetCrossPromoSaved.
        return PlayerPrefs.GetInt(fileName) == 1;
    }

    public void SetCrossPromoSaved(string fileName)
    {
        PlayerPrefs.SetInt(fileName, 1);
    }

    public void SetCrossPromoSavedNoMore(string fileName)
    {
        PlayerPrefs.SetInt(fileName, 0);
    }

    /// <summary>
    /// Once true, this stays true while a later pick loads; only switching the promo off remotely
    /// sets it back to false.
    /// </summary>
    public bool isReady { get { return m_bIsReady; } }
    public RemoteSingleCrossPromoData data { get { return m_dataInUse;  } }

    public static bool isDataReady { get { return Instance.isReady; } }
    public static bool isCrossPromoMiniEnabled { get { return Instance.m_bCrossPromoMiniEnabled; } }

    public static RemoteSingleCrossPromoData currentData { get { return Instance.data; } }
}
