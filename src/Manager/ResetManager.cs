/*
 * Turns progress in the current run into reset tech points. The lifetime basic resource totals and
 * the purchased tile count are each cut down to the last level threshold passed. Resource
 * thresholds start at 100000 and triple, and tile thresholds start at 10 and step by 2. Each is
 * run through its own curve scaled by the current map's multiple, and GetResetTech sums the
 * results, which GiveResetTech pays out through ResManager.AddTech.
 */
using UnityEngine;
using Utils;
using static Config.ResConfig;

namespace Manager
{
    public class ResetManager : MonoBehaviour
    {
        private void Start()
        {
            
        }

        private void Update()
        {
            
        }

        /// <summary>
        /// Returns zero below 300000, otherwise sqrt((value - 50000*multiple) / 200000) * multiple
        /// * techMul. With multiple and techMul at 1, an input of 300000 gives sqrt(1.25), about
        /// 1.12.
        /// </summary>
        private static SFloat CalculateTechByBasicRes(SFloat value)
        {
            if (SFloat.CompareTo(value, new SFloat(300000)) < 0)
            {
                return SFloat.Zero;
            }
            value -= new SFloat(50000 * MapManager.Instance.GetCurrentMap().multiple);
            return SFloat.Sqrt(value / new SFloat(200000)) * MapManager.Instance.GetCurrentMap().multiple 
                   * Config.TechConfig.Instance.techMul;
        }
        
        /// <summary>
        /// Returns zero below 10. With v = value - 5, the result is v*v/4, plus (v-18)^3/12 above
        /// 18 and (v-30)^4/75 above 30, times multiple squared. Example: 14 gives 81/4 = 20.25 at
        /// multiple 1.
        /// </summary>
        private static SFloat CalculateTechByTile(int value)
        {
            if (value < 10)
            {
                return SFloat.Zero;
            }

            value -= 5;
            var tmp = new SFloat(value * value / 4.0f);
            if (value > 18)
            {
                tmp += new SFloat((value - 18) * (value - 18) * (value - 18) / 12.0f);
            }
            
            if (value > 30)
            {
                tmp += new SFloat((value - 30) * (value - 30) * (value - 30) * (value - 30) / 75.0f);
            }

            tmp *= MapManager.Instance.GetCurrentMap().multiple * MapManager.Instance.GetCurrentMap().multiple;
            return tmp;
        }

        /// <summary>
        /// Make at a passed threshold of 300000 is scored as 480000; Make at 100000 becomes 160000,
        /// which is still below the 300000 floor.
        /// </summary>
        public static SFloat GetCurrentTechByBasicRes(BasicType type)
        {
            float factor = 1.0f;
            if (type == BasicType.Make)
            {
                factor = 1.6f;
            }
            if (type == BasicType.Mana)
            {
                factor = 2.8f;
            }
            return CalculateTechByBasicRes(GetCurrentLevelDoneByBasicRes(type) * factor);
        }

        public static SFloat GetCurrentTechByTile()
        {
            return CalculateTechByTile(GetCurrentLevelDoneByTile());
        }
        
        /// <summary>
        /// The next threshold is weighted as in GetCurrentTechByBasicRes.
        /// </summary>
        public static SFloat GetNextTechByBasicRes(BasicType type)
        {
            return CalculateTechByBasicRes(GetCurrentLevelNeedByBasicRes(type)
                                           * (type == BasicType.Make ? 1.6f : type == BasicType.Mana ? 2.8f : 1.0f));
        }

        public static SFloat GetNextTechByTile()
        {
            return CalculateTechByTile(GetCurrentLevelNeedByTile());
        }
        
        /// <summary>
        /// Returns the smallest of 100000, 300000, 900000 and so on that is not below the lifetime
        /// total; for example, 500000 gives 900000.
        /// </summary>
        public static SFloat GetCurrentLevelNeedByBasicRes(BasicType type)
        {
            var max = new SFloat(100000);
            var now = ResManager.TotalBasicRes[type];
            for (; SFloat.CompareTo(now, max) > 0; max *= 3)
            {
                
            }
            return max;
        }

        /// <summary>
        /// Returns the first of 10, 12, 14 and so on that is above the purchased count, so both 14
        /// and 15 give 16.
        /// </summary>
        public static int GetCurrentLevelNeedByTile()
        {
            var max = 10;
            var now = TileManager.Instance.purchasedGround;
            for (; now >= max; max += 2)
            {
                
            }
            return max;
        }
        
        /// <summary>
        /// Returns the last threshold strictly below the total (300000 for 500000), or a new SFloat
        /// when the total is at most 100000.
        /// </summary>
        public static SFloat GetCurrentLevelDoneByBasicRes(BasicType type)
        {
            var max = new SFloat(100000);
            var now = ResManager.TotalBasicRes[type];
            var done = new SFloat();
            for (; SFloat.CompareTo(now, max) > 0; max *= 3)
            {
                done = max;
            }

            return done;
        }

        /// <summary>
        /// Returns 14 for 14 or 15 purchased tiles, and 0 below 10.
        /// </summary>
        public static int GetCurrentLevelDoneByTile()
        {
            var max = 10;
            var now = TileManager.Instance.purchasedGround;
            var done = 0;
            for (; now >= max; max += 2)
            {
                done = max;
            }
            return done;
        }

        public static SFloat GetResetTech()
        {
            return new SFloat() 
                   + GetCurrentTechByBasicRes(BasicType.Food) 
                   + GetCurrentTechByBasicRes(BasicType.Make) 
                   + GetCurrentTechByBasicRes(BasicType.Mana) 
                   + GetCurrentTechByTile();
        }

        public static bool IsCanReset()
        {
            return TileManager.Instance.GetPurchasedGround() >= MapManager.Instance.GetCurrentMap().tileRequire;
        }

        public static void GiveResetTech()
        {
            ResManager.AddTech(GetResetTech());
        }

        public static void Reset()
        {
            GameManager.ReStart();
        }
    }
}
