// Replacement for the third-party PlayerPrefsX script, written from its callers: keeps a float
// array in PlayerPrefs as one string, each value in round-trip invariant form ("Infinity"
// included), separated by '|'.
using UnityEngine;
using System.Globalization;

public static class PlayerPrefsX
{
    const char Separator = '|';

    public static bool SetFloatArray(string key, float[] values)
    {
        string[] parts = new string[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            parts[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
        }
        PlayerPrefs.SetString(key, string.Join(Separator.ToString(), parts));
        return true;
    }

    /// <summary>
    /// A key never set, or set to an empty array, gives an empty array.
    /// </summary>
    public static float[] GetFloatArray(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return new float[0];
        }
        string stored = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(stored))
        {
            return new float[0];
        }
        string[] parts = stored.Split(Separator);
        float[] values = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            values[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
        }
        return values;
    }
}
