using System;
using System.Collections.Generic;
using System.Linq;
using BayatGames.SaveGamePro;
using Config;
using UnityEngine;
using UnityEngine.Events;

namespace Manager
{
    /// <summary>
    /// Holds the current map's tiles as tileList[height, width] (x is the row, y the column), the
    /// number of bought tiles and of each building, and saves every tile under one key.
    /// </summary>
    public class TileManager : MonoBehaviour
    {
        private const string TileSaveKey = "TileManager/TileSaveData";

        public static TileManager Instance;

        /// <summary>
        /// Raised after each purchase, once the counts, visibility and resources are updated.
        /// </summary>
        public static UnityAction OnUpdated;

        public GameObject mapContent;
        public Tile[,] tileList;

        [Header("地图列数")] [SerializeField] public int width;
        [HideInInspector] public int height;

        public int purchasedGround;
        public Dictionary<BuildingConfig.Type, int> buildings;

        private void Awake()
        {
            buildings = new Dictionary<BuildingConfig.Type, int>();
            Tile.OnPurchased += Purchased;
            Tile.OnUpdated += TileUpdated;
            SaveManager.onSave += Save;
            Instance = this;
        }

        /// <summary>
        /// Lays the map's tiles into tileList row by row: child i goes to x = i / width,
        /// y = i % width. Buys nothing: the bought tiles are those the map prefab marks.
        /// </summary>
        public void Initialize()
        {
            Tile[] tiles = mapContent.GetComponentsInChildren<Tile>();
            height = tiles.Length / width;
            tileList = new Tile[height, width];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i].x = i / width;
                tiles[i].y = i % width;
                tileList[tiles[i].x, tiles[i].y] = tiles[i];
            }

            CountPurchasedGround();
            UpdateCanSee();
            CountBuildings();
        }

        public int GetPurchasedGround()
        {
            return purchasedGround;
        }

        /// <summary>
        /// Not bought, and next to a bought tile in one of the four directions.
        /// </summary>
        public bool IsItCanBuy(Tile tile)
        {
            if (tile.isPurchased)
                return false;

            foreach (Tile neighbour in GetNeighbours(tile))
            {
                if (neighbour.isPurchased)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Empties every building's buff lists, then adds each Buff building to the lists of the
        /// buildings of its type (Buff_Type) or tag (Buff_Tag) within buffDistance grid steps
        /// (|dx| + |dy|).
        /// </summary>
        public void UpdateBuffBuilding()
        {
            foreach (Tile tile in tileList)
            {
                if (tile.building)
                {
                    tile.building.buildingTypeBuff.Clear();
                    tile.building.buildingTagBuff.Clear();
                }
            }

            foreach (Tile buffTile in tileList)
            {
                if (!buffTile.building || buffTile.building.BuffBuilding == null)
                    continue;

                Building buff = buffTile.building;
                BuffBuilding buffBuilding = buff.BuffBuilding;
                foreach (Tile tile in tileList)
                {
                    if (!tile.building)
                        continue;

                    if (Math.Abs(tile.x - buffTile.x) + Math.Abs(tile.y - buffTile.y) > buffBuilding.buffDistance)
                        continue;

                    if (buff.type == BuildingConfig.Type.Buff_Type && tile.building.type == buffBuilding.buildingType)
                        tile.building.buildingTypeBuff.Add(buff);
                    else if (buff.type == BuildingConfig.Type.Buff_Tag && tile.building.buildingTag == buffBuilding.buildingTag)
                        tile.building.buildingTagBuff.Add(buff);
                }
            }
        }

        /// <summary>
        /// Every tile's CreateSaveData(), saved in tileList order under one key.
        /// </summary>
        public void SaveAllTile()
        {
            Tile.SaveData[] saveData = new Tile.SaveData[tileList.Length];
            int i = 0;
            foreach (Tile tile in tileList)
            {
                tile.CreateSaveData();
                saveData[i++] = tile.saveData;
            }

            SaveGame.Save(TileSaveKey, saveData);
        }

        private void Save()
        {
            SaveAllTile();
            if (SaveManager.IsLogSaved)
                Debug.Log("[2]TileManager saved successfully");
        }

        public void Load()
        {
            if (!SaveGame.Exists(TileSaveKey))
            {
                Debug.LogWarning("没有找到地块存档");
                return;
            }

            Tile.SaveData[] saveData = SaveGame.Load<Tile.SaveData[]>(TileSaveKey, null);
            int i = 0;
            foreach (Tile tile in tileList)
            {
                tile.saveData = saveData[i++];
                tile.InitBySaveData();
            }

            CountPurchasedGround();
            UpdateCanSee();
            CountBuildings();

            if (SaveManager.IsLogLoaded)
                Debug.Log("[2]TileManager loaded successfully");
        }

        private void Purchased(Tile tile)
        {
            CountPurchasedGround();
            UpdateCanSee();
            ResManager.UpdateAllRes();
            OnUpdated?.Invoke();
        }

        /// <summary>
        /// Runs before ResManager recomputes (Tile.BuildFinished raises Tile.OnUpdated first).
        /// </summary>
        private void TileUpdated(Tile tile)
        {
            CountBuildings();
            UpdateBuffBuilding();
        }

        private void CountPurchasedGround()
        {
            purchasedGround = CountPurchased();
        }

        /// <summary>
        /// The tiles whose isPurchased is set: unlike purchasedGround, this counts a buy whose
        /// animation still runs.
        /// </summary>
        public int CountPurchased()
        {
            return tileList.Cast<Tile>().Count(tile => tile.isPurchased);
        }

        /// <summary>
        /// Makes every tile next to a bought one visible; never hides a tile.
        /// </summary>
        private void UpdateCanSee()
        {
            foreach (Tile tile in tileList)
            {
                if (!tile.isPurchased)
                    continue;

                foreach (Tile neighbour in GetNeighbours(tile))
                {
                    neighbour.SetCanSee(true);
                }
            }
        }

        private void CountBuildings()
        {
            foreach (BuildingConfig.Type type in Enum.GetValues(typeof(BuildingConfig.Type)))
            {
                buildings[type] = 0;
            }

            foreach (Tile tile in tileList)
            {
                if (tile.building)
                    buildings[tile.building.type]++;
            }
        }

        /// <summary>
        /// The tiles above, below, left and right that lie on the map.
        /// </summary>
        private List<Tile> GetNeighbours(Tile tile)
        {
            List<Tile> neighbours = new List<Tile>();
            if (tile.x - 1 >= 0) neighbours.Add(tileList[tile.x - 1, tile.y]);
            if (tile.x + 1 < height) neighbours.Add(tileList[tile.x + 1, tile.y]);
            if (tile.y - 1 >= 0) neighbours.Add(tileList[tile.x, tile.y - 1]);
            if (tile.y + 1 < width) neighbours.Add(tileList[tile.x, tile.y + 1]);
            return neighbours;
        }
    }
}
