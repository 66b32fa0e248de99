/*
 * A Unity asset that lists language entries, each pairing a language and a region code with a text
 * table and a font.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LocalizationParameters", menuName = "SylaNia/LocalizationParameters")]
public class LocalizationParameters : ScriptableObject {
    public List<LocalizationData> localizations;
}

[System.Serializable]
public class LocalizationData {
    public string language;
    public string languageRegion;
    public TextAsset textData;
    public Font font;
}
