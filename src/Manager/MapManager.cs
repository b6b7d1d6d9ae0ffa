/*
 * Keeps the maps from MapConfig, which map is current, a clear flag per map and the highest
 * purchased-ground count seen per map, and places the current map's prefab into the scroll view.
 * Init must run before Load or any lookup: it fills the dictionary and sizes both arrays to the
 * map count, then Load overwrites them with saved values. Map ids serve as dictionary keys and,
 * minus one, as array indices, so ids are expected to run from 1 to N. Saving is triggered through
 * SaveManager.onSave, and purchase updates arrive through TileManager.OnUpdated; both are
 * subscribed in Awake.
 */
using System.Collections.Generic;
using BayatGames.SaveGamePro;
using Config;
using UnityEngine;
using UnityEngine.UI;

namespace Manager
{
    public class MapManager : MonoBehaviour
    {
        private const string CurrentMapIdSaveKey = "MapManager/" + "currentMapId";
        private const string MapClearDictSaveKey = "MapManager/" + "MapClearDict";
        private const string MapClearSaveKey = "MapManager/" + "MapClear";
        private const string MapMaxPurchasedTilesSaveKey = "MapManager/" + "MapMaxPurchasedTiles";
        private const string MainSaveKey = "MapManager" + "/";
        public int currentMapId;
        public Dictionary<int, Map> mapDict;
        public GameObject currentMapGo;
        public Transform mapContent;

        [SerializeField] private bool[] _mapClear;
        private int[] _mapMaxPurchasedTiles;
        public static MapManager Instance;

        private void Awake()
        {
            mapDict = new Dictionary<int, Map>();
            Instance = this;
            SaveManager.onSave += Save;
            TileManager.OnUpdated += UpdateMapMaxPurchasedTiles;
        }

        private void Update()
        {
        }

        public void Init()
        {
            mapDict.Clear();
            foreach (var map in MapConfig.Instance.maps)
            {
                mapDict.Add(map.id, map);
            }

            // Both arrays are indexed by id - 1, so with 3 maps, ids 1, 2 and 3 use slots 0, 1 and
            // 2.
            _mapClear = new bool[mapDict.Count];
            _mapMaxPurchasedTiles = new int[mapDict.Count];
            for (var i = 0; i < _mapClear.Length; i++)
            {
                _mapClear[i] = false;
                _mapMaxPurchasedTiles[i] = 0;
            }

            currentMapId = 1;
        }

        /// <summary>
        /// 读取当前地图进mapContent
        /// </summary>
        public void LoadMap()
        {
            if (!mapDict.ContainsKey(currentMapId))
            {
                Debug.LogError("没有找到对应的地图（地图ID:" + currentMapId + "）");
                return;
            }

            Map target = mapDict[currentMapId];
            SetMapToContent(target);
        }

        /// <summary>
        /// 在MapContent中生成传入的地图
        /// </summary>
        public void SetMapToContent(Map map)
        {
            // Destroy is deferred to the end of the frame, so the old children still exist while
            // the new map is instantiated below.
            foreach (Transform child in mapContent)
            {
                Destroy(child.gameObject);
            }

            var mapGo = Instantiate(map.mapGo, mapContent);
            mapGo.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            // Points the enclosing ScrollRect at the new map so scrolling moves it rather than a
            // destroyed child.
            mapContent.GetComponentInParent<ScrollRect>().content = mapGo.GetComponent<RectTransform>();
            currentMapGo = mapGo;
        }

        /// <summary>
        /// 获取当前地图
        /// </summary>
        public Map GetCurrentMap()
        {
            return mapDict[currentMapId];
        }

        /// <summary>
        /// 获取下一张地图
        /// </summary>
        public Map GetNextMap()
        {
            if (IsLastMap())
            {
                Debug.LogError("获取下一关信息错误，已经是最后一关了");
                return null;
            }

            // The next map is taken to be id + 1; the IsLastMap check above keeps this from
            // reading past the highest id.
            return mapDict[currentMapId + 1];
        }

        public int GetMapMaxPurchasedTiles()
        {
            return _mapMaxPurchasedTiles[currentMapId - 1];
        }

        /// <summary>
        /// 切换地图
        /// </summary>
        public void ChangeMap(int mapId)
        {
            currentMapId = mapId;
        }

        private void UpdateMapMaxPurchasedTiles()
        {
            // Keeps the highest count ever reached: with 3 stored, a purchasedGround of 5 stores
            // 5, and a later value of 4 leaves 5 in place.
            if (_mapMaxPurchasedTiles[currentMapId - 1] < TileManager.Instance.purchasedGround)
                _mapMaxPurchasedTiles[currentMapId - 1] = TileManager.Instance.purchasedGround;
        }

        private void Save()
        {
            SaveGame.Save(CurrentMapIdSaveKey, currentMapId);
            SaveGame.Save(MapClearSaveKey, _mapClear);
            SaveGame.Save(MapMaxPurchasedTilesSaveKey, _mapMaxPurchasedTiles);
            foreach (var map in mapDict)
            {
                // Each map receives the shared prefix just before it saves itself.
                map.Value.SetSaveKey(MainSaveKey);
                map.Value.Save();
            }

            if (SaveManager.IsLogSaved)
                Debug.Log("[3]MapManager saved successfully");
        }

        public void Load()
        {
            // Each current value is passed as the default, so a missing key leaves the value set
            // by Init.
            currentMapId = SaveGame.Load(CurrentMapIdSaveKey, currentMapId);
            _mapClear = SaveGame.Load(MapClearSaveKey, _mapClear);
            _mapMaxPurchasedTiles = SaveGame.Load(MapMaxPurchasedTilesSaveKey, _mapMaxPurchasedTiles);

            if (SaveManager.IsLogLoaded)
            {
                Debug.Log("[3]MapManager loaded successfully");
            }
        }

        public void MapClear()
        {
            // The red point is raised only the first time a map is cleared; later clears only set
            // the flag again.
            if (!_mapClear[currentMapId - 1])
            {
                RedPoint.Update(RedPoint.RedPointType.MapChange);
            }
            _mapClear[currentMapId - 1] = true;
        }

        public bool IsMapClear(int id)
        {
            return _mapClear[id - 1];
        }

        public bool IsLastMap()
        {
            // With 5 maps, an id of 5 or higher counts as the last map.
            return currentMapId >= mapDict.Count;
        }
    }
}
