// Stand-in for UnityEngine.Advertisements: the ad service isn't rebuilt. No ad is ever ready, so
// the reward windows keep their ad buttons disabled, and Show does nothing.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public interface IUnityAdsListener
    {
        void OnUnityAdsReady(string placementId);

        void OnUnityAdsDidError(string message);

        void OnUnityAdsDidStart(string placementId);

        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        public static void AddListener(IUnityAdsListener listener)
        {
        }

        public static void RemoveListener(IUnityAdsListener listener)
        {
        }

        public static void Initialize(string gameId, bool testMode)
        {
        }

        public static bool IsReady(string placementId) => false;

        public static void Show(string placementId)
        {
        }
    }
}
