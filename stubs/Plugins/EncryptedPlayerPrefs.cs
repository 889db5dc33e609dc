// Stand-in for the encrypted PlayerPrefs plug-in: the values are kept in PlayerPrefs as they are.
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }
}
