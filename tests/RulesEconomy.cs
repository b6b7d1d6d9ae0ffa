/*
 * Checks building upgrade costs, output caps and values, input needs, and ResManager's routing of
 * output across a grid of tiles. The constructor clears shared static events and sets a config
 * with wheat as food and bread as make. It then builds ResManager's basic and total stores and
 * registers one wheat tech whose buff string is empty. Bd makes the buildings, Grid prepares
 * bought tiles and ResManager's working state for UpdateAllRes, and Near compares within a
 * relative margin and is also used by the map checks.
 */
using System;
using System.Collections.Generic;
using Config;
using Manager;
using UnityEngine;
using Utils;
using Xunit;
using static Config.ResConfig;
using RT = Config.ResConfig.Type;

namespace Tests
{
    /// <summary>
    /// Buildings' costs and output, and ResManager's routing.
    /// </summary>
    [Collection("InProcess")]
    public class RulesEconomy : InactiveHolder
    {
        /// <summary>
        /// The wheat tech. Only the output check sets its buff string, seed and level, so that it
        /// multiplies output.
        /// </summary>
        private readonly Tech _tech;

        public RulesEconomy()
        {
            // ResManager makes its static dictionaries in Awake; its object isn't needed after.
            UnityEngine.Object.DestroyImmediate(new GameObject("ResManager").AddComponent<ResManager>().gameObject);
            // Static events keep their handlers across every test in the process, so they are
            // cleared here to stop handlers attached elsewhere from running.
            Building.OnUpdated = null;
            Tech.OnUpgraded = null;
            ResManager.OnUpdated = null;
            ResManager.OnTechChanged = null;
            OfflineRewardManager.OnCalculateOfflineReward = null;
            OfflineRewardManager.OnCalculateReward = null;
            OfflineRewardManager.OnGetReward = null;
            SaveManager.onSave = null;

            var config = Make<ResConfig>();
            config.basicResDict = new Dictionary<BasicType, BasicRes> { { BasicType.Food, null }, { BasicType.Make, null } };
            config.resDict = new Dictionary<RT, Res> { { RT.Wheat, MakeRes(RT.Wheat, BasicType.Food, 1) }, { RT.Bread, MakeRes(RT.Bread, BasicType.Make, 3) } };
            ResConfig.Instance = config;
            // ResConfig.Instance is assigned first; these calls then build the basic and total
            // resource stores that the cost checks write into.
            ResManager.InitBasicRes();
            ResManager.InitTotalBasicRes();

            _tech = Make<Tech>();
            _tech.buffStr = "";
            var techs = Make<TechManager>();
            techs.techDict = new Dictionary<TechConfig.Type, Tech> { { TechConfig.Type.Wheat, _tech } };
            TechManager.Instance = techs;
        }

        private Res MakeRes(RT type, BasicType basicType, int seed)
        {
            var res = Make<Res>();
            res.type = type;
            res.basicType = basicType;
            res.seed = seed;
            return res;
        }

        /// <summary>
        /// Level 1; level l costs 10 × 2^l food, with no second cost.
        /// </summary>
        private Building Bd(RT input, RT output, float seed)
        {
            var building = Make<Building>();
            building.inputType1 = input;
            building.outputType = output;
            building.outputSeed = seed;
            building.lv = 1;
            building.costType1 = BasicType.Food;
            building.costType2 = BasicType.Tech;
            building.upgradeCostSeed1 = 10;
            building.upgradeCostMul = 2;
            return building;
        }

        internal static void Near(double expected, SFloat value)
        {
            // The margin is one part in ten thousand of the expected value, but never under 1e-4.
            // An expected 60 allows ±0.006, and an expected 0 allows ±0.0001.
            double margin = 1e-4 * Math.Max(1, Math.Abs(expected));
            Assert.InRange((double)SFloat.Float(value), expected - margin, expected + margin);
        }

        [Fact]
        public void UpgradeCostSumsLevelPrices()
        {
            var farm = Bd(RT.Null, RT.Wheat, 10);
            // Levels 1 and 2 cost 20 and 40 food, which sum to 60. An equal start and end gives no
            // levels and a cost of 0.
            Near(60, farm.GetUpgradeCost1(1, 3));
            Near(0, farm.GetUpgradeCost1(2, 2));
        }

        [Fact]
        public void CanUpgradeNeedsFirstCostOfAllLevels()
        {
            var farm = Bd(RT.Null, RT.Wheat, 10);
            ResManager.basicRes[BasicType.Food] = new SFloat(50);
            // One level from level 1 costs 20, which 50 food covers. Two levels cost 20 + 40 = 60,
            // which 50 does not.
            Assert.True(farm.CanUpgrade(1));
            Assert.False(farm.CanUpgrade(2));
        }

        [Fact]
        public void CanUpgradeNeedsSecondCost()
        {
            var farm = Bd(RT.Null, RT.Wheat, 10);
            farm.costType2 = BasicType.Make;
            farm.upgradeCostSeed2 = 5;
            ResManager.basicRes[BasicType.Food] = new SFloat(50);
            ResManager.basicRes[BasicType.Make] = new SFloat(5);
            // Food covers the first cost, so the refusal comes from the second cost, which at seed
            // 5 is more than the 5 make held.
            Assert.False(farm.CanUpgrade(1));
        }

        [Theory]
        [InlineData(9, 18f)]
        [InlineData(100, 1518.75f)]
        public void OutputMaxGrowsHalfAtEachBuffLv(int lv, float max)
        {
            // Seed 2 at level 9 gives 2 × 9 = 18, below the first buff level of 10. At level 100
            // it has passed buff levels 10, 25, 50, 75 and 100, so 200 × 1.5⁵ = 1518.75.
            Near(max, Bd(RT.Null, RT.Wheat, 2).GetOutputMax(lv));
        }

        [Fact]
        public void OutputMaxZeroWithoutOutputType()
        {
            // A building with no output type has a cap of 0, whatever its seed.
            Near(0, Bd(RT.Wheat, RT.Null, 2).GetOutputMax(5));
        }

        [Fact]
        public void ConsumerGivesNoMoreThanItsInput()
        {
            var bakery = Bd(RT.Wheat, RT.Bread, 10);
            bakery.inputValue1 = new SFloat(4);
            // At level 1 the output seed 10 is the cap. Input 4 passes through unchanged, while
            // input 12 is cut down to 10.
            Near(4, bakery.GetOutputValue());
            bakery.inputValue1 = new SFloat(12);
            Near(10, bakery.GetOutputValue());
        }

        [Fact]
        public void ConsumerOfTwoGivesTheSmallerInput()
        {
            var bakery = Bd(RT.Wheat, RT.Bread, 10);
            bakery.inputType2 = RT.Fruit;
            bakery.inputValue1 = new SFloat(4);
            bakery.inputValue2 = new SFloat(3);
            // With two inputs, the smaller one (3) limits the output.
            Near(3, bakery.GetOutputValue());
        }

        [Fact]
        public void OutputTimesTechAndBuffBuildings()
        {
            _tech.buffStr = "×";
            _tech.buffSeed = 2;
            _tech.lv = 1;
            var farm = Bd(RT.Null, RT.Wheat, 10);
            farm.buildingTypeBuff.Add(Buff(1.5f));
            farm.buildingTagBuff.Add(Buff(2f));
            // The result is 10 (seed) × 2 (tech at level 1) × 1.5 (type buff) × 2 (tag buff) = 60.
            Near(60, farm.GetOutputValue());
        }

        private Building Buff(float value)
        {
            var building = Make<Building>();
            // The buff's valueFloat1 is the factor that the output multiplies by.
            building.gameObject.AddComponent<BuffBuilding>().valueFloat1 = value;
            return building;
        }

        [Theory]
        [InlineData(RT.Null, 0f, RT.Null, 0f, false)]
        [InlineData(RT.Wheat, 4f, RT.Null, 0f, true)]
        [InlineData(RT.Wheat, 10f, RT.Null, 0f, false)]
        [InlineData(RT.Wheat, 10f, RT.Fruit, 4f, true)]
        public void NeedsInputWhileAnInputIsShort(RT input1, float value1, RT input2, float value2, bool expected)
        {
            // Each case sets the output seed to 10. No input never needs more. Wheat at 4 is short
            // of 10, so it needs input, while wheat at 10 is full. A full first input with a
            // second at 4 still needs input.
            var building = Bd(input1, RT.Bread, 10);
            building.inputType2 = input2;
            building.inputValue1 = new SFloat(value1);
            building.inputValue2 = new SFloat(value2);
            Assert.Equal(expected, building.IsNeedInput());
        }

        /// <summary>
        /// Bought tiles without buildings, set up as the game does before UpdateAllRes.
        /// </summary>
        private Tile[,] Grid(int height, int width)
        {
            var tiles = new Tile[height, width];
            // x runs over rows (height) and y over columns (width), matching tileList[x, y].
            for (int x = 0; x < height; x++)
            {
                for (int y = 0; y < width; y++)
                {
                    tiles[x, y] = Make<Tile>();
                    tiles[x, y].x = x;
                    tiles[x, y].y = y;
                    tiles[x, y].isPurchased = true;
                }
            }
            var manager = Make<TileManager>();
            manager.height = height;
            manager.width = width;
            manager.tileList = tiles;
            TileManager.Instance = manager;
            // ResManager keeps its own reference to the grid. Its temp tiles and marks are
            // initialised only after that reference is set.
            ResManager.tileList = tiles;
            ResManager.InitTmpTiles();
            ResManager.InitAllMark();
            return tiles;
        }

        [Fact]
        public void RoutesToConsumersTwoStepsAwayInAllDirections()
        {
            var tiles = Grid(3, 3);
            // A farm producing 20 in the centre feeds four corners needing 4 each. Every corner is
            // one step across and one step down or up from the centre, so 16 of the 20 is routed.
            tiles[1, 1].building = Bd(RT.Null, RT.Wheat, 20);
            var corners = new[] { tiles[0, 0], tiles[0, 2], tiles[2, 0], tiles[2, 2] };
            foreach (Tile corner in corners)
            {
                corner.building = Bd(RT.Wheat, RT.Bread, 4);
            }
            ResManager.UpdateAllRes();
            foreach (Tile corner in corners)
            {
                Near(4, corner.building.inputValue1);
                // Each corner reports the centre as its only input tile, so nothing is routed
                // through other tiles.
                Assert.Equal(new[] { tiles[1, 1] }, ResManager.GetInputTiles(corner));
            }
        }

        [Fact]
        public void NoRouteThreeStepsAway()
        {
            // From (0,0) to (1,2) is one row plus two columns, three steps, which is past the
            // reach shown above.
            var tiles = Grid(2, 3);
            tiles[0, 0].building = Bd(RT.Null, RT.Wheat, 10);
            var bakery = tiles[1, 2].building = Bd(RT.Wheat, RT.Bread, 4);
            ResManager.UpdateAllRes();
            Near(0, bakery.inputValue1);
        }

        [Fact]
        public void NoRouteToOrAcrossUnboughtTiles()
        {
            // (0,1) and (1,0) are unbought. The consumer on (0,1) is next to the farm but gets
            // nothing, and (1,1) gets nothing because both two-step paths cross an unbought tile.
            var tiles = Grid(2, 2);
            tiles[0, 1].isPurchased = false;
            tiles[1, 0].isPurchased = false;
            tiles[0, 0].building = Bd(RT.Null, RT.Wheat, 10);
            var unbought = tiles[0, 1].building = Bd(RT.Wheat, RT.Bread, 4);
            var beyond = tiles[1, 1].building = Bd(RT.Wheat, RT.Bread, 4);
            ResManager.UpdateAllRes();
            Near(0, unbought.inputValue1);
            Near(0, beyond.inputValue1);
        }
    }
}
