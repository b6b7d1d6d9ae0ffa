/*
 * Holds the unit enums and the UnitList prefab array behind a static Instance. Instance is
 * assigned in Start, not Awake, so code running in another script's Awake still sees it as null.
 */
using UnityEngine;

namespace Config {
    public class UnitConfig : MonoBehaviour {
        public enum Camp {
            Hero,
            Enemy
        }
        public enum Stand {
            Front,
            Back
        }

        public enum AtkType {
            Physics,
            Magic
        }
        /// <summary>
        /// Values start at 0 with TankDef. These members therefore do not share integer values with
        /// the same names in BuildingConfig.Type, where TankDef is 34.
        /// </summary>
        public enum Type {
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
            Mobu,           //Boss时死亡对象 普通小怪
            Boss,           //Boss
            Explode,         //自爆怪
            KnifeMag,       //魔刀
        }

        public GameObject[] UnitList;

        public static UnitConfig Instance;
        void Start() {
            
            Instance = this;
        }

        void Update() {

        }
    }
}
