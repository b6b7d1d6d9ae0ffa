/*
 * Starts the game and rebuilds it in a fixed order: the save flag, tech, map, tiles, units,
 * resources and offline rewards. Each manager is always initialised first and then loads its saved
 * state unless this is a first run. A static _isFirstRun flag, saved through SaveManager.onSave,
 * is what separates a first run from a resumed game. NewGame sets the flag again to rebuild from
 * scratch, and ReStart rebuilds only the map, tiles, units and resources.
 */
using UnityEngine;
using UnityEngine.Events;
using Utils;
using BayatGames.SaveGamePro;
using Config;

namespace Manager
{
    public class GameManager : MonoBehaviour
    {
        private const string SaveKey = "GameManager";
        
        public static UnityAction OnRestarted;
        public static Vector2 ScreenSize;

        /// <summary>
        /// Starts true for a fresh install, is replaced by the saved value in Load, and becomes
        /// false at the end of GameStart. This is the value Save writes.
        /// </summary>
        private static bool _isFirstRun = true;
        public static bool IsGameStarted = false;

        // Start is called before the first frame update
        void Start()
        {
            ScreenSize = new Vector2(Screen.width, Screen.height);
            
            SaveManager.onSave += Save;
            
            GameStart();
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Runs only on resume, and only after TimeSync has synced. The offline reward window opens
        /// only if the player was away for more than 60 seconds.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            // 回到游戏界面
            if (!pause)
            {
                if (TimeSync.Synced)
                {
                    OfflineRewardManager.Instance.Load();
                    if (OfflineTimeManager.Instance.IsOfflineTimeExists()
                        && OfflineTimeManager.Instance.GetOfflineTimeToInt(TimeType.Second) > 60)
                    {
                        OfflineRewardManager.Instance.ShowRewardWindow();
                    }
                }
            }
        }

        /// <summary>
        /// Setting _isFirstRun to true makes GameStart skip every manager Load. Stopping
        /// ResManager's coroutines first comes before StartTimer is called again in GameStart.
        /// </summary>
        public static void NewGame()
        {
            _isFirstRun = true;
            IsGameStarted = false;

            ResManager.instance.StopAllCoroutines();

            GameStart();
        }

        /// <summary>
        /// Load must come first, because _isFirstRun decides every later choice between loading and
        /// initialising.
        /// </summary>
        private static void GameStart()
        {
            if (SaveGame.Exists(SaveKey))
            {
                Load();
            }

            // 科技初始化
            TechManager.Instance.Init();
            if (!_isFirstRun)
                TechManager.Instance.Load();
            
            // 地图初始化
            MapManager.Instance.Init();
            if (!_isFirstRun)
                MapManager.Instance.Load();
            MapManager.Instance.LoadMap();
            
            // 格子初始化
            TileManager.Instance.mapContent = MapManager.Instance.currentMapGo;
            // The tile content and line content must point at the current map's object before
            // TileManager.Initialize runs.
            LineManager.SetMapContent(TileManager.Instance.mapContent);
            TileManager.Instance.Initialize();
            
            // 单位初始化
            UnitManager.Instance.Init();
            if (!_isFirstRun)
            {
                TileManager.Instance.Load();
                UnitManager.Instance.Load();
            }
            else
            {
                // On a first run there is no saved tile state, so the freshly built tiles are
                // saved at once.
                TileManager.Instance.SaveAllTile();
            }

            // 格子数据初始化
            TileManager.Instance.UpdateBuffBuilding();
            
            // 资源初始化
            ResManager.InitBasicRes();
            ResManager.InitTech();
            ResManager.InitTotalBasicRes();
            ResManager.ResetRewardRes();
            ResManager.InitOfflineGenerateBasicRes();
            if (!_isFirstRun)
            {
                ResManager.Load();
            }

            // Resources take the tile list only after tiles are built and loaded, because
            // InitTmpTiles, InitAllMark and UpdateAllRes come after it.
            ResManager.tileList = TileManager.Instance.tileList;
            ResManager.InitTmpTiles();
            ResManager.InitAllMark();
            ResManager.UpdateAllRes();
            ResManager.StartTimer();

            // 离线奖励初始化
            if (!_isFirstRun)
            {
                OfflineRewardManager.Instance.Load();
                // At startup any recorded offline time opens the window, unlike on resume, where
                // it must exceed 60 seconds.
                if (OfflineTimeManager.Instance.IsOfflineTimeExists())
                {
                    OfflineRewardManager.Instance.ShowRewardWindow();
                }
            }

            if (_isFirstRun)
            {
                RedPoint.Update(RedPoint.RedPointType.Help);
            }

            // After this point, a later Save records false, so the next launch loads saved state.
            _isFirstRun = false;
            IsGameStarted = true;
            SoundManager.Instance.PlayMusic(SoundManager.Instance.background, 2f);
        }
        
        /// <summary>
        /// Rebuilds the map, tiles, units and resources without touching tech, loading saved data
        /// or starting the resource timer. Tile state is saved again after the rebuild.
        /// </summary>
        public static void ReStart()
        {
            // 地图初始化
            MapManager.Instance.LoadMap();
            
            // 格子初始化
            TileManager.Instance.mapContent = MapManager.Instance.currentMapGo;
            LineManager.SetMapContent(TileManager.Instance.mapContent);
            TileManager.Instance.Initialize();
            
            // 单位初始化
            UnitManager.Instance.Init();

            // 格子数据初始化
            TileManager.Instance.UpdateBuffBuilding();
            TileManager.Instance.SaveAllTile();
            
            // 资源初始化
            ResManager.InitBasicRes();
            ResManager.InitTotalBasicRes();
            ResManager.ResetRewardRes();
            ResManager.InitOfflineGenerateBasicRes();

            ResManager.tileList = TileManager.Instance.tileList;
            ResManager.InitTmpTiles();
            ResManager.InitAllMark();
            ResManager.UpdateAllRes();
            
            OnRestarted?.Invoke();
        }

        private static void Save()
        {
            // Only the first-run flag is stored under this key. Every other manager saves its own
            // data.
            SaveGame.Save(SaveKey, _isFirstRun);
            if (SaveManager.IsLogSaved) Debug.Log("[4]GameManager saved successfully");
        }

        private static void Load()
        {
            // The current value is passed as the fallback for Load.
            _isFirstRun = SaveGame.Load(SaveKey, _isFirstRun);
            if (SaveManager.IsLogLoaded) Debug.Log("[4]GameManager loaded successfully");
        }
    }
}
