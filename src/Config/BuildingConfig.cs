/*
 * Turns the buildingList prefabs into a lookup from building type to prefab, and exposes the
 * component through a static Instance. Awake runs Init before assigning Instance, so anyone
 * reading Instance finds buildingGoDict already filled. GetNextBuffLv is a static helper that
 * needs no instance.
 */
using System.Collections.Generic;
using UnityEngine;
using static Manager.DataManager;

namespace Config {
    public class BuildingConfig : MonoBehaviour {
        public enum Tag {
            Food,
            Make,
            Mana,
            Unit,
            Special,
            Buff
        }

        /// <summary>
        /// The members from Wheat to YellowBall have the same names in the same order as
        /// ResConfig.Type, with Empty in the place of ResConfig's Null, so same-named members share
        /// integer values.
        /// </summary>
        public enum Type {
            Empty,          //空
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
            YellowBall,     //黄结晶
            TankDef,        //盾卫兵
            TankMad,        //盾战士
            Knife,          //刀剑兵
            Bow,            //弓箭兵
            Fire,           //火系法师
            Ice,            //冰系法师
            Thunder,        //雷系法师
            TankDefAce,     //钢铁卫士
            TankMadAce,     //钢铁战士
            KnifeAce,       //白银击剑手
            BowAce,         //疾风射手
            FireAce,        //圣焰碎裂者
            ForestAce,      //奥术森林贤者
            IceAce,         //绝对冰雪贤者
            ThunderAce,     //终结苍穹贤者
            Bridge,         //桥梁
            Tunnel,         //隧道
            Buff_Type,      //类型BUFF
            Buff_Tag        //标签BUFF
        }

        public GameObject[] buildingList;

        public Sprite buildingBg;
        public Sprite bridgeBg;
        public Sprite tunnelBg;
        public Sprite towerBg;

        public static BuildingConfig Instance;

        /// <summary>
        /// Filled by Init. When a type is listed twice, the first prefab is kept and the later ones
        /// are only logged as warnings.
        /// </summary>
        public Dictionary<Type, GameObject> buildingGoDict;

        private void Awake() {

            Init();

            Instance = this;
        }


        void Update() {

        }



        private void Init() {
            buildingGoDict = new Dictionary<Type, GameObject>();
            foreach (GameObject go in buildingList) {
                // Each prefab in buildingList needs a Building component, because its type field
                // is the key.
                Building building = go.GetComponent<Building>();
                if (buildingGoDict.ContainsKey(building.type)) {
                    Debug.LogWarning("建筑配置出现重复，请确认：");
                    Debug.LogWarning("冲突对象：" + building.name + "(" + building.buildingName + ")");
                } else {
                    buildingGoDict.Add(building.type, go);
                }
            }
        }

        /// <summary>
        /// 获取下一个等级的buff
        /// </summary>
        /// <param name="lv"></param>
        /// <returns></returns>
        public static int GetNextBuffLv(int lv) {
            // Splits lv into a hundreds base t and a remainder x, then moves x up to the next
            // step. Below 100 the steps are 10, 25, 50, 75 and 100; from 100 on only 50 and 100
            // apply. Examples: 0 gives 10, 10 gives 25, 60 gives 75, 99 gives 100, 100 gives 150
            // and 150 gives 200. A value already on a step moves to the following one.
            int x = lv % 100;
            int t = lv - x;
            int a = 0;
            if (x < 10 && lv < 100) {
                a = 10;
            } else if (x < 25 && lv < 100) {
                a = 25;
            } else if (x < 50) {
                a = 50;
            } else if (x < 75 && lv < 100) {
                a = 75;
            } else {
                a = 100;
            }
            return t + a;
        }
    }
}
