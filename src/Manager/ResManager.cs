/*
 * Keeps the game's resource stock and turns the buildings on the tile grid into per-tick income.
 * When a building or tech changes, UpdateAllRes rebuilds a flow plan. Buildings whose first input
 * type is 0 start as sources, and spare output is handed in small chunks to consuming buildings
 * within two tiles, which then become sources in turn, until a full pass moves nothing. A tick
 * loop started by StartTimer then turns each tile's unassigned output into basic resources through
 * the config seed values. The static dictionaries are shared by all callers, and the Init and
 * Reset methods must fill their keys before the first tick, Load or reward call.
 */
using System.Collections;
using System.Collections.Generic;
using BayatGames.SaveGamePro;
using Config;
using UnityEngine;
using UnityEngine.Events;
using Utils;
using static Config.ResConfig;

namespace Manager
{
    public class ResManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds between income ticks. The amounts in generateBasicRes, and the offline rates
        /// saved from them, are per this interval.
        /// </summary>
        private const int UpdateTime = 1;
        private const string BasicResSaveKey = "ResManager/BasicRes";
        private const string OfflineGenerateBasicResSaveKey = "ResManager/OfflineGenerateBasicRes";
        private const string TotalBasicResSaveKey = "ResManager/TotalBasicRes";
        private const string TechSaveKey = "ResManager/Tech";
        private const string RewardResSaveKey = "ResManager/RewardRes";
        public static Dictionary<BasicType, SFloat> basicRes { get; private set; }
        public static Dictionary<BasicType, SFloat> RewardRes;
        /// <summary>
        /// Per-tick rates saved by the last Save and restored by Load. Offline rewards multiply
        /// these by the elapsed time.
        /// </summary>
        private static Dictionary<BasicType, SFloat> _offlineGenerateBasicRes;
        /// <summary>
        /// Basic income of the latest tick, recomputed from zero in CalculateAllAddRes.
        /// </summary>
        public static Dictionary<BasicType, SFloat> generateBasicRes;
        /// <summary>
        /// generateRes holds each resource's output left unassigned in the last tick, and usingRes
        /// holds the part sent on to other buildings.
        /// </summary>
        public static Dictionary<Type, SFloat> generateRes;
        public static Dictionary<Type, SFloat> usingRes;
        /// <summary>
        /// Sum of everything added through AddBasicRes. ReduceBasicRes does not lower it, and
        /// ResetManager derives reset tech from it.
        /// </summary>
        public static Dictionary<BasicType, SFloat> TotalBasicRes;
        public static SFloat tech;
        /// <summary>
        /// Indexed [row, column] within TileManager height and width, the same layout as tmpTiles
        /// and tmpBianLiMark.
        /// </summary>
        public static Tile[,] tileList;
        private static TmpTile[,] tmpTiles;

        /// <summary>
        /// OutputMax is what the tile can produce, and OutputNow is how much of that is already
        /// assigned to consumers; the difference is its spare output. The two dictionaries record
        /// each flow from both ends.
        /// </summary>
        public class TmpTile
        {
            public Type ResType;
            public SFloat OutputMax;
            public SFloat OutputNow;
            public Dictionary<Tile, SFloat> OutputToTile;
            public Dictionary<Tile, SFloat> InputFromTile;

            public TmpTile()
            {
                ResType = Type.Null;
                OutputMax = new SFloat();
                OutputNow = new SFloat();
                OutputToTile = new Dictionary<Tile, SFloat>();
                InputFromTile = new Dictionary<Tile, SFloat>();
            }
        }

        public enum TileStatus
        {
            Empty,
            Start,
            Done
        } 
        /// <summary>
        /// Start marks the source tile so FindTile never offers it as its own target, and Done
        /// stops a tile from being checked twice in one search.
        /// </summary>
        private static TileStatus[,] tmpBianLiMark;
        /// <summary>
        /// Set by StartTimer and again at the end of each tick. Update consumes it to launch the
        /// next Timer run, so ticks chain one after another.
        /// </summary>
        private static bool _startTimer = false;
        /// <summary>
        /// Best candidate of the current search: the highest score seen, the chunk to send
        /// (markRes), the target tile, and which input (1 or 2) receives it.
        /// </summary>
        private static SFloat maxIncome;
        private static int markX;
        private static int markY;
        private static SFloat markRes;
        private static int markInput;
        public static UnityAction OnUpdated;
        public static UnityAction OnTechChanged;

        private void Awake()
        {
            generateBasicRes = new Dictionary<BasicType, SFloat>();
            generateRes = new Dictionary<Type, SFloat>();
            basicRes = new Dictionary<BasicType, SFloat>();
            usingRes = new Dictionary<Type, SFloat>();
            TotalBasicRes = new Dictionary<BasicType, SFloat>();
            tech = new SFloat();
            RewardRes = new Dictionary<BasicType, SFloat>();
            _offlineGenerateBasicRes = new Dictionary<BasicType, SFloat>();
            // Any building or tech change invalidates the flow plan, so the whole plan is rebuilt.
            Building.OnUpdated += tmpBuilding =>
            {
                UpdateAllRes();
            };
            Tech.OnUpgraded += techType =>
            {
                UpdateAllRes();
            };
            SaveManager.onSave += Save;
            OfflineRewardManager.OnCalculateOfflineReward += CalculateOfflineReward;
            OfflineRewardManager.OnCalculateReward += CalculateReward;
            OfflineRewardManager.OnGetReward += GetReward;
            instance = this;
        }
    
        /// <summary>
        /// Runs one income tick, waits UpdateTime seconds, then re-arms the flag so Update starts
        /// the next tick. Ticks therefore repeat about every second plus a frame.
        /// </summary>
        private IEnumerator Timer()
        {
            CalculateAllAddRes();
            yield return new WaitForSeconds(UpdateTime);
            _startTimer = true;
        }
    
        private void Update()
        { 
            if (_startTimer)
            {
                StartCoroutine(Timer());
                _startTimer = false;
            }
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
            // A newer manager keeps the subscribers of its own session.
            if (instance == this)
                OnUpdated = null;
        }

        public static void StartTimer()
        {
            _startTimer = true;
        }

        /// <summary>
        /// These helpers write a zero for every configured key. CalculateAllAddRes, the Add and
        /// Reduce methods and the reward methods all use += through the indexer, which throws on a
        /// missing key, so these must run first.
        /// </summary>
        private static void ResetGenerateBasicRes()
        {
            foreach (var b in ResConfig.Instance.basicResDict)
            {
                generateBasicRes[b.Key] = new SFloat(0);
            }
        }
        
        private static void ResetGenerateRes()
        {
            foreach (var b in ResConfig.Instance.resDict)
            {
                generateRes[b.Key] = SFloat.Zero;
            }
        }
        
        private static void ResetUsingRes()
        {
            foreach (var b in ResConfig.Instance.resDict)
            {
                usingRes[b.Key] = SFloat.Zero;
            }
        }
        public static void InitTotalBasicRes()
        {
            foreach (var b in ResConfig.Instance.basicResDict)
            {
                TotalBasicRes[b.Key] = SFloat.Zero;
            }
        }
        
        public static void InitBasicRes()
        {
            foreach (var b in ResConfig.Instance.basicResDict)
            {
                basicRes[b.Key] = new SFloat(0);
            }
        }

        public static void InitTech()
        {
            tech = SFloat.Zero;
            OnTechChanged?.Invoke();
        }

        public static void InitOfflineGenerateBasicRes()
        {
            foreach (var b in ResConfig.Instance.basicResDict)
            {
                _offlineGenerateBasicRes[b.Key] = new SFloat(0);
            }
        }

        public static void ResetRewardRes()
        {
            foreach (var b in ResConfig.Instance.basicResDict)
            {
                RewardRes[b.Key] = new SFloat(0);
            }
        }

        /// <summary>
        /// Allocates the grid only. Its elements stay null until ResetTmpTiles fills them, which
        /// UpdateAllRes does.
        /// </summary>
        public static void InitTmpTiles()
        {
            tmpTiles = new TmpTile[TileManager.Instance.height,TileManager.Instance.width];
        }
        
        public static void ResetTmpTiles()
        {
            for (int i = 0; i < TileManager.Instance.height; i++)
            {
                for (int j = 0; j < TileManager.Instance.width; j++)
                {
                    tmpTiles[i,j] = new TmpTile();
                }
            }
        }

        public static void InitAllMark()
        {
            tmpBianLiMark = new TileStatus[TileManager.Instance.height,TileManager.Instance.width];
        }

        private static void ResetAllMark()
        {
            for (int i = 0; i < TileManager.Instance.height; i++)
            {
                for (int j = 0; j < TileManager.Instance.width; j++)
                {
                    tmpBianLiMark[i,j] = TileStatus.Empty;
                }
            }

            // These are sentinels: any real score beats -1, and markRes stays at -1 when no target
            // is found, which the caller reads as "nothing to assign".
            maxIncome = new SFloat(-1);
            markRes = new SFloat(-1);
            markX = 0;
            markY = 0;
            markInput = 0;
        }

        /// <summary>
        /// Inputs are rebuilt from zero on each UpdateAllRes because the allocation loop only adds
        /// to them.
        /// </summary>
        private static void ResetInputValue()
        {
            foreach(Tile t in tileList)
            {
                Building tmpBuilding = t.building;

                if(tmpBuilding != null)
                {
                    tmpBuilding.inputValue1 = SFloat.Zero;
                    tmpBuilding.inputValue2 = SFloat.Zero;
                }
            }
        }

        /// <summary>
        /// Runs one income tick. Example: a tile with OutputMax 10 and OutputNow 4 whose resource
        /// has seed 2 adds 6 to generateRes and 12 to its basic type. AddBasicRes fires OnUpdated
        /// once per basic type.
        /// </summary>
        public static void CalculateAllAddRes()
        {
            ResetGenerateBasicRes();
            ResetGenerateRes();
            ResetUsingRes();

            if(tmpTiles != null)
            {
                foreach (TmpTile tmpTile in tmpTiles)
                {
                    if(tmpTile.ResType != Type.Null)
                    {
                        generateRes[tmpTile.ResType] += tmpTile.OutputMax - tmpTile.OutputNow;
                        usingRes[tmpTile.ResType] += tmpTile.OutputNow;
                    }
                }
            }

            foreach (var b in generateRes)
            {
                var basicType = ResConfig.Instance.resDict[b.Key].basicType;
                var addRes = b.Value * ResConfig.Instance.resDict[b.Key].seed;
                generateBasicRes[basicType] += addRes;
            }

            foreach (var b in ResConfig.Instance.basicResDict)
            {
                AddBasicRes(b.Key, generateBasicRes[b.Key]);
            }

           UnitManager.Instance.TrainUnits();
        }
            
        /// <summary>
        /// Rebuilds the flow plan in two phases: it first seeds the producers, then repeatedly
        /// passes over the grid, letting each tile with spare output send one chunk to its best
        /// consumer.
        /// </summary>
        public static void UpdateAllRes() 
        {
            ResetTmpTiles();
            ResetInputValue();

            // 初始化
            for (int i = 0; i < TileManager.Instance.height; i++)
            {
                for (int j = 0; j < TileManager.Instance.width; j++)
                {
                    tmpTiles[i, j].ResType = Type.Null;
                    tmpTiles[i, j].OutputMax = new SFloat();
                    // Consumers get an OutputMax only when they first receive input.
                    if (tileList[i, j].building != null && tileList[i, j].building.inputType1 == 0)
                    {
                        tmpTiles[i, j].ResType = tileList[i, j].building.outputType;
                        tmpTiles[i, j].OutputMax += tileList[i, j].building.GetOutputValue();
                    }
                }
            }
            
            // A pass ends the loop only when it assigns nothing. Each assignment is capped by the
            // target's remaining room, so rooms fill up and the loop stops once no source can
            // reach a consumer with room left.
            bool again;
            do
            {
                again = false;
                // 将所有产出资源的塔分配完、
                for (int i = 0; i < TileManager.Instance.height; i++)
                {
                    for (int j = 0; j < TileManager.Instance.width; j++)
                    {
                        if (tileList[i,j].building != null && SFloat.CompareTo(tmpTiles[i,j].OutputMax - tmpTiles[i,j].OutputNow, SFloat.Zero) > 0)
                        {
                            ResetAllMark();
                            tmpBianLiMark[i, j] = TileStatus.Start;
                            // Searches up to two steps away; the result comes back through the
                            // mark fields.
                            FindTile(tmpTiles[i,j], i, j, 2);
                            if(SFloat.CompareTo(markRes, SFloat.Zero) > 0)
                            {
                                Building tmpBuilding = tileList[markX, markY].building;
                                var res = SFloat.Zero;
                                if(markInput == 1)
                                {
                                    res = markRes;
                                    tmpBuilding.inputValue1 += res;
                                } 
                                else if(markInput == 2)
                                {
                                    res = markRes;
                                    tmpBuilding.inputValue2 += res;
                                }

                                tmpTiles[i, j].OutputNow += res;
                                // The target becomes a producer at its current output value, so in
                                // later passes it can send its own output further down the chain.
                                tmpTiles[markX, markY].ResType = tileList[markX, markY].building.outputType;
                                tmpTiles[markX, markY].OutputMax = tileList[markX, markY].building.GetOutputValue();
                                if (!tmpTiles[i, j].OutputToTile.ContainsKey(tileList[markX, markY]))
                                {
                                    tmpTiles[i, j].OutputToTile.Add(tileList[markX, markY], new SFloat());
                                }
                                tmpTiles[i, j].OutputToTile[tileList[markX, markY]] += res;
                                if (!tmpTiles[markX, markY].InputFromTile.ContainsKey(tileList[i, j]))
                                {
                                    tmpTiles[markX, markY].InputFromTile.Add(tileList[i, j], new SFloat());
                                }
                                tmpTiles[markX, markY].InputFromTile[tileList[i, j]] += res;

                                again = true;
                            }
                        }
                    }
                }
            } while (again);
        }

        /// <summary>
        /// Depth-first walk over purchased tiles. The post-decrement makes distance 2 reach tiles
        /// two steps away. Unpurchased tiles stop the walk and are not marked. A building is
        /// offered as a target if its first input, else its second, matches the source's resource,
        /// so a building with both inputs of the same type is only fed through input 1.
        /// </summary>
        public static void FindTile(TmpTile tmpTile, int x, int y, int distance)
        {
            Building tmpBuilding = tileList[x, y].building;

            if(!tileList[x, y].isPurchased)
            {
                return;
            }

            // A tile reached by a second path is not expanded again. Each tile one step away is
            // first reached straight from the start, so all tiles within two steps are still
            // covered.
            if(tmpBianLiMark[x, y] == TileStatus.Done)
            {
                return;
            }

            if(tmpBianLiMark[x, y] == TileStatus.Empty)
            {
                if ((tmpBuilding != null) && tmpTile.ResType == tmpBuilding.inputType1)
                {
                    FindMaxIncomePlan(tmpTile, tmpBuilding, x, y, 1, tmpBuilding.inputValue1);
                }
                else if ((tmpBuilding != null) && tmpTile.ResType == tmpBuilding.inputType2)
                {
                    FindMaxIncomePlan(tmpTile, tmpBuilding, x, y, 2, tmpBuilding.inputValue2);
                }
            }

            tmpBianLiMark[x, y] = TileStatus.Done;

            if (distance-- > 0)
            {
                if (x - 1 >= 0) FindTile(tmpTile, x - 1, y, distance);
                if (x + 1 < TileManager.Instance.height)
                    FindTile(tmpTile, x + 1, y, distance);
                if (y - 1 >= 0) FindTile(tmpTile, x, y - 1, distance);
                if (y + 1 < TileManager.Instance.width)
                    FindTile(tmpTile, x, y + 1, distance);
            }
        }

        /// <summary>
        /// Scores a target that still has room and keeps it only if it beats the best score so far;
        /// on a tie the earlier target wins. The score is seed times 100 minus the target's fill
        /// fraction, raised to the best score found downstream by GetMaxIncome. Example: max 200,
        /// input 190, source spare 4 gives a chunk of min(5% = 10, room 10, spare 4) = 4.
        /// </summary>
        private static void FindMaxIncomePlan(TmpTile tmpTile, Building targetBd, int x, int y, int mkInput, SFloat inputValue)
        {
            if(SFloat.CompareTo(targetBd.GetOutputMax(targetBd.lv) - inputValue, SFloat.Zero) > 0)
            {
                // 计算输入资源的权重
                var income = new SFloat(ResConfig.Instance.resDict[targetBd.outputType].seed  * 100);
                income -= inputValue / targetBd.GetOutputMax(targetBd.lv);
                income = GetMaxIncome(targetBd, x, y, 2, income);
                
                if(SFloat.CompareTo(income, maxIncome) > 0)
                {
                    var res = targetBd.GetOutputMax(targetBd.lv) * 0.05f;
                    if(SFloat.CompareTo(res, targetBd.GetOutputMax(targetBd.lv) - inputValue) > 0)
                    {
                        res = targetBd.GetOutputMax(targetBd.lv) - inputValue;
                    }

                    SFloat input;
                    if (SFloat.CompareTo(tmpTile.OutputMax - tmpTile.OutputNow, res) >= 0)
                    {
                        input = res;
                    }
                    else
                    {
                        input = tmpTile.OutputMax - tmpTile.OutputNow;
                    }

                    maxIncome = income;
                    markRes = input;
                    markX = x;
                    markY = y;
                    markInput = mkInput;
                }
            }
        }
        
        /// <summary>
        /// Looks ahead from a consumer. It scans tiles within distance steps, starting at the given
        /// tile, for buildings that take tmpBd's output and still have room. Each one is scored as
        /// seed times 100 minus ten times its fill fraction, and each starts a fresh two-step
        /// search from its own tile. Returns the highest of oldIncome and all scores found. No
        /// visit marks are kept, so a tile may be scored more than once.
        /// </summary>
        private static SFloat GetMaxIncome(Building tmpBd, int x, int y, int distance, SFloat oldIncome)
        {
            Building tmpBuilding = tileList[x, y].building;
            var income = new SFloat();
            if(!tileList[x, y].isPurchased)
            {
                return oldIncome;
            }

            if ((tmpBuilding != null) && tmpBd.outputType == tmpBuilding.inputType1)
            {
                if(SFloat.CompareTo(tmpBuilding.GetOutputMax(tmpBuilding.lv) - tmpBuilding.inputValue1, SFloat.Zero) > 0)
                {
                    income = new SFloat(ResConfig.Instance.resDict[tmpBuilding.outputType].seed * 100);
                    income -= tmpBuilding.inputValue1 * 10  / tmpBuilding.GetOutputMax(tmpBuilding.lv);
                    income = GetMaxIncome(tmpBuilding, x, y, 2, income);
                }
            }
            else if((tmpBuilding != null) && tmpBd.outputType == tmpBuilding.inputType2)
            {
                if(SFloat.CompareTo(tmpBuilding.GetOutputMax(tmpBuilding.lv) - tmpBuilding.inputValue2, SFloat.Zero) > 0)
                {
                    income = new SFloat(ResConfig.Instance.resDict[tmpBuilding.outputType].seed  * 100);
                    income -= tmpBuilding.inputValue2 * 10  / tmpBuilding.GetOutputMax(tmpBuilding.lv);
                    income = GetMaxIncome(tmpBuilding, x, y, 2, income);
                }
            }

            if(SFloat.CompareTo(income, oldIncome) > 0)
            {
                oldIncome = income;
            }

            if (distance-- > 0)
            {
                if (x - 1 >= 0) oldIncome = GetMaxIncome(tmpBd, x - 1, y, distance, oldIncome);
                if (x + 1 < TileManager.Instance.height)
                    oldIncome = GetMaxIncome(tmpBd, x + 1, y, distance, oldIncome);
                if (y - 1 >= 0) oldIncome = GetMaxIncome(tmpBd, x, y - 1, distance, oldIncome);
                if (y + 1 < TileManager.Instance.width)
                    oldIncome = GetMaxIncome(tmpBd, x, y + 1, distance, oldIncome);
            }

            return oldIncome;
        }

        /// <summary>
        /// Tech is kept in its own field, not in basicRes. A value equal to the stock counts as
        /// enough.
        /// </summary>
        public static bool IsEnough(BasicType type, SFloat value)
        {
            if (type == BasicType.Tech)
            {
                if(SFloat.CompareTo(tech, value) >= 0)
                {
                    return true;
                }
            }
            else
            {
                if(SFloat.CompareTo(basicRes[type], value) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        public static void AddBasicRes(BasicType type, SFloat value)
        {
            basicRes[type] += value;
            TotalBasicRes[type] += value;
            OnUpdated?.Invoke();
        }

        public static void ReduceBasicRes(BasicType type, SFloat value)
        {
            basicRes[type] -= value;
            OnUpdated?.Invoke();
        }

        /// <summary>
        /// Unlike ReduceTech, adding tech also refreshes the tech red point.
        /// </summary>
        public static void AddTech(SFloat value)
        {
            tech += value;
            OnUpdated?.Invoke();
            OnTechChanged?.Invoke();
            RedPoint.Update(RedPoint.RedPointType.Tech);
        }

        public static void ReduceTech(SFloat value)
        {
            tech -= value;
            OnUpdated?.Invoke();
            OnTechChanged?.Invoke();
        }

        public static ResManager instance;

        private static void Save()
        {
            SaveGame.Save(BasicResSaveKey,basicRes);
            
            // The live per-tick rates become the offline rates; after this line both fields refer
            // to the same dictionary.
            _offlineGenerateBasicRes = generateBasicRes;
            SaveGame.Save(OfflineGenerateBasicResSaveKey,_offlineGenerateBasicRes);
            
            SaveGame.Save(TotalBasicResSaveKey,TotalBasicRes);
            
            SaveGame.Save(TechSaveKey,tech);

            SaveGame.Save(RewardResSaveKey, RewardRes);
            
            if (SaveManager.IsLogSaved)
            {
                Debug.Log("[5]ResManager saved successfully");
            }
        }

        /// <summary>
        /// For each saved dictionary, only keys already present are copied, so the Init methods
        /// must run first. Saved keys absent from the config are dropped, and new config keys keep
        /// their initial values. A missing save entry only logs a warning and leaves the current
        /// values.
        /// </summary>
        public static void Load()
        {
            if (SaveGame.Exists(BasicResSaveKey))
            {
                var tmps = SaveGame.Load(BasicResSaveKey,basicRes);
                foreach (var kv in tmps)
                {
                    if (basicRes.ContainsKey(kv.Key))
                    {
                        basicRes[kv.Key] = kv.Value;
                    }
                }
            }
            else
            {
                Debug.LogWarning("没有找到资源存档");
            }
            
            if (SaveGame.Exists(OfflineGenerateBasicResSaveKey))
            {
                var tmps = SaveGame.Load(OfflineGenerateBasicResSaveKey,generateBasicRes);
                foreach (var kv in tmps)
                {
                    if (_offlineGenerateBasicRes.ContainsKey(kv.Key))
                    {
                        _offlineGenerateBasicRes[kv.Key] = kv.Value;
                    }
                }
            }
            else
            {
                Debug.LogWarning("没有找到离线资源产量存档");
            }
            
            if (SaveGame.Exists(TotalBasicResSaveKey))
            {
                var tmps = SaveGame.Load(TotalBasicResSaveKey,TotalBasicRes);
                foreach (var kv in tmps)
                {
                    if (TotalBasicRes.ContainsKey(kv.Key))
                    {
                        TotalBasicRes[kv.Key] = kv.Value;
                    }
                }
            }
            else
            {
                Debug.LogWarning("没有找到累计资源产量存档");
            }
            
            if (SaveGame.Exists(TechSaveKey))
            {
                tech = SaveGame.Load(TechSaveKey, tech);
            }
            else
            {
                Debug.LogWarning("没有找到科技点存档");
            }
            
            if (SaveGame.Exists(RewardResSaveKey))
            {
                var tmps = SaveGame.Load(RewardResSaveKey, RewardRes);
                foreach (var kv in tmps)
                {
                    if (RewardRes.ContainsKey(kv.Key))
                    {
                        RewardRes[kv.Key] = kv.Value;
                    }
                }
            }
            else
            {
                Debug.LogWarning("没有找到奖励资源存档");
            }

            if (SaveManager.IsLogLoaded)
            {
                Debug.Log("[5]ResManager loaded successfully");
            }

        }

        /// <summary>
        /// Lists the tiles that fed this tile in the last UpdateAllRes, in dictionary enumeration
        /// order, or an empty array if none did. tile.x indexes the row.
        /// </summary>
        public static Tile[] GetInputTiles(Tile tile)
        {
            var dict = tmpTiles[tile.x, tile.y].InputFromTile;
            Tile[] tiles = new Tile[dict.Count];
            var count = 0;
            foreach(var kv in dict)
            {
                tiles[count] = kv.Key;
                ++count;
            }

            return tiles;
        }

        public static Tile[] GetOutputTiles(Tile tile)
        {
            var dict = tmpTiles[tile.x, tile.y].OutputToTile;
            Tile[] tiles = new Tile[dict.Count];
            var count = 0;
            foreach(var kv in dict)
            {
                tiles[count] = kv.Key;
                ++count;
            }

            return tiles;
        }

        #region 离线奖励
        /// <summary>
        /// Adds the saved per-tick rates times time to the pending reward, for Food, Make and Mana
        /// only. CalculateReward does the same with the live rates of the latest tick.
        /// </summary>
        public static void CalculateOfflineReward(int time)
        {
            RewardRes[BasicType.Food] += _offlineGenerateBasicRes[BasicType.Food] * time;
            RewardRes[BasicType.Make] += _offlineGenerateBasicRes[BasicType.Make] * time;
            RewardRes[BasicType.Mana] += _offlineGenerateBasicRes[BasicType.Mana] * time;
        }
        public static void CalculateReward(int time)
        {
            RewardRes[BasicType.Food] += generateBasicRes[BasicType.Food] * time;
            RewardRes[BasicType.Make] += generateBasicRes[BasicType.Make] * time;
            RewardRes[BasicType.Mana] += generateBasicRes[BasicType.Mana] * time;
        }

        /// <summary>
        /// Pays out the pending reward times mul and then clears it. Because the payout goes
        /// through AddBasicRes, it also counts toward TotalBasicRes. Example: pending Food 300 with
        /// mul 2 adds 600.
        /// </summary>
        private static void GetReward(int mul)
        {
            AddBasicRes(BasicType.Food, RewardRes[BasicType.Food] * mul);
            AddBasicRes(BasicType.Make, RewardRes[BasicType.Make] * mul);
            AddBasicRes(BasicType.Mana, RewardRes[BasicType.Mana] * mul);
            ResetRewardRes();
        }
        #endregion
    }
}
