/*
 * Checks SFloat's arithmetic, comparison, parsing and timer text, then DigitsConfig formatting and
 * the level curves of buildings, units, offline time and techs. An SFloat holds a num and a digits
 * count, and each digit step is a factor of 1000 in these cases, so 900 + 200 is 1.1 at digits 1.
 * Is compares both parts. Printed captures console output so that logged errors can be asserted
 * on.
 */
using System;
using System.IO;
using Config;
using UnityEngine;
using Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SFloat's arithmetic and text, DigitsConfig's suffixes, and the level curves of buildings,
    /// units and techs.
    /// </summary>
    [Collection("InProcess")]
    public class RulesNumbers : InactiveHolder
    {
        private static void Is(float num, int digits, SFloat value)
        {
            // The digits count must match exactly, while num only has to match to three decimal
            // places.
            Assert.Equal(digits, value.Digits);
            Assert.Equal(num, value.Num, 3);
        }

        /// <summary>
        /// What the action printed (Debug.Log and LogError write to the console).
        /// </summary>
        internal static string Printed(Action action)
        {
            // The old writer is restored in finally, so an action that throws doesn't leave the
            // console redirected for later tests.
            TextWriter old = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return writer.ToString();
        }

        [Fact]
        public void AddCarriesIntoNextDigits()
        {
            Is(1.1f, 1, new SFloat(900) + new SFloat(200));
        }

        [Fact]
        public void AddAlignsSmallerFirstOperand()
        {
            // 500 + 1.5 at digits 1 (1500) is 2000, shown as 2 at digits 1, with the smaller first
            // operand aligned up.
            Is(2f, 1, new SFloat(500) + new SFloat(1.5f, 1));
        }

        [Fact]
        public void SubtractRenormalisesDownwardAndKeepsTheSign()
        {
            // 1200 − 500 drops back to 700 at digits 0, and 200 − 500 keeps the minus sign as
            // −300.
            Is(700f, 0, new SFloat(1.2f, 1) - new SFloat(500));
            Is(-300f, 0, new SFloat(200) - new SFloat(500));
        }

        [Fact]
        public void MultiplyAddsDigits()
        {
            Is(6f, 3, new SFloat(2f, 1) * new SFloat(3f, 2));
        }

        [Fact]
        public void MultiplyByFloatSplitsLargeFactor()
        {
            // 2000 × 2500000 = 5000000000, which is 5 at digits 3.
            Is(5f, 3, new SFloat(2f, 1) * 2500000f);
        }

        [Fact]
        public void MultiplyByIntCarries()
        {
            Is(1.5f, 1, new SFloat(500) * 3);
        }

        [Fact]
        public void MultiplyToNearZeroGivesZero()
        {
            // The product is the shared SFloat.Zero object itself, not just an equal value.
            Assert.Same(SFloat.Zero, new SFloat(7f, 2) * 0f);
        }

        [Fact]
        public void DivideCancelsDigits()
        {
            Is(2f, 1, new SFloat(3f, 2) / new SFloat(1.5f, 1));
        }

        [Fact]
        public void DivideSmallerByLargerAlignsDividend()
        {
            // 500 / 2000 gives 0.25 at digits 0.
            Is(0.25f, 0, new SFloat(500) / new SFloat(2f, 1));
        }

        [Fact]
        public void DivideByZeroGivesZeroAndError()
        {
            SFloat result = null;
            // Division by zero returns SFloat.Zero and logs an error instead of throwing.
            string log = Printed(() => result = new SFloat(5) / new SFloat());
            Assert.Same(SFloat.Zero, result);
            Assert.Contains("Error: SFloat计算错误：除数为零。", log);
        }

        [Theory]
        [InlineData(-5f, 3, 1f, 0, -1)]
        [InlineData(1f, 0, -5f, 3, 1)]
        [InlineData(1e-11f, 2, 0f, 0, 0)]
        [InlineData(1f, 2, 999f, 1, 1)]
        [InlineData(999f, 1, 1f, 2, -1)]
        [InlineData(3f, 1, 2f, 1, 1)]
        [InlineData(2f, 1, 3f, 1, -1)]
        [InlineData(2f, 1, 2f, 1, 0)]
        public void CompareToSignThenZeroThenDigitsThenNum(float a, int aDigits, float b, int bDigits, int expected)
        {
            // Cases show the order of the checks. Sign is compared first, so −5000000000 is below
            // 1. A value of 1e-11 at digits 2 counts as zero. Higher digits beat a larger num, and
            // equal digits fall back to num.
            Assert.Equal(expected, SFloat.CompareTo(new SFloat(a, aDigits), new SFloat(b, bDigits)));
        }

        [Theory]
        [InlineData("1234567", 1.234567f, 2)]
        [InlineData("123456", 123.456f, 1)]
        public void ParsesDigitGroups(string text, float num, int digits)
        {
            // Text is grouped in threes from the right: "1234567" becomes 1.234567 at digits 2,
            // and "123456" becomes 123.456 at digits 1.
            Is(num, digits, new SFloat(text));
        }

        [Fact]
        public void ParsingNonDigitStaysZeroAndLogs()
        {
            SFloat value = null;
            // A minus sign counts as a non-digit character, so the value stays 0 at digits 0 and
            // an error is logged.
            string log = Printed(() => value = new SFloat("-12"));
            Is(0f, 0, value);
            Assert.Contains("Error: SFloat: 初始化用的String中有不是数字的字符：-12", log);
        }

        [Theory]
        [InlineData(0f, 10f, "-")]
        [InlineData(1f, 30f, "30s")]
        [InlineData(1f, 125f, "2m5s")]
        [InlineData(2f, 7450f, "1h2m")]
        [InlineData(1f, 99000f, "1d3h")]
        [InlineData(1f, 700000f, "> 1week")]
        public void TimerKeepsTwoLargestUnits(float speed, float need, string expected)
        {
            // Time is need over speed, and only the two largest units are kept. 7450 / 2 = 3725
            // gives 1h2m, and 99000 (27.5 hours) gives 1d3h. Zero speed gives a dash.
            Assert.Equal(expected, SFloat.GetTimer(new SFloat(speed), new SFloat(need)));
        }

        [Theory]
        [InlineData(3, 63.2456f)]
        [InlineData(2, 2f)]
        public void SqrtHalvesDigits(int digits, float num)
        {
            // 4 at digits 3 is 4000000000, whose root 63245.6 is 63.2456 at digits 1. 4 at digits
            // 2 has the root 2000, which is 2 at digits 1.
            Is(num, 1, SFloat.Sqrt(new SFloat(4f, digits)));
        }

        private DigitsConfig Digits()
        {
            var config = Make<DigitsConfig>();
            // The suffix table covers digits 1 and 2 only.
            config.text = new[] { "K", "M" };
            return config;
        }

        [Theory]
        [InlineData(1.5f, 0, "1.5")]
        [InlineData(2f, 1, "2K")]
        public void ShowSFloatOneDecimalAndSuffix(float num, int digits, string expected)
        {
            Assert.Equal(expected, Digits().ShowSFloat(new SFloat(num, digits)));
        }

        [Fact]
        public void ShowSFloatPastTableGivesQuestionMarks()
        {
            string shown = null;
            string log = Printed(() => shown = Digits().ShowSFloat(new SFloat(3f, 3)));
            // Digits 3 is past the table, so the text gets question marks and an overflow error is
            // logged.
            Assert.Equal("3??", shown);
            Assert.Contains("Error: 数值溢出 当前位数为3", log);
        }

        [Theory]
        [InlineData(3.6f, 0, "4")]
        [InlineData(3.4f, 2, "3M")]
        [InlineData(3.6f, 3, "4??")]
        public void ShowSFloatWhitIntegerRounds(float num, int digits, string expected)
        {
            // This variant rounds num to a whole number: 3.6 becomes 4, even past the suffix
            // table.
            Assert.Equal(expected, Digits().ShowSFloatWhitInteger(new SFloat(num, digits)));
        }

        [Theory]
        [InlineData(0, 10)]
        [InlineData(10, 25)]
        [InlineData(50, 75)]
        [InlineData(100, 150)]
        [InlineData(150, 200)]
        public void NextBuffLv(int lv, int next)
        {
            // Buff levels run 10, 25, 50, 75, 100, 150, then 200.
            Assert.Equal(next, BuildingConfig.GetNextBuffLv(lv));
        }

        [Theory]
        [InlineData(1, 20, 10)]
        [InlineData(10, 57, 28)]
        [InlineData(50, 398, 199)]
        public void UnitStatusGrowsAtMilestones(int lv, int atk, int def)
        {
            var unit = Make<Unit>();
            unit.atkSeed = 2;
            unit.defSeed = 1;
            unit.lv = lv;
            unit.UpdateStatus();
            // The def seed is half the atk seed. At levels 1, 10 and 50 the cases expect atk 20,
            // 57 and 398, and def 10, 28 and 199.
            Assert.Equal(atk, unit.atk);
            Assert.Equal(def, unit.def);
        }

        [Theory]
        [InlineData(59, "59s")]
        [InlineData(125, "2m5s")]
        [InlineData(3725, "1h2m5s")]
        [InlineData(90000, "1d1h0m0s")]
        public void IntTime2StrOmitsLeadingZeroUnits(int seconds, string expected)
        {
            // Leading zero units are dropped, but once a larger unit appears every lower one is
            // shown: 90000 gives 1d1h0m0s.
            Assert.Equal(expected, OfflineTimeManager.IntTime2Str(seconds));
        }

        [Theory]
        [InlineData(2.5f, 1.5f, 3, 8f, 0)]
        [InlineData(10f, 3f, 7, 21.8f, 1)]
        public void TechCostGrowsByMulAndTruncates(float seed, float mul, int lv, float num, int digits)
        {
            var tech = Make<Tech>();
            tech.costSeed = seed;
            tech.costMul = mul;
            // The cost is seed × mul^lv, truncated. 2.5 × 1.5³ = 8.4375 gives 8, and 10 × 3⁷ =
            // 21870 gives 21.8 at digits 1.
            Is(num, digits, tech.GetUpgradeCost(lv));
        }

        [Theory]
        [InlineData(1, 1f)]
        [InlineData(11, 2.7f)]
        public void TechBuffStepGrowsEveryFifthLevel(int lv, float buff)
        {
            var tech = Make<Tech>();
            tech.buffSeed = 1;
            tech.buffMul = 0.1f;
            // With seed 1 and mul 0.1, level 1 gives 1 and level 11 gives 2.7.
            Assert.Equal(buff, tech.GetBuff(lv), 4);
        }
    }
}
