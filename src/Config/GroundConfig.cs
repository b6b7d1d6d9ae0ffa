/*
 * Builds a lookup from ground type to prefab out of list, keyed by each prefab's Ground component,
 * and sets the static Instance only after the lookup is filled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Config {
    public class GroundConfig : MonoBehaviour {
        public static GroundConfig Instance;
        public enum Type {
            Grass,
            Swamp,
            Water,
            Mountain,
            Forest
        }


        public GameObject[] list;

        public Dictionary<Type, GameObject> groundGoDict;

        private void Awake() {
            Init();
            Instance = this;
        }

        void Update() {

        }

        private void Init() {
            groundGoDict = new Dictionary<Type, GameObject>();
            foreach (GameObject go in list) {
                Ground ground = go.GetComponent<Ground>();
                // A repeated type is logged as a warning, and the first prefab for it is kept.
                if (groundGoDict.ContainsKey(ground.type)) {
                    Debug.LogWarning("地形配置出现重复，请确认：");
                    Debug.LogWarning("冲突对象：" + ground.name + "(" + ground.groundName + ")");
                } else {
                    groundGoDict.Add(ground.type, go);
                }
            }
        }
    }
}
