using System.Collections.Generic;
using UnityEngine;

namespace Config {
    /// <summary>
    /// Scene singleton that maps each tech Type to its prefab from techList.
    /// </summary>
    public class TechConfig : MonoBehaviour {
        public enum Tag {
            Food,   //数量
            Make,   //产量
            Mana,   //能量
            Unit,   //人数
            Spec,   //特殊科技
        }
        /// <summary>
        /// There is no Null or Empty entry, so Wheat is 0 here but 1 in ResConfig and
        /// BuildingConfig. Casting a number between these enums is off by one.
        /// </summary>
        public enum Type {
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
            TankDefMan,     //盾卫兵人数    
            TankMadMan,     //盾战士人数
            KnifeMan,       //刀剑兵人数
            BowMan,         //弓箭兵人数
            FireMan,        //火系法师人数
            IceMan,         //冰系法师人数
            ThunderMan,    //雷系法师人数
            TankDefSpeed,     //盾卫兵移速    
            TankMadSpeed,     //盾战士移速
            KnifeSpeed,       //刀剑兵移速
            BowSpeed,         //弓箭兵移速
            FireSpeed,        //火系法师移速
            IceSpeed,         //冰系法师移速
            ThunderSpeed,    //雷系法师移速
            TankDefAceMan,      //钢铁卫士人数
            TankMadAceMan,      //钢铁战士人数
            KnifeAceMan,        //白银击剑手人数
            BowAceMan,          //疾风射手人数
            FireAceMan,         //圣焰碎裂者人数
            ForestAceMan,       //奥术森林贤者人数
            IceAceMan,          //绝对冰雪贤者人数
            ThunderAceMan,      //终结苍穹贤者人数
            TankDefAceSpeed,    //钢铁卫士移速
            TankMadAceSpeed,    //钢铁战士移速
            KnifeAceSpeed,      //白银击剑手移速
            BowAceSpeed,        //疾风射手移速
            FireAceSpeed,       //圣焰碎裂者移速
            ForestAceSpeed,     //奥术森林贤者移速
            IceAceSpeed,        //绝对冰雪贤者移速
            ThunderAceSpeed,    //终结苍穹贤者移速
            Bridge,         //桥梁建筑
            Tunnel          //隧道建筑
        }


        public GameObject[] techList;
        public Dictionary<Type, GameObject> techGoDict;

        public static TechConfig Instance;

        public float techMul;

        private void Awake() {



            // The dictionary is created here because Init only adds to it.
            techGoDict = new Dictionary<Type, GameObject>();
            Init();

            Instance = this;
        }

        void Update() {

        }

        private void Init() {
            foreach (GameObject go in techList) {
                Tech tech = go.GetComponent<Tech>();
                // The first tech of a type wins. Later duplicates are logged and skipped.
                if (techGoDict.ContainsKey(tech.type)) {
                    Debug.LogWarning("科技配置出现重复，请确认：");
                    Debug.LogWarning("冲突对象：" + tech.name + "(" + tech.techName + ")");
                } else {
                    techGoDict.Add(tech.type, go);
                }
            }
        }
    }
}
