/*
 * Keeps a clock based on a UTC timestamp fetched from the network. Awake starts a coroutine that
 * reads a millisecond timestamp, stores it together with realtimeSinceStartup at arrival, and sets
 * Synced. A failed request logs, waits one second and tries again until it succeeds, and
 * OnSyncFinish fires on success.
 */
using System;
using System.Collections;
using Config;
using UnityEngine;
using UnityEngine.Events;

 
public class TimeSync : MonoBehaviour
{
    public static string TimeServerUrl = "https://api.m.taobao.com/rest/api3.do?api=mtop.common.getTimestamp";
    
    private static DateTime _syncedTimeUtc;
    private static float _syncedTimeUnity;
    public static DateTime UtcNow
    {
        get
        {
            if (!Synced)
            {
                Debug.LogError("[TimeSync](UtcNow) Not synced yet!");
            }

            // Adds the real time elapsed since the sync, e.g. synced at 12.0 s and read at 20.5 s
            // gives the fetched time plus 8.5 s; before any sync it counts from the default
            // DateTime.
            return _syncedTimeUtc.AddSeconds(Time.realtimeSinceStartup - _syncedTimeUnity);
        }
    }
    public static bool Synced { get; private set; }

    private static TimeSync _instance;

    public static void Sync()
    {
        if (_instance)
        {
            _instance.StartCoroutine(DoSync());
        }
        else
        {
            Debug.LogError("[TimeSync](Sync) _instance is null.");
        }
    }
    
    private static IEnumerator DoSync()
    {
        var www = new WWW(TimeServerUrl);
        yield return www;
        if (String.IsNullOrEmpty(www.error))
        {
            // Strips the fixed text around the number so only the timestamp digits remain; a body
            // that leaves any other text makes Convert.ToInt64 throw a FormatException.
            var timeStamp =
                Convert.ToInt64(www.text.Replace("{\"api\":\"mtop.common.getTimestamp\",\"v\":\"*\",\"ret\":[\"SUCCESS::接口调用成功\"],\"data\":{\"t\":\"","").Replace("\"}}",""));

            // The timestamp counts milliseconds from the Unix epoch, so 1000 becomes 00:00:01 UTC
            // on the first day.
            DateTime dtStamp = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            _syncedTimeUtc = dtStamp.AddMilliseconds(timeStamp);
            _syncedTimeUnity = Time.realtimeSinceStartup;

            Synced = true;
            if(OnSyncFinish!=null)
                OnSyncFinish();
        }
        else
        {
            Debug.LogError("[TimeSync](DoSync) Sync failed: " + www.error);
            Debug.Log("1秒后重新连接服务器");
            yield return new WaitForSeconds(1);
            yield return DoSync();
        }
    }

    public static UnityAction OnSyncFinish;

    private void Awake()
    {
        _instance = this;
        Sync();
    }
}
