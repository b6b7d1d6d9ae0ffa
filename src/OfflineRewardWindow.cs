/*
 * Shows the offline reward and lets the player claim it as it is or after watching a rewarded ad.
 * SetReward stores the amounts and fills the texts, while ShowWindowWithLoading shows zeros while
 * the time is still unsynced. When an ad finishes, AdDone shows the multiplier and a population
 * preview capped at the maximum. Claiming hides the window and reports through OnClicked whether
 * the ad was watched. Both show paths first restore the description template, so its {1}
 * placeholder is there again for the next replacement.
 */
using UnityEngine;
using UnityEngine.UI;
using Manager;
using Utils;
using UnityEngine.Events;
using Config;

public class OfflineRewardWindow : MonoBehaviour
{
    [Header("描述文本")]
    public Text descText;

    [Header("能获得的Food数量文本")]
    public Text foodValue;

    [Header("能获得的Make数量文本")]
    public Text makeValue;

    [Header("能获得的Mana数量文本")]
    public Text manaValue;

    [Header("能获得的Man数量文本")]
    public Text manValue;

    [Header("Man原本人数文本")]
    public Text man1Value;

    [Header("Man加成人数文本")]
    public Text man2Value;

    [Header("能获得的Food数量的加成文本")]
    public Text foodDouble;
    
    [Header("能获得的Make数量的加成文本")]
    public Text makeDouble;
    
    [Header("能获得的Mana数量的加成文本")]
    public Text manaDouble;
    
    [Header("能获得的Man数量的加成文本")]
    public Text manDouble;

    [Header("领取奖励按钮")]
    public Button okButton;

    [Header("看广告按钮")]
    public Button adButton;

    /// <summary>
    /// Set by AdDone and cleared on each show; it decides the argument passed to OnClicked.
    /// </summary>
    private bool _isAdWatched;

    /// <summary>
    /// True while the loading display is up; ShowWindow clears it.
    /// </summary>
    private bool _isLoading;

    public static UnityAction<bool> OnClicked; // true: 观看广告 false：不观看广告

    public static OfflineRewardWindow Instance;

    /// <summary>
    /// Captured in Awake before any replacement, so the {1} placeholder can be restored later.
    /// </summary>
    private string _originalDescText;
    
    private int _rewardMul;

    private SFloat _food;
    private SFloat _make;
    private SFloat _mana;
    private int _man;
    #region 生命周期函数

    void Awake()
    {
        okButton.onClick.AddListener(GetReward);

        adButton.onClick.AddListener(WatchAd);
        
        gameObject.SetActive(false);

        _originalDescText = descText.text;
        
        AdsManager.OnAdsFinish += AdDone;
        AdsManager.OnAdsReady += SetAdButtonReady;
        
        Instance = this;
    }


    void Update()
    {
        
    }

    #endregion

    #region 函数

    public void SetReward(int time, SFloat food, SFloat make, SFloat mana, int man, int mul)
    {
        _food = food;
        _make = make;
        _mana = mana;
        _man = man;
        _rewardMul = mul;
        
        
        var strTime = OfflineTimeManager.IntTime2Str(time);  // 经过时间
        var strFood = DigitsConfig.Instance.ShowSFloat(food);       // 奖励food
        var strMake = DigitsConfig.Instance.ShowSFloat(make);        // 奖励make
        var strMana = DigitsConfig.Instance.ShowSFloat(mana);        // 奖励mana
        // The man text reads UnitManager again instead of the man argument; OfflineRewardManager
        // passes the same GetRewardMan value.
        var strMan = UnitManager.Instance.GetRewardMan().ToString();        // 奖励man
        var strMul = _rewardMul.ToString();        // 倍率
        
        ShowWindow(strTime, strFood, strMake, strMana, strMan, strMul);
    }

    private void ShowWindow(string time, string food, string make, string mana, string man, string mul)
    {
        ResetWindow();
        
        // Replaces the placeholder in the restored template, for example "{1}" with "1h2m5s".
        descText.text = descText.text.Replace("{1}", time);
        foodValue.text = food;
        makeValue.text = make;
        manaValue.text = mana;
        manValue.text = man;
        man1Value.text = UnitManager.Instance.GetCurrentMan() + "/" + UnitManager.Instance.GetMaxMan();
        // Preview of the population after claiming without the ad. The two ints are added before
        // the string join, so current 3, reward 2 and max 10 give "5/10".
        man2Value.text = UnitManager.Instance.GetCurrentMan() + _man + "/" + UnitManager.Instance.GetMaxMan();
        foodDouble.text = "";
        makeDouble.text = "";
        manaDouble.text = "";
        manDouble.text = "";
        _isAdWatched = false;
        _isLoading = false;
        // Enabled only if an ad is ready now; readiness that comes later arrives through
        // SetAdButtonReady.
        adButton.interactable = AdsManager.Instance.isAdsReady;
        gameObject.SetActive(true);
    }

    public void ShowWindowWithLoading()
    {
        ResetWindow();

        descText.text = "正在连接服务器以获取离线时间中\n如果无法连接服务器，离线奖励将会保留到下一次";
        foodValue.text = "0";
        makeValue.text = "0";
        manaValue.text = "0";
        manValue.text = "0";
        man1Value.text = UnitManager.Instance.GetCurrentMan() + "/" + UnitManager.Instance.GetMaxMan();
        man2Value.text = UnitManager.Instance.GetCurrentMan() + "/" + UnitManager.Instance.GetMaxMan();
        foodDouble.text = "";
        makeDouble.text = "";
        manaDouble.text = "";
        manDouble.text = "";
        _isAdWatched = false;
        _isLoading = true;
        adButton.interactable = false;
        gameObject.SetActive(true);
    }

    private void WatchAd()
    {
        AdsManager.Instance.ShowRewardedVideo();
    }

    private void AdDone()
    {
        foodDouble.text = "×" + _rewardMul;
        makeDouble.text = "×" + _rewardMul;
        manaDouble.text = "×" + _rewardMul;
        manDouble.text = "×" + _rewardMul;

        // With the ad, the preview is capped at the maximum: current 8, reward 2 and multiplier 2
        // give 12, which is over 10, so "10/10" is shown.
        if (UnitManager.Instance.GetCurrentMan() + _man * _rewardMul > UnitManager.Instance.GetMaxMan())
        {
            man2Value.text = UnitManager.Instance.GetMaxMan() + "/" + UnitManager.Instance.GetMaxMan();
            
        }
        else{
            man2Value.text = UnitManager.Instance.GetCurrentMan() + _man * _rewardMul + "/" + UnitManager.Instance.GetMaxMan();
        }

        _isAdWatched = true;
        // Disabled so the ad cannot be watched twice in one showing.
        adButton.interactable = false;

    }

    private void GetReward()
    {
        gameObject.SetActive(false);
        OnClicked?.Invoke(_isAdWatched);
    }

    public void ResetWindow()
    {
        descText.text = _originalDescText;
    }

    private void SetAdButtonReady()
    {
        // Does not enable the button once the ad has been watched in this showing, nor while
        // loading, whose claim grants nothing.
        if(!_isAdWatched && !_isLoading)
        adButton.interactable = true;
    }
    #endregion
}
