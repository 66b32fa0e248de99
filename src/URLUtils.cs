using System;
using UnityEngine;

public static class URLUtils
{
    /// <summary>
    /// Gets url variable value
    /// </summary>
    /// <param name="data">URL to parse</param>
    /// <param name="variable">The variable value which you wish to know</param>
    /// <returns>Value of a [variable] from given [data]</returns>
    public static string GetQueryValue(string data, string variable)
    {
        try
        {
            return data.Split(new[] { variable + "=" }, StringSplitOptions.None)[1].Split('&')[0].Split('?')[0].Trim();
        }
        catch (Exception e)
        {
            Debug.LogError("[URLUtils] An error has occured: " + e.Message);
            // A missing variable returns a single space, not null or empty.
            return " ";
        }
    }
}
