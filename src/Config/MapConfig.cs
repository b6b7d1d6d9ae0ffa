/*
 * Exposes the maps array through a static Instance assigned in Awake.
 */
using UnityEngine;

namespace Config {
    public class MapConfig : MonoBehaviour {
        public Map[] maps;

        public static MapConfig Instance;
        private void Awake() {
            Instance = this;
        }

        void Update() {

        }
    }
}
