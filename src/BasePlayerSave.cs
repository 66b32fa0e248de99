/*
 * Holds a PlayerSaveData read from an ISaveService string and writes it back at most once per
 * frame. Initialize runs once and turns the stored string into data through StringEncrypt and
 * JsonUtility. Subclasses change m_saveData and call Sync, which only sets a flag. Update then
 * serializes and stores the data and raises m_onChange, so many Sync calls in one frame give a
 * single write and a single notification.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class BasePlayerSave : MonoBehaviour
{
    private bool         m_bIsSaveScheduled;
    private bool         m_bInitialized;
    private ISaveService m_save;
    protected PlayerSaveData  m_saveData;

    public UnityAction m_onChange { get; set; }

    /// <summary>
    /// Repeat calls are ignored, so the first service passed stays bound. Enabling the component
    /// and activating its GameObject lets Update run.
    /// </summary>
    public void Initialize(ISaveService save) 
    {
        if (!m_bInitialized)
        {
            m_save = save;
            m_saveData = GetDecryptedObject(save.GetSave());
            m_bInitialized = true;
            enabled = true;
            gameObject.SetActive(true);
        }
    }

    private static string GetEncryptedString(object data) {
        if (data == null) {
            Debug.LogWarning("Cannot encrypt null data.");
            return string.Empty;
        }
        return StringEncrypt.Encrypt(JsonUtility.ToJson(data));
    }

    /// <summary>
    /// A null or empty string gives a fresh PlayerSaveData, and JSON that fails to parse is logged
    /// and also gives a fresh one.
    /// </summary>
    private static PlayerSaveData GetDecryptedObject(string data) {
        if (string.IsNullOrEmpty(data)) {
            return new PlayerSaveData();
        }
        
        PlayerSaveData playerSaveData = new PlayerSaveData();
        string decoded = StringEncrypt.Decrypt(data);

        try {
            playerSaveData = JsonUtility.FromJson<PlayerSaveData>(decoded);
        } catch (Exception) {
            Debug.LogError("Invalid encrypted player save: " + data);
            Debug.LogError("Invalid decrypted player save: " + decoded);
        }
        return playerSaveData;
    }

    protected void Sync() 
    {
        m_bIsSaveScheduled = true;
    }

    void Update()
    {
        if (m_bIsSaveScheduled) {
            DoSync();
        }
    }

    private void DoSync()
    {
        m_save.SetSave(GetEncryptedString(m_saveData));
        DispatchOnChange();
        m_bIsSaveScheduled = false;
    }
    
    private void DispatchOnChange() 
    {
        if (m_onChange != null) {
            m_onChange.Invoke();
        }
    }
}
