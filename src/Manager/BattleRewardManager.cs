/*
 * Shows the battle reward window with amounts for food, make and mana, an optional rewarded ad and
 * a claim button. SetReward stores the amounts and opens the window. AdsManager events mark the ad
 * as watched and turn on the bonus labels, and GetReward adds the resources, hides the window and
 * reports through OnClicked whether the ad was watched.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Utils;
using BayatGames.SaveGamePro;

using Config;

namespace Manager
{
    public class BattleRewardManager : MonoBehaviour
    {
        [Header("能获得的Food数量文本")]
        public Text foodValue;
        [Header("能获得的Make数量文本")]
        public Text makeValue;
        [Header("能获得的Mana数量文本")]
        public Text manaValue;
        [Header("能获得的Food数量的加成文本")]
        public Text foodDouble;
        [Header("能获得的Make数量的加成文本")]
        public Text makeDouble;
        [Header("能获得的Mana数量的加成文本")]
        public Text manaDouble;
        [Header("领取奖励按钮")]
        public Button okButton;
        [Header("看广告按钮")]
        public Button adButton;
        /// <summary>
        /// Reset to false by every ShowWindow and set by AdDone. It decides whether GetReward adds
        /// the amounts a second time.
        /// </summary>
        private bool _isAdWatched;

        public static UnityAction<bool> OnClicked;
        private string _originalDescText;
        private int _rewardMul;
        private SFloat _food, _make, _mana;

        public static BattleRewardManager Instance;

        /// <summary>
        /// The window hides itself as soon as it wakes. The two AdsManager subscriptions are static
        /// events, so ad callbacks reach this instance while it is hidden.
        /// </summary>
        void Awake()
        {
            okButton.onClick.AddListener(GetReward);
            adButton.onClick.AddListener(WatchAd);
            
            gameObject.SetActive(false);
            
            AdsManager.OnAdsFinish += AdDone;
            AdsManager.OnAdsReady += SetAdButtonReady;

            Instance = this;
        }

        void Update()
        {
        }

        /// <summary>
        /// The multiplier is stored and shown in the text, but the amounts granted depend only on
        /// _isAdWatched.
        /// </summary>
        public void SetReward(SFloat food, SFloat make, SFloat mana, int mul)
        {
            _food = food;
            _make = make;
            _mana = mana;
            _rewardMul = mul;

            string foodStr = DigitsConfig.Instance.ShowSFloat(food);
            string makeStr = DigitsConfig.Instance.ShowSFloat(make);
            string manaStr = DigitsConfig.Instance.ShowSFloat(mana);
            string mulStr = _rewardMul.ToString();
            
            ShowWindow(foodStr, makeStr, manaStr, mulStr);
        }

        private void ShowWindow(string food, string make, string mana, string mul)
        {
            ResetWindow();
            
            foodValue.text = food;
            makeValue.text = make;
            manaValue.text = mana;
            foodDouble.text = "";
            makeDouble.text = "";
            manaDouble.text = "";

            _isAdWatched = false;
            // The ad button starts enabled only if an ad is already loaded. Otherwise
            // SetAdButtonReady turns it on later.
            adButton.interactable = AdsManager.Instance.isAdsReady;
            gameObject.SetActive(true);
        }

        private void WatchAd()
        {
            AdsManager.Instance.ShowRewardedVideo();
        }

        /// <summary>
        /// Shows the multiplier on all three labels and disables the ad button, so a second ad
        /// cannot be watched for the same window.
        /// </summary>
        private void AdDone()
        {
            foodDouble.text = "×" + _rewardMul;
            makeDouble.text = "×" + _rewardMul;
            manaDouble.text = "×" + _rewardMul;
            _isAdWatched = true;
            adButton.interactable = false;
        }

        /// <summary>
        /// Each amount is added once, and once more if the ad was watched. With food 100 and the ad
        /// watched, 200 food is added in total.
        /// </summary>
        void GetReward(){
            ResManager.AddBasicRes(ResConfig.BasicType.Food, _food);
            ResManager.AddBasicRes(ResConfig.BasicType.Make, _make);
            ResManager.AddBasicRes(ResConfig.BasicType.Mana, _mana);
            if (_isAdWatched)
            {
                ResManager.AddBasicRes(ResConfig.BasicType.Food, _food);
                ResManager.AddBasicRes(ResConfig.BasicType.Make, _make);
                ResManager.AddBasicRes(ResConfig.BasicType.Mana, _mana);
            }
            gameObject.SetActive(false);
            
            BattleWindow.Instance.CloseMark();
            // Callers learn whether the bonus applied through the bool argument.
            OnClicked?.Invoke(_isAdWatched);
        }

        public void ResetWindow()
        {
        }

        private void SetAdButtonReady()
        {
            // Skips enabling the button if an ad was already used for this window.
            if(!_isAdWatched)
                adButton.interactable = true;
        }
    }
}
