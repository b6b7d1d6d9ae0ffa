using System;
using System.Collections.Generic;
using BayatGames.SaveGamePro;
using Config;
using UnityEngine;

namespace Manager
{
    /// <summary>
    /// Holds the scene's techs by type and saves their levels.
    /// </summary>
    public class TechManager : MonoBehaviour
    {
        /// <summary>
        /// An int[] of levels indexed by (int)TechConfig.Type.
        /// </summary>
        private const string TechLvSaveKey = "TechManager/TechLv";

        public static TechManager Instance;
        public Dictionary<TechConfig.Type, Tech> techDict;

        private void Awake()
        {
            SaveManager.onSave += Save;
            Instance = this;
        }

        /// <summary>
        /// Fills techDict once from TechConfig's tech objects; later calls keep it.
        /// </summary>
        public void Init()
        {
            if (techDict != null)
                return;

            techDict = new Dictionary<TechConfig.Type, Tech>();
            foreach (var kv in TechConfig.Instance.techGoDict)
            {
                techDict.Add(kv.Key, kv.Value.GetComponent<Tech>());
            }
        }

        private void Save()
        {
            int[] lvs = new int[Enum.GetValues(typeof(TechConfig.Type)).Length];
            foreach (var kv in techDict)
            {
                lvs[(int) kv.Key] = kv.Value.lv;
            }

            SaveGame.Save(TechLvSaveKey, lvs);
            if (SaveManager.IsLogSaved)
                Debug.Log("[8]TechManager saved successfully");
        }

        public void Load()
        {
            if (!SaveGame.Exists(TechLvSaveKey))
            {
                Debug.LogWarning("没有找到科技存档");
                return;
            }

            int[] lvs = SaveGame.Load<int[]>(TechLvSaveKey, null);
            foreach (var kv in techDict)
            {
                kv.Value.lv = lvs[(int) kv.Key];
            }

            if (SaveManager.IsLogLoaded)
                Debug.Log("[8]TechManager loaded successfully");
        }

        /// <summary>
        /// Every tech back to the level the scene gave it, then its UI.
        /// </summary>
        public void Reset()
        {
            foreach (var kv in techDict)
            {
                kv.Value.Reset();
                kv.Value.UpdateUi();
            }
        }

        public void UpdateTechUi()
        {
            foreach (var kv in techDict)
            {
                kv.Value.UpdateUi();
            }
        }
    }
}
