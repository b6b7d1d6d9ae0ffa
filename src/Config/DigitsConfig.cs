/*
 * Formats an SFloat as its Num value followed by the suffix that text holds for its Digits. The
 * static Instance is set in Awake.
 */
using UnityEngine;
using Utils;
namespace Config {
    public class DigitsConfig : MonoBehaviour {
        public string[] text;

        public static DigitsConfig Instance;
        private void Awake() {
            Instance = this;
        }

        void Update() {
        
        }


        /// <summary>
        /// 通过数字获取后缀
        /// </summary>
        /// <param name="sFloat"></param>
        /// <returns></returns>
        public string ShowSFloat(SFloat sFloat) {
            // Formats with one decimal and drops the decimal when it is zero. For example, 12
            // becomes "12", 9.96 rounds to "10.0" and then becomes "10", and 3.47 stays "3.5".
            string temp = sFloat.Num.ToString("0.0");
            if (temp[temp.Length-1] == '0') { 
                temp = sFloat.Num.ToString("0");
            }
            if (sFloat.Digits == 0) {
                return temp;
            }
            // Digits 1 uses text[0]. A Digits value past the end of the array logs an error and
            // appends "??".
            if (sFloat.Digits <= text.Length) {
                return temp + text[sFloat.Digits - 1];
            } else {
                Debug.LogError("数值溢出 当前位数为" + sFloat.Digits);
                return temp + "??";
            }
        }


        public string ShowSFloatWhitInteger(SFloat sFloat) {
            string temp = sFloat.Num.ToString("0");
            if (sFloat.Digits == 0) {
                return temp;
            }
            if (sFloat.Digits <= text.Length) {
                return temp + text[sFloat.Digits - 1];
            } else {
                Debug.LogError("数值溢出 当前位数为" + sFloat.Digits);
                return temp + "??";
            }
        }
    }
}
