/*
 * Builds two lookups from prefab arrays: basic resources keyed by their BasicRes type, and
 * resources keyed by their Res type. The lookups store the components, not the GameObjects. Unlike
 * the other configs here, Awake assigns Instance before the dictionaries are built.
 */
using System.Collections.Generic;
using UnityEngine;
using static Manager.DataManager;

namespace Config {
    public class ResConfig : MonoBehaviour {
        /// <summary>
        /// Null has value 0, and every named member lines up by value with the member of the same
        /// name in BuildingConfig.Type.
        /// </summary>
        public enum Type {
            Null,
            Wheat,          //小麦
            Fruit,          //水果
            Bread,          //面包
            Fish,           //鱼
            Meat,           //肉
            Grape,          //葡萄
            Wine,           //红酒
            Salt,           //盐巴
            Mikl,           //牛奶
            RareFish,       //稀有鱼
            Soup,           //汤
            Cheese,         //奶酪
            Flower,         //花
            Cake,           //蛋糕
            Wood,           //原木
            Board,          //板材
            Timber,         //木材
            Brich,          //桦木
            Mine,           //钻石
            Iron,           //铁
            Steel,          //钢铁
            RedMine,        //红晶石
            RedIron,        //红钢
            Branch,         //树枝
            RedSteel,       //红精
            BlueCrystal,    //蓝宝石
            OrangeCrystal,  //橙宝石
            RedCrystal,     //红宝石
            GreenCrystal,   //绿宝石
            PurpleCrystal,  //紫晶石
            YellowCrystal,  //黄晶石
            PurpleBall,     //紫结晶
            YellowBall      //黄结晶
        }

        public enum BasicType {
            Null,
            Food,
            Make,
            Mana,
            Tech,
            Team
        }

        public static ResConfig Instance;
        public GameObject[] basicResList;

        public GameObject[] resList;

        public Dictionary<BasicType, BasicRes> basicResDict;
        public Dictionary<Type, Res> resDict;

        private void Awake() {
            Instance = this;
            Init();
        }

        void Update() {

        }

        /// <summary>
        /// Each prefab must carry the matching component, or reading its type fails.
        /// </summary>
        private void Init() {
            basicResDict = new Dictionary<BasicType, BasicRes>();
            resDict = new Dictionary<Type, Res>();
            foreach (GameObject go in basicResList) {
                BasicRes basicRes = go.GetComponent<BasicRes>();
                // Assigning through the indexer makes a repeated type silently replace the earlier
                // entry, so the last prefab in the array wins and no warning is logged.
                basicResDict[basicRes.type] = basicRes;
            }
            foreach (GameObject go in resList) {
                Res res = go.GetComponent<Res>();
                // The same last-wins rule applies to resList.
                resDict[res.type] = res;
            }
        }
    }
}
