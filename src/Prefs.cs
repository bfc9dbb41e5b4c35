/*
 * Keeps the run's saved numbers under fixed PlayerPrefs keys. IsAdsDisable is stored as 1 or 0,
 * and each key reads as 0 until set, except LevelCount, which starts at 1.
 */
using UnityEngine;

/// <summary>
/// Saved values, over PlayerPrefs.
/// </summary>
public static class Prefs
{
    public static bool IsAdsDisable
    {
        get { return PlayerPrefs.GetInt("IsAdsDisable", 0) == 1; }
        set { PlayerPrefs.SetInt("IsAdsDisable", value ? 1 : 0); }
    }

    public static int Record
    {
        get { return PlayerPrefs.GetInt("Record", 0); }
        set { PlayerPrefs.SetInt("Record", value); }
    }

    public static int Score
    {
        get { return PlayerPrefs.GetInt("Score", 0); }
        set { PlayerPrefs.SetInt("Score", value); }
    }

    public static int LevelCount
    {
        get { return PlayerPrefs.GetInt("LevelCount", 1); }
        set { PlayerPrefs.SetInt("LevelCount", value); }
    }
}
