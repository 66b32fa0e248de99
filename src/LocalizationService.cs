/*
 * Picks one language entry from the parameters asset, loads its comma-separated text into a
 * key-to-string dictionary, and answers lookups with optional format arguments. Initialize must
 * run before GetLocalization, because the dictionary is created only there and a lookup on it
 * before then throws. The active language is the override field when it is non-empty, otherwise
 * the PreciseLocale ID, split at "_" into a language and a region. Arabic results also pass
 * through ArabicFixer and have their lines reversed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class LocalizationService : Singleton<LocalizationService> {
    private Dictionary<string, string> m_localizationData;
    private Font m_Font;
    [SerializeField]
    private LocalizationParameters m_parameters;

    private bool m_bIsInitialized = false;
    [SerializeField]
    private string m_strOverrideLanguage = string.Empty;

    private string currentLanguage
    {
        get
        {
            // Any non-empty override such as "fr_CA" replaces the device locale entirely.
            return m_strOverrideLanguage == string.Empty ? PreciseLocale.GetLanguageID() : m_strOverrideLanguage;
        }
    }

    public static void Initialize() {
        Instance.Initialization();
    }

    private void Initialization() {
        // The flag is set before anything can throw, so after the exception below later calls
        // return at once and never retry.
        if (!m_bIsInitialized) {
            m_bIsInitialized = true;
            m_localizationData = new Dictionary<string, string>();
            var currentLocalizationData = GetLocalizationData();
            if (currentLocalizationData != null)
            {
                Parse(currentLocalizationData.textData);
                m_Font = currentLocalizationData.font;
            } else {
                // Reached only when no entry matches the language and no en_US entry exists.
                throw new Exception("No default localization specified!");
            }
        }
    }

    /// <summary>
    /// At the first entry whose language matches (ignoring case), it collects every entry of that
    /// language. A single match wins whatever its region; several are narrowed by exact region. If
    /// no region fits, the scan goes on and falls back to an en_US entry. Example: with pt_PT,
    /// pt_BR and en_US, locale "pt_BR" gives pt_BR, but "pt" (empty region) gives en_US, or null
    /// without it.
    /// </summary>
    private LocalizationData GetLocalizationData() {
        var interpretation = InterpretLanguageString(currentLanguage);
        var languageKey = interpretation.first;
        var languageRegionKey = interpretation.second;

        LocalizationData defaultValue = null;

        for (int i = 0; i < m_parameters.localizations.Count; i++) {
            var currentData = m_parameters.localizations[i];
            if (currentData.language.ToLower() == languageKey.ToLower()) {
                // Compare language only
                List<LocalizationData> matchingCandidates = new List<LocalizationData>();
                foreach(var data in m_parameters.localizations) {
                    if (data.language.ToLower() == languageKey.ToLower()) {
                        matchingCandidates.Add(data);
                    }
                }

                if(matchingCandidates.Count == 1) {
                    return matchingCandidates[0];
                } else if (matchingCandidates.Count > 1) {
                    foreach(var data in matchingCandidates) {
                        // Compare region
                        if(data.languageRegion.ToLower() == languageRegionKey.ToLower()) {
                            return data;
                        }
                    }
                }
            }

            // Each en_US entry passed becomes the fallback, so the last one in the list wins.
            if (currentData.language.ToLower() == "en".ToLower() && currentData.languageRegion.ToLower() == "US".ToLower()) {
                defaultValue = currentData;
            }
        }

        return defaultValue;
    }

    /// <summary>
    /// The stored template goes through string.Format, so {0}-style placeholders take args, and a
    /// placeholder with no matching arg throws. A missing key logs a warning and returns the key
    /// itself, which then shows in the UI. Callers that pass args must also pass arabicUnchanged
    /// explicitly.
    /// </summary>
    public static string GetLocalization(string key, bool arabicUnchanged = false, params object[] args) {
        if (Instance.m_localizationData.ContainsKey(key)) {
            string value = string.Format(Instance.m_localizationData[key], args);

            if(GetApplicationLanguage() == "ar" && !arabicUnchanged) {
                value = GetArabicLocalization(value);
            }

            return value;
        } else {
            Debug.LogWarning("Missing key in localization: " + key + ". Language: " + Instance.currentLanguage);
            return key;
        }
    }

    /// <summary>
    /// "en_US" gives ("en", "US"), "en" gives ("en", ""), and "a_b_c" gives ("a", "b"), with
    /// further parts ignored.
    /// </summary>
    private static MelriNor.Tuple<string, string> InterpretLanguageString(string language) {
        var languageKeys = language.Split(new[] { "_" }, StringSplitOptions.None);

        return new MelriNor.Tuple<string, string>(languageKeys[0], languageKeys.Length > 1 ? languageKeys[1] : string.Empty);
    }

    /// <summary>
    /// It splits on the literal two-character sequence backslash-n, not on a real newline, and
    /// joins the pieces last to first with Environment.NewLine. Example: fixed text "A\nB" becomes
    /// "B", newline, "A". Escaped breaks are used up here, before TextLocalization runs
    /// Regex.Unescape.
    /// </summary>
    private static string GetArabicLocalization(string text) {
        string value = string.Empty;
        text = ArabicSupport.ArabicFixer.Fix(text);
        var texts = text.Split(new[] { "\\n" }, StringSplitOptions.None);
        for (int i = texts.Length - 1; i >= 0; i--) {
            value += texts[i];
            if (i > 0) {
                value += System.Environment.NewLine;
            }
        }
        return value;
    }

    public static string GetApplicationLanguage() {
        return InterpretLanguageString(Instance.currentLanguage).first;
    }
        
    public static Font font { get { return Instance.m_Font; } }

    private void Parse(TextAsset localization) {
        // Lines split on the platform newline sequence. Each line splits only at its first comma,
        // so values may contain commas. All double quotes are removed from key and value. Example:
        // "title","Hi, you" gives key title and value Hi, you.
        var lines = localization.text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        foreach (var line in lines) {
            var columns = line.Split(new[] { "," }, 2, StringSplitOptions.None);
            for(int i = 0; i < columns.Length; i++) {
                columns[i] = columns[i].Replace("\"", string.Empty);
            }
            if (columns.Length > 1) {
                Instance.AddLocalization(columns[0], columns[1]);
            } else {
                // A line with no comma is only logged; it adds no entry.
                Debug.Log(columns[0]);
            }
        }
    }

    /// <summary>
    /// For a duplicate key it logs an error, and the later line's value overwrites the earlier one.
    /// </summary>
    private void AddLocalization(string key, string value) {
        if (m_localizationData.ContainsKey(key)) {
            Debug.LogError("Localization already exists. Replacing.");
        }

        m_localizationData[key] = value;
    }
}
