/*
 * Adds up offline seconds in _totalOfflineTime, saves that total with the other systems and passes
 * a summary to OfflineRewardWindow. ShowRewardWindow adds the time since the last save only once
 * TimeSync is synced; before that it shows a loading window and checks every frame through
 * WaitForSync. When the window's button is clicked, GetReward sends the multiplier through
 * OnGetReward and zeroes the total, unless the click came from the loading window, in which case
 * it only ends the wait. CalculateReward adds a given number of seconds directly and fills the
 * window the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Manager;
using Utils;
using BayatGames.SaveGamePro;

public class OfflineRewardManager : MonoBehaviour
{
    // save key !!!!!
    private const string TotalOfflineTimeSaveKey = "TotalOfflineTime";

    /// <summary>
    /// Seconds of offline time not yet claimed; every calculation adds to it, and only a taken
    /// reward resets it.
    /// </summary>
    private int _totalOfflineTime;

    [Header("看广告奖励倍率")]
    public int rewardMul;

    private bool _isWaitingUpdateRewardWindow;

    public static UnityAction<int> OnCalculateOfflineReward;
    public static UnityAction<int> OnCalculateReward;
    public static UnityAction<int> OnGetReward;
    
    private static OfflineRewardManager _instance;

    public static OfflineRewardManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<OfflineRewardManager>();
            }

            return _instance;
        }
    }

    #region 生命周期函数

    void Start()
    {
        SaveManager.onSave += Save;
        
        OfflineRewardWindow.OnClicked += GetReward;
    }

    void Update()
    {
        
    }
    #endregion

    #region 函数

    private void Save()
    {
        SaveGame.Save(TotalOfflineTimeSaveKey, _totalOfflineTime);
        
        if (SaveManager.IsLogSaved)
        {
            Debug.Log("[7]OfflineRewardManager saved successfully");
        }
    }

    public void Load()
    {
        // The current value is the fallback when nothing is saved under the key.
        _totalOfflineTime = SaveGame.Load<int>(TotalOfflineTimeSaveKey, _totalOfflineTime);

        if (SaveManager.IsLogLoaded)
        {
            Debug.Log("[7]OfflineRewardManager loaded successfully");
        }
    }

    public void CalculateOfflineReward()  // 计算离线经过时间
    {
        int time = OfflineTimeManager.Instance.GetOfflineTimeToInt(TimeType.Second);
        
        // Added to the running total, so elapsed time from several unclaimed calculations adds up.
        _totalOfflineTime += time;

        OnCalculateOfflineReward?.Invoke(time);
    }

    private void UpdateShowRewardWindow()
    {
        // 最简单更新UI实现方法
        if (OfflineRewardWindow.Instance.gameObject.activeSelf)
        {
            ShowRewardWindow();
        }
    }

    public void CalculateReward(int time)   
    {
        _totalOfflineTime += time;
        
        OnCalculateReward?.Invoke(time);

        // The resource amounts come from ResManager.RewardRes, not from this total; rewardTime
        // only feeds the time text.
        int rewardTime = _totalOfflineTime;
        SFloat rewardFood = ResManager.RewardRes[Config.ResConfig.BasicType.Food];
        SFloat rewardMake = ResManager.RewardRes[Config.ResConfig.BasicType.Make];
        SFloat rewardMana = ResManager.RewardRes[Config.ResConfig.BasicType.Mana];
        int rewardMan = UnitManager.Instance.GetRewardMan();

        OfflineRewardWindow.Instance.SetReward(rewardTime, rewardFood, rewardMake, rewardMana, rewardMan, rewardMul);

        _isWaitingUpdateRewardWindow = false;
    }

    public void ShowRewardWindow()    // 计算离线奖励 & 更新离线奖励窗口
    {
        // Offline time is only computed from synced time. Until then a loading window is shown and
        // WaitForSync waits.
        if (TimeSync.Synced)
        {
            CalculateOfflineReward();
            
            int rewardTime = _totalOfflineTime;
            SFloat rewardFood = ResManager.RewardRes[Config.ResConfig.BasicType.Food];
            SFloat rewardMake = ResManager.RewardRes[Config.ResConfig.BasicType.Make];
            SFloat rewardMana = ResManager.RewardRes[Config.ResConfig.BasicType.Mana];
            int rewardMan = UnitManager.Instance.GetRewardMan();

            OfflineRewardWindow.Instance.SetReward(rewardTime, rewardFood, rewardMake, rewardMana, rewardMan, rewardMul);
            
            _isWaitingUpdateRewardWindow = false;
        }
        else
        {
            OfflineRewardWindow.Instance.ShowWindowWithLoading();
            _isWaitingUpdateRewardWindow = true;
            StartCoroutine(WaitForSync());
        }
    }

    IEnumerator WaitForSync()
    {
        // The loop ends when ShowRewardWindow succeeds, or when GetReward clears the flag because
        // the player closed the loading window.
        while (_isWaitingUpdateRewardWindow)
        {
            yield return null;

            // Another wait may have shown the window this frame already.
            if (TimeSync.Synced && _isWaitingUpdateRewardWindow)
            {
                ShowRewardWindow();
            }
        }
    }

    private void GetReward(bool isDouble)
    {
        // A click while still waiting means the loading window was dismissed. The wait is
        // cancelled and nothing is granted, so the total is kept for next time.
        if (_isWaitingUpdateRewardWindow)
        {
            _isWaitingUpdateRewardWindow = false;
            return;
        }
        
        int mul = 1;

        if (isDouble)
        {
            mul = rewardMul;
        }

        OnGetReward?.Invoke(mul);
        
        _totalOfflineTime = 0;   //时间归零
    }
    #endregion
}
