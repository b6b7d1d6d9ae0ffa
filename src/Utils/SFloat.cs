/*
 * Represents numbers as Num × 1000^Digits so game totals can grow past the range of a float.
 * Arithmetic results are renormalized so that Num is at most 1000 and, while Digits is above 0, at
 * least 1. CompareTo relies on that form to order values by Digits first. Operands are aligned to
 * the larger Digits before adding, subtracting or dividing. Float, GetTimer and the rounding
 * helpers turn values back into plain floats or display text.
 */
using UnityEngine;

namespace Utils
{
    public class SFloat
    {
        public float Num;
        public int Digits;

        public const int Thousand = 1000;

        /// <summary>
        /// Two values closer than this count as equal, and products below it become Zero.
        /// </summary>
        public const float Tolerance = 0.0000000001f;

        /// <summary>
        /// Number of digits the string constructor keeps; later digits are dropped, though Digits
        /// still counts them.
        /// </summary>
        public const int FloatLength = 15;

        public SFloat() : this(0)
        {
        }

        public SFloat(string str)
        {
            // A non-digit character logs an error and leaves the value at 0 with Digits 0; a sign
            // or a decimal point counts as a non-digit.
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                {
                    Debug.LogError("SFloat: 初始化用的String中有不是数字的字符：" + str);
                    return;
                }
            }

            int n = 0;

            // n works out to 3, the decimal digits in one group of Thousand.
            int tmpPow = Thousand;
            while (tmpPow / 10 >= 1)
            {
                tmpPow = tmpPow / 10;
                n++;
            }

            Digits = str.Length / n;

            string tmpStr = "";

            // The leading group holds 1 to 3 digits. For "1234567" (7 digits) Digits is 2 and the
            // point goes after the first digit, giving 1.234567 × 1000². For "123456" the
            // remainder is 0, so the group has 3 digits and Digits drops to 1, giving 123.456 ×
            // 1000.
            int tmpIndex = str.Length % n;
            if (tmpIndex == 0)
            {
                tmpIndex = n;
                Digits--;
            }

            for (int i = 0; i < FloatLength; i++)
            {
                if (i < str.Length)
                {
                    tmpStr += str[i];
                }
                else
                {
                    tmpStr += '0';
                }

                if (i == tmpIndex - 1)
                {
                    tmpStr += '.';
                }
            }

            Num = float.Parse(tmpStr);
        }

        public SFloat(float f, int i)
        {
            Num = f;
            Digits = i;
        }

        public SFloat(float f)
        {
            Num = f;
            Digits = 0;

            // 2,500,000 becomes 2.5 with Digits 2. Exactly 1000 stays as 1000 with Digits 0,
            // because the test is strictly greater.
            while (Num / Thousand > 1)
            {
                Num = Num / Thousand;
                Digits++;
            }
        }

        public SFloat(int i)
        {
            Num = i;
            Digits = 0;

            while (Num / Thousand > 1)
            {
                Num = Num / Thousand;
                Digits++;
            }
        }

        public static readonly SFloat Zero = new SFloat();

        /// <summary>
        /// Sign decides first, then two near-zero values tie, then the larger Digits wins, and only
        /// then is Num compared within the tolerance. With normalized values, (1.5, Digits 2) beats
        /// (999, Digits 1).
        /// </summary>
        public static int CompareTo(SFloat a, SFloat b)
        {
            if (a.Num < 0 && b.Num >= 0)
            {
                return -1;
            }
            else
            {
                if (a.Num >= 0 && b.Num < 0)
                {
                    return 1;
                }
            }

            if (System.Math.Abs(a.Num) < Tolerance && System.Math.Abs(b.Num) < Tolerance)
            {
                return 0;
            }

            if (a.Digits == b.Digits)
            {
                if (System.Math.Abs(a.Num - b.Num) < Tolerance)
                {
                    return 0;
                }
                else
                {
                    if (a.Num > b.Num)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                if (a.Digits > b.Digits)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Rescales small to big's Digits by dividing Num by 1000 per step, so (500, 0) against (2,
        /// 1) becomes (0.5, 1). A gap of several groups pushes Num toward zero, so a much smaller
        /// value adds almost nothing.
        /// </summary>
        private static SFloat Amplification(SFloat small, SFloat big)
        {
            SFloat ret = new SFloat();
            int index = big.Digits - small.Digits;
            ret.Num = small.Num;

            for (int i = 0; i < index; i++)
            {
                ret.Num = ret.Num / Thousand;
            }

            ret.Digits = big.Digits;

            return ret;
        }

        public static SFloat operator +(SFloat a, SFloat b)
        {
            SFloat ret = new SFloat();

            SFloat big, small;

            if (CompareTo(a, b) >= 0)
            {
                big = a;
                small = b;
            }
            else
            {
                big = b;
                small = a;
            }

            // For 2000 + 500, big is (2, 1), small becomes (0.5, 1), and the sum is (2.5, 1) =
            // 2500.
            small = Amplification(small, big);
            float nNum = big.Num + small.Num;
            int nDigit = big.Digits;

            // Renormalizes: groups move into Digits while Num exceeds 1000, and back out while Num
            // is below 1 and Digits is positive.
            while (nNum / Thousand > 1)
            {
                nNum /= Thousand;
                nDigit++;
            }

            while (nNum < 1 && nDigit > 0)
            {
                nNum *= Thousand;
                nDigit--;
            }

            ret.Num = nNum;
            ret.Digits = nDigit;

            return ret;
        }
        public static SFloat operator -(SFloat a, SFloat b)
        {
            SFloat ret = new SFloat();

            SFloat big, small;

            if (CompareTo(a, b) >= 0)
            {
                big = a;
                small = b;
            }
            else
            {
                big = b;
                small = a;
            }

            small = Amplification(small, big);
            float nNum = big.Num - small.Num;
            int nDigit = big.Digits;

            while (nNum / Thousand > 1)
            {
                nNum /= Thousand;
                nDigit++;
            }

            while (nNum < 1 && nDigit > 0)
            {
                nNum *= Thousand;
                nDigit--;
            }

            // Swapped operands give a negative difference: 200 - 500 is -300.
            ret.Num = big == a ? nNum : -nNum;
            ret.Digits = nDigit;

            return ret;
        }

        public static SFloat operator *(SFloat a, SFloat b)
        {
            SFloat ret = new SFloat();

            float nNum = a.Num * b.Num;

            if (System.Math.Abs(nNum) < Tolerance)
            {
                // Returns the shared Zero instance, not a new object.
                return Zero;
            }

            int nDigit = a.Digits + b.Digits;

            while (nNum / Thousand > 1)
            {
                nNum /= Thousand;
                nDigit++;
            }

            while (nNum < 1 && nDigit > 0)
            {
                nNum *= Thousand;
                nDigit--;
            }

            ret.Num = nNum;
            ret.Digits = nDigit;

            return ret;
        }
        public static SFloat operator *(SFloat a, float f)
        {
            SFloat ret = new SFloat();

            // The factor is normalized first, so × 2500 multiplies Num by 2.5 and adds 1 to
            // Digits.
            SFloat b = new SFloat(f);

            float nNum = a.Num * b.Num;

            if (System.Math.Abs(nNum) < Tolerance)
            {
                return Zero;
            }

            int nDigit = a.Digits + b.Digits;

            while (nNum / Thousand > 1)
            {
                nNum /= Thousand;
                nDigit++;
            }

            while (nNum < 1 && nDigit > 0)
            {
                nNum *= Thousand;
                nDigit--;
            }

            ret.Num = nNum;
            ret.Digits = nDigit;

            return ret;
        }
        public static SFloat operator *(SFloat a, int i)
        {
            SFloat ret = new SFloat();

            SFloat b = new SFloat(i);

            float nNum = a.Num * b.Num;

            if (System.Math.Abs(nNum) < Tolerance)
            {
                return Zero;
            }

            int nDigit = a.Digits + b.Digits;

            while (nNum / Thousand > 1)
            {
                nNum /= Thousand;
                nDigit++;
            }

            while (nNum < 1 && nDigit > 0)
            {
                nNum *= Thousand;
                nDigit--;
            }

            ret.Num = nNum;
            ret.Digits = nDigit;

            return ret;
        }

        public static SFloat operator /(SFloat a, SFloat b)
        {
            // Division by zero logs an error and returns Zero instead of throwing.
            if (CompareTo(b, Zero) == 0)
            {
                Debug.LogError("SFloat计算错误：除数为零。");
                return Zero;
            }

            SFloat ret = new SFloat();

            // Both operands are brought to the larger Digits, and the quotient starts from Digits
            // 0. For 6000 / 2, the 2 is aligned to (0.002, 1); 6 / 0.002 = 3000, which is
            // normalized to (3, 1).
            if (CompareTo(a, b) >= 0)
            {
                b = Amplification(b, a);
            }
            else
            {
                a = Amplification(a, b);
            }

            float nNum = a.Num / b.Num;
            int nDigit = 0;

            while (nNum / Thousand > 1)
            {
                nNum /= Thousand;
                nDigit++;
            }

            while (nNum < 1 && nDigit > 0)
            {
                nDigit--;
                nNum *= Thousand;
            }

            ret.Num = nNum;
            ret.Digits = nDigit;

            return ret;
        }

        public static SFloat Sqrt(SFloat value)
        {
            SFloat ret = new SFloat();

            float v = value.Num;
            int d = value.Digits;

            // An odd Digits moves one group into Num so the exponent halves evenly. (9, 3) becomes
            // 9000 × 1000², whose root is about 94.87 × 1000 ≈ 94868.
            if (d % 2 == 1)
            {
                d--;
                v = v * Thousand;
            }

            d = d / 2;

            v = Mathf.Sqrt(v);

            while (v / Thousand > 1)
            {
                v /= Thousand;
                d++;
            }

            while (v < 1 && d > 0)
            {
                v *= Thousand;
                d--;
            }

            ret.Num = v;
            ret.Digits = d;

            return ret;
        }

        public static float Float(SFloat value)
        {
            float ret = value.Num;
            // Multiplies Num back by 1000 per group; past roughly Digits 12 the result exceeds
            // float range and becomes infinity.
            for (int i = value.Digits; i > 0; i--)
            {
                ret *= Thousand;
            }
            return ret;
        }

        public static string GetTimer(SFloat speed, SFloat need)
        {
            if (CompareTo(speed, SFloat.Zero) == 0)
            {
                return "-";
            }

            // Seconds are need / speed, shown by size as s, m+s, h+m or d+h. 4000 s reads 1h6m, a
            // week or more reads > 1week, and zero speed gives -.
            float tmpNum = Float(need / speed);

            if (tmpNum < 60)
            {
                return ((int)tmpNum) + "s";
            }
            else
            {
                float tmpMinute = tmpNum / 60;
                tmpNum = tmpNum % 60;
                if (tmpMinute < 60)
                {
                    return ((int)tmpMinute) + "m" + ((int)tmpNum) + "s";
                } else
                {
                    float tmpHour = tmpMinute / 60f;
                    tmpMinute = tmpMinute % 60f;
                    if (tmpHour < 24f)
                    {
                        return ((int)tmpHour) + "h" + ((int)tmpMinute) + "m";
                    }
                    else
                    {
                        float tmpDay = tmpHour / 24f;
                        tmpHour = tmpHour % 24f;
                        if (tmpDay < 7f)
                        {
                            return ((int)tmpDay) + "d" + ((int)tmpHour) + "h";
                        } else
                        {
                            return "> 1week";
                        }
                    }


                }
            }
        }

        public static SFloat IgnoreDecimal(SFloat value)
        {
            // Truncates Num in place, so the argument itself changes. With Digits above 0 this
            // also drops whole units: (1.234, 1) becomes 1000.
            value.Num = (int)value.Num;
            return value;
        }

        public static SFloat KeepDecimal(SFloat value, int set)
        {
            // Keeps set decimal places of Num by truncating and writes the result back into the
            // argument; (1.2345, 1) with set 2 gives 1.23.
            float tmpNum = value.Num;
            for (int i = 0; i < set; i++)
            {
                tmpNum *= 10;
            }
            tmpNum = (int)tmpNum;
            for (int i = 0; i < set; i++)
            {
                tmpNum /= 10;
            }
            value.Num = tmpNum;
            return value;
        }
    
    }

}
