/*
 * Tracks up to eight Unit instances held in fixed slots of myUnits, each linked to the tile and
 * barrack it came from. AddUnits and ReduceUnits keep unitCount and both dictionaries in step, and
 * each addition re-sorts the slots. TrainUnits turns barrack train points into men. Reward events
 * pile up pending train points, which GetRewardMan previews and GetReward spends. Save runs on
 * SaveManager.onSave.
 */
using Config;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Manager {
    public class UnitManager : MonoBehaviour {
        /// <summary>
        /// Some loops run to UnitCountMax and others to Length, so the array needs at least
        /// UnitCountMax slots. Empty slots are null.
        /// </summary>
        public Unit[] myUnits;


        //conut
        public int unitCount;
        public const int UnitCountMax = 8;

        /// <summary>
        /// Holds train points from reward events that GetReward has not yet spent. The value is
        /// saved, so a pending reward survives a restart.
        /// </summary>
        private int _rewardTrainPoint;


        public static UnitManager Instance;
        /// <summary>
        /// Every unit in myUnits needs an entry in unitToBarrack, because the training and reward
        /// loops index it directly.
        /// </summary>
        public Dictionary<Unit, Tile> unitToTile;
        public Dictionary<Unit, Barrack> unitToBarrack;
        private void Awake() {
            unitToTile = new Dictionary<Unit, Tile>();
            unitToBarrack = new Dictionary<Unit, Barrack>();

            SaveManager.onSave += Save;

            OfflineRewardManager.OnCalculateOfflineReward += CalculateOfflineReward;
            OfflineRewardManager.OnCalculateReward += CalculateReward;
            OfflineRewardManager.OnGetReward += GetReward;

            Instance = this;
        }

        void Update() {

        }
        /// <summary>
        /// 重置
        /// </summary>
        public void Init() {
            // Empties every slot and both dictionaries, and destroys every child GameObject, which
            // is where AddUnits instantiates units.
            unitCount = 0;
            _rewardTrainPoint = 0;
            Array.Clear(myUnits, 0, myUnits.Length);
            unitToTile.Clear();
            unitToBarrack.Clear();
            foreach (Transform unit in transform) {
                Destroy(unit.gameObject);
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        public void SortUnits() {
            SortUnits(myUnits);
        }

        /// <summary>
        /// For each non-null slot j, swaps in any later non-null slot that ranks higher. Units end
        /// up ordered by def + mad descending, then by man descending. Null slots are skipped and
        /// stay where they are. For example, [A(5), null, B(9)] becomes [B, null, A]. The array is
        /// sorted in place.
        /// </summary>
        public static Unit[] SortUnits(Unit[] units) {
            //冒泡排序
            for (int j = 0; j < UnitCountMax; j++) {
                if (units[j] == null) continue;
                for (int i = j + 1; i < UnitCountMax; i++) {
                    if (units[i] == null) continue;
                    if (units[j].def + units[j].mad < units[i].def + units[i].mad
                        || (units[j].def + units[j].mad == units[i].def + units[i].mad && units[j].man < units[i].man)) {
                        var temp = units[j];
                        units[j] = units[i];
                        units[i] = temp;
                    }
                }
            }
            return units;
        }


        public Unit AddUnits(Barrack barrack) {
            Unit unit = null;
            GameObject unitGo = barrack.unitGo;
            // When all eight slots are taken, nothing is created and null is returned.
            if (unitCount < UnitCountMax) {

                //实例化
                unit = Instantiate(unitGo, transform).GetComponent<Unit>();

                //加入myUnits
                for (int i = 0; i < UnitCountMax; i++) {
                    if (!myUnits[i]) {
                        myUnits[i] = unit;
                        break;
                    }
                }

                // The barrack's parent must carry a Tile component.
                Tile tile = barrack.transform.parent.GetComponent<Tile>();
                unitToTile.Add(unit, tile);
                unitToBarrack.Add(unit, barrack);

                unitCount++;
                // Sorting may move the new unit out of the slot it was just put in.
                SortUnits();
            } else {
                Debug.LogWarning("能拥有的小队已经满了");
            }
           
            return unit;
        }


        /// <summary>
        /// 减少单位
        /// </summary>
        /// <param name="unit"></param>
        public void ReduceUnits(Unit unit) {
           
            //去除myUnits
            for (int i = 0; i < myUnits.Length; i++) {
                // Only the first matching slot is cleared and nothing is re-sorted, so the gap is
                // left for AddUnits to fill.
                if (myUnits[i] == unit) {
                    myUnits[i] = null;
                    break;
                }
            }

            unitToBarrack.Remove(unit);
            unitToTile.Remove(unit);

            //删除资源
            Destroy(unit.gameObject);
            if (unitCount > 0) {
                unitCount--;
            }
        }



        /// <summary>
        /// 根据计时器加人
        /// </summary>
        public void TrainUnits() {
            // For each unit below its maxMan, this tick adds one point to the unit's barrack. Once
            // trainPoint exceeds trainPointMax, the unit gains one man and the barrack's points
            // are reset.
            foreach (Unit unit in myUnits) {
                if (unit) {
                    Barrack barrack = unitToBarrack[unit];
                    if (unit.man < unit.maxMan) {
                        barrack.AddTrainPoint(1);
                        if (barrack.trainPoint > barrack.trainPointMax) {
                            unit.man++;
                            barrack.ResetTrainPoint();
                        }
                    }
                }
            }
        }

        private void TrainUnits(int trainPoint) {
            foreach (Unit unit in myUnits) {
                if (unit) {
                    Barrack barrack = unitToBarrack[unit];
                    if (unit.man < unit.maxMan) {
                        // Converts whole multiples of trainPointMax into men until maxMan is
                        // reached. For example, with trainPoint 3, trainPointMax 10 and 25 points,
                        // the total goes 28, then 18, then 8, giving two men with 8 points kept.
                        // On reaching maxMan, any leftover points are dropped.
                        float temp = barrack.trainPoint + trainPoint;
                        while (temp > barrack.trainPointMax && unit.man < unit.maxMan) {
                            unit.man++;
                            temp -= barrack.trainPointMax;
                        }
                        if (unit.man >= unit.maxMan) {
                            barrack.ResetTrainPoint();
                        } else {
                            barrack.trainPoint = temp;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Offline and online rewards feed the same pending pool.
        /// </summary>
        private void CalculateOfflineReward(int time) {
            _rewardTrainPoint += time;
        }


        private void CalculateReward(int time) {
            _rewardTrainPoint += time;
        }

        /// <summary>
        /// Previews GetReward with a multiplier of one. It runs the same conversion on copies of
        /// trainPoint and man, so nothing changes, and returns the men gained summed over all
        /// units.
        /// </summary>
        public int GetRewardMan() {
            int result = 0;
            foreach (Unit unit in myUnits) {
                if (unit) {
                    Barrack barrack = unitToBarrack[unit];
                    if (unit.man < unit.maxMan) {
                        float temp = barrack.trainPoint + _rewardTrainPoint;
                        int tempMan = unit.man;
                        while (temp > barrack.trainPointMax && tempMan < unit.maxMan) {
                            result++;
                            temp -= barrack.trainPointMax;
                            tempMan++;
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Clearing the pool afterwards keeps the same points from being spent twice.
        /// </summary>
        private void GetReward(int mul) {
            TrainUnits(_rewardTrainPoint * mul);
            _rewardTrainPoint = 0;
        }


        public int GetCurrentMan() {
            int result = 0;
            foreach (Unit unit in myUnits) {
                if (unit) {
                    result += unit.man;
                }
            }
            return result;
        }
        public int GetMaxMan() {
            int result = 0;
            foreach (Unit unit in myUnits) {
                if (unit) {
                    result += unit.maxMan;
                }
            }
            return result;
        }


        #region 存取

        SaveData _savedata;
        private const string Savekey = "UnitManager/savedata";
        //防漏奖励
        private const string RewardTrainPointSaveKey = "UnitManager/RewardTrainPoint";
        private void Save() {
            // Writes one entry per slot, with null for empty slots, so slot positions survive the
            // round trip.
            _savedata = new SaveData

            {
                Units = new Unit.SaveData[myUnits.Length],

            };
            //Units
            for (int i = 0; i < myUnits.Length; i++) {
                if (myUnits[i]) {
                    _savedata.Units[i] = myUnits[i].CreateSaveData();
                } else {
                    _savedata.Units[i] = null;
                }
            }

            BayatGames.SaveGamePro.SaveGame.Save(Savekey, _savedata);
            BayatGames.SaveGamePro.SaveGame.Save(RewardTrainPointSaveKey, _rewardTrainPoint);
            if (SaveManager.IsLogSaved) {
                Debug.Log("[6]UnitManager saved successfully");
            }
        }
        public void Load() {
            if (!BayatGames.SaveGamePro.SaveGame.Exists(Savekey)) {
                Debug.LogWarning("没有找到队伍的存档");
                return;
            }
            _savedata = BayatGames.SaveGamePro.SaveGame.Load<SaveData>(Savekey, _savedata);

            //Units
            for (int i = 0; i < myUnits.Length; i++) {
                // Restores data into the units already in the same slots, so a saved entry at a
                // slot that is null in myUnits throws. unitCount and the dictionaries are left as
                // they are.
                if (_savedata.Units[i] != null) {
                    myUnits[i].InitBySaveData(_savedata.Units[i]);
                }
            }

            _rewardTrainPoint = BayatGames.SaveGamePro.SaveGame.Load(RewardTrainPointSaveKey, _rewardTrainPoint);

            if (SaveManager.IsLogLoaded) {
                Debug.Log("[6]UnitManager loaded successfully");
            }
        }


        private class SaveData {
            public Unit.SaveData[] Units;
        }
        #endregion
    }
}
