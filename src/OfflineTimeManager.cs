/*
 * Records the synced UTC time at each save and later reports how long has passed since that
 * moment, in whole or fractional hours, minutes or seconds. The moment is stored as a DateTime
 * binary value written out as a decimal string. Save writes only when TimeSync is synced, so an
 * unsynced session keeps the earlier timestamp. IntTime2Str formats a count of seconds for
 * display.
 */
using System;
using UnityEngine;
using BayatGames.SaveGamePro;
using Manager;
using Utils;

public class OfflineTimeManager : MonoBehaviour
{
    // save key !!!!!
    private const string OfflineTimeSaveKey = "OfflineTimeManager/OfflineTime";

    /// <summary>
    /// Static, so the last loaded or saved stamp is shared by all instances.
    /// </summary>
    private static string _offlineTime = "";
    
    private static OfflineTimeManager _instance;

    #region 生命周期函数

    void Start()
    {
        SaveManager.onSave += Save;
    }

    void Update()
    {
        
    }
    #endregion
    

    #region 函数

    public static OfflineTimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<OfflineTimeManager>();
            }

            return _instance;
        }
    }

    public bool IsOfflineTimeExists()
    {
        return SaveGame.Exists(OfflineTimeSaveKey);
    }

    public int GetOfflineTimeToInt(TimeType type = TimeType.Minute)   // 获取离线经过时间
	{
        var nowTime = TimeSync.UtcNow;
        
        // Reloads the stamp on every call, so a save made since the last call is picked up.
        Load();

        // UtcNow is UTC; a time saved by an older version is local, and is brought to UTC too.
        DateTime offlineTime = DateTime.FromBinary(Convert.ToInt64(_offlineTime)).ToUniversalTime();
        TimeSpan ts = nowTime.Subtract(offlineTime);

        switch(type)
        {
            case TimeType.Hour:
                return (int)ts.TotalHours;

            case TimeType.Minute:
                // The cast truncates: 89.9 minutes returns 89.
                return (int)ts.TotalMinutes;

            case TimeType.Second:
                return (int)ts.TotalSeconds;

            default:
                return (int)ts.TotalMinutes;
        }
	}

    /// <summary>
    /// Same computation as GetOfflineTimeToInt, but it keeps the fractional part.
    /// </summary>
    public double GetOfflineTimeToDouble(TimeType type = TimeType.Minute)   // 获取离线经过时间
	{
        var nowTime = TimeSync.UtcNow;
        
        Load();

        DateTime offlineTime = DateTime.FromBinary(Convert.ToInt64(_offlineTime)).ToUniversalTime();
        TimeSpan ts = nowTime.Subtract(offlineTime);

        switch(type)
        {
            case TimeType.Hour:
                return ts.TotalHours;

            case TimeType.Minute:
                return ts.TotalMinutes;

            case TimeType.Second:
                return ts.TotalSeconds;

            default:
                return ts.TotalMinutes;
        }
	} 
    
    public static string IntTime2Str(int time)
    {
        int newTime = time;
        
        // Splits the seconds into units and leaves out leading units: 45 gives "45s", 3725 gives
        // "1h2m5s" and 90061 gives "1d1h1m1s".
        if(newTime < 60)
        {
            return newTime + "s";
        }
        
        int minute = newTime / 60;
        
        newTime %= 60;
        
        if(minute < 60)
        {
            return minute + "m" + newTime + "s";
        }
        
        int hour = minute / 60;
        minute %= 60;
        
        if(hour < 24)
        {
            return hour + "h" + minute + "m" + newTime + "s";
        }

        int day = hour / 24;
        hour %= 24;

        return day + "d" + hour + "h" + minute + "m" + newTime + "s";
    }

    private void Save()
    {
        
        if (TimeSync.Synced)
        {
            // Stored as the 64-bit binary form written as a string; the readers parse it back with
            // Convert.ToInt64 and DateTime.FromBinary.
            _offlineTime = TimeSync.UtcNow.ToBinary().ToString();
            SaveGame.Save(OfflineTimeSaveKey, _offlineTime);
            
            if (SaveManager.IsLogSaved)
            {
                Debug.Log("[9]OfflineTimeManager saved successfully");
            }
        }
    }

    private void Load()
    {
        // The in-memory value is the fallback when the key is missing.
        _offlineTime = SaveGame.Load(OfflineTimeSaveKey, _offlineTime);
        
        if (SaveManager.IsLogLoaded)
        {
            Debug.Log("[9]OfflineTimeManager loaded successfully");
        }
    }
    #endregion
}
