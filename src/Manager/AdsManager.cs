/*
 * Wraps Unity Ads for one rewarded placement. Awake registers this object as the ads listener and
 * starts the SDK. ShowRewardedVideo plays the placement only when the SDK reports it ready. The
 * SDK callbacks become the static OnAdsReady and OnAdsFinish events that other code subscribes to.
 * The instance is kept in Instance, and the listener is removed again in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;

namespace Manager
{
    public class AdsManager : MonoBehaviour, IUnityAdsListener
    {
        string gameId = "YOUR_GAME_ID";
        string myPlacementId = "rewardedVideo";
        bool testMode = false;

        /// <summary>
        /// Raised only for a fully watched ad; skipped or failed ads raise nothing, so a reward
        /// hooked here is given only on Finished.
        /// </summary>
        public static UnityAction OnAdsFinish;
        public static UnityAction OnAdsReady;

        public bool isAdsReady = false;

        private static AdsManager _instance;

        public static AdsManager Instance { get; private set; }

        void Awake()
        {
            Advertisement.AddListener(this);
            Advertisement.Initialize(gameId, testMode);
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A later AdsManager replaces the existing one: the earlier instance's GameObject
                // is destroyed at once and this object becomes Instance.
                DestroyImmediate(Instance.gameObject);
                Instance = this;
            }
        }

        public void ShowRewardedVideo()
        {
            if (Advertisement.IsReady(myPlacementId))
            {
                Advertisement.Show(myPlacementId);
            }
            else
            {
                Debug.Log("Rewarded video is not ready at the moment! Please try again later!");
            }
        }

        public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
        {
            if (showResult == ShowResult.Finished)
            {
                OnAdsFinish?.Invoke();
            }
            else if (showResult == ShowResult.Skipped)
            {

            }
            else if (showResult == ShowResult.Failed)
            {
                Debug.LogWarning("The ad did not finish due to an error.");
            }
        }

        public void OnUnityAdsReady(string placementId)
        {
            // Ready callbacks arrive per placement; only the rewarded one sets the flag and raises
            // OnAdsReady.
            if (placementId == myPlacementId)
            {
                isAdsReady = true;
                OnAdsReady?.Invoke();
            }
        }

        public void OnUnityAdsDidError(string message)
        {

        }

        public void OnUnityAdsDidStart(string placementId)
        {

        }

        public void OnDestroy()
        {
            Advertisement.RemoveListener(this);
        }
    }
}
