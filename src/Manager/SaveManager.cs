using BayatGames.SaveGamePro;
using UnityEngine;
using UnityEngine.Events;

namespace Manager
{
    /// <summary>
    /// 存档管理：切到后台和退出时通知各管理器保存
    /// </summary>
    public class SaveManager : MonoBehaviour
    {
        /// <summary>
        /// Each manager adds its Save here.
        /// </summary>
        public static UnityAction onSave;

        /// <summary>
        /// Whether the managers log their "[n]… saved successfully" lines.
        /// </summary>
        public static bool IsLogSaved = true;

        /// <summary>
        /// Whether the managers log their "[n]… loaded successfully" lines.
        /// </summary>
        public static bool IsLogLoaded = true;

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                onSave?.Invoke();
            }
        }

        private void OnApplicationQuit()
        {
            onSave?.Invoke();
        }

        /// <summary>
        /// 删除所有存档
        /// </summary>
        public static void DeleteSaveData()
        {
            SaveGame.DeleteAll();
        }
    }
}
