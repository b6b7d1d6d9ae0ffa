/*
 * Checks the tile price and ResetManager's level thresholds and tech rewards on a six-tile map
 * registered as the current map. The constructor sets the MapManager, TileManager and TechConfig
 * instances with multiple 1 and tech multiplier 1. It zeroes total food, make and mana, so each
 * check changes only the figures it asserts on.
 */
using System;
using System.Collections.Generic;
using Config;
using Manager;
using UnityEngine;
using Utils;
using Xunit;
using static Config.ResConfig;

namespace Tests
{
    /// <summary>
    /// The tile price and ResetManager's thresholds and tech, on a map of six tiles.
    /// </summary>
    [Collection("InProcess")]
    public class RulesMap : InactiveHolder
    {
        private readonly Map _map;
        private readonly TileManager _tiles;
        private readonly TechConfig _techConfig;

        public RulesMap()
        {
            _map = Make<Map>();
            _map.id = 1;
            _map.multiple = 1;
            _map.tileRequire = 12;
            _map.tileCostSeed = 100;
            _map.tilePriorNumber = 2;
            _map.tilePriorMul = 2;
            _map.tileMiddleMul = 3;
            _map.tileLastNumber = 2;
            _map.tileLastMul = 5;
            var maps = Make<MapManager>();
            maps.mapDict = new Dictionary<int, Map> { { 1, _map } };
            maps.currentMapId = 1;
            MapManager.Instance = maps;
            _tiles = Make<TileManager>();
            _tiles.tileList = new Tile[2, 3];
            TileManager.Instance = _tiles;
            _techConfig = Make<TechConfig>();
            _techConfig.techMul = 1;
            TechConfig.Instance = _techConfig;
            ResManager.TotalBasicRes = new Dictionary<BasicType, SFloat>
            {
                { BasicType.Food, new SFloat() }, { BasicType.Make, new SFloat() }, { BasicType.Mana, new SFloat() }
            };
        }

        [Fact]
        public void TilePriceGrowsByPriorMiddleLastMul()
        {
            // Five of six tiles bought (the last one only begun): 100 × 2 × 2 × 3 × 3 × 5.
            for (int i = 0; i < 6; i++)
            {
                // i / 3 and i % 3 fill the 2 × 3 grid row by row, and the first five tiles are
                // bought.
                Tile tile = _tiles.tileList[i / 3, i % 3] = Make<Tile>();
                tile.isPurchased = i < 5;
            }
            RulesEconomy.Near(18000, Make<Ground>().GetBuyCost());
        }

        [Theory]
        [InlineData(100000f, 100000f, 0f)]
        [InlineData(1000000f, 2700000f, 900000f)]
        public void BasicResThresholdsTriple(float total, float need, float done)
        {
            // Thresholds run 100000, 300000, 900000, 2700000. A total of 100000 has reached none
            // yet, so done is 0. A total of 1000000 has passed 900000 and needs 2700000 next.
            ResManager.TotalBasicRes[BasicType.Food] = new SFloat(total);
            RulesEconomy.Near(need, ResetManager.GetCurrentLevelNeedByBasicRes(BasicType.Food));
            RulesEconomy.Near(done, ResetManager.GetCurrentLevelDoneByBasicRes(BasicType.Food));
        }

        [Theory]
        [InlineData(9, 10, 0)]
        [InlineData(13, 14, 12)]
        public void TileThresholdsStepByTwo(int bought, int need, int done)
        {
            // Tile thresholds run 10, 12, 14. With 9 bought, done is 0 and need is 10. With 13
            // bought, done is 12 and need is 14.
            _tiles.purchasedGround = bought;
            Assert.Equal(need, ResetManager.GetCurrentLevelNeedByTile());
            Assert.Equal(done, ResetManager.GetCurrentLevelDoneByTile());
        }

        [Fact]
        public void ResetTechWeighsMakeAndManaAndAddsTiles()
        {
            _map.multiple = 2;
            _techConfig.techMul = 1.5f;
            // 13 bought tiles put the tile threshold done at 12, used by the tile tech below.
            _tiles.purchasedGround = 13;
            foreach (BasicType type in new[] { BasicType.Food, BasicType.Make, BasicType.Mana })
            {
                // Each total of 1000000 puts the threshold done at 900000 for all three kinds.
                ResManager.TotalBasicRes[type] = new SFloat(1000000);
            }

            // Done 900000 × 1, 1.6, 2.8, less 50000 × 2, over 200000, rooted, × 2 × 1.5.
            RulesEconomy.Near(6, ResetManager.GetCurrentTechByBasicRes(BasicType.Food));
            // For make, 900000 × 1.6 = 1440000, less 100000 gives 1340000, and over 200000 gives
            // 6.7. Its root times 3 is the expected tech. Food gives 800000 / 200000 = 4, whose
            // root is 2, times 3 is 6.
            RulesEconomy.Near(3 * Math.Sqrt(6.7), ResetManager.GetCurrentTechByBasicRes(BasicType.Make));
            RulesEconomy.Near(3 * Math.Sqrt(12.1), ResetManager.GetCurrentTechByBasicRes(BasicType.Mana));
            // Done 12 tiles: (12 - 5)² / 4 × 2².
            RulesEconomy.Near(49, ResetManager.GetCurrentTechByTile());
            // The reset tech is the sum of 6 (food), 49 (tiles) and the make and mana terms.
            RulesEconomy.Near(55 + 3 * Math.Sqrt(6.7) + 3 * Math.Sqrt(12.1), ResetManager.GetResetTech());
            // The next threshold, 2700000, weighs the same: × 1.6 and × 2.8.
            RulesEconomy.Near(3 * Math.Sqrt(21.1), ResetManager.GetNextTechByBasicRes(BasicType.Make));
            // For mana, 2700000 × 2.8 = 7560000, less 100000 gives 7460000, and over 200000 gives
            // 37.3.
            RulesEconomy.Near(3 * Math.Sqrt(37.3), ResetManager.GetNextTechByBasicRes(BasicType.Mana));
        }

        [Fact]
        public void NoTechBelow300000AfterWeight()
        {
            // At 200000 the threshold done is 100000, which weighs 280000 at × 2.8. That is below
            // 300000, so the reward is 0.
            ResManager.TotalBasicRes[BasicType.Mana] = new SFloat(200000);
            RulesEconomy.Near(0, ResetManager.GetCurrentTechByBasicRes(BasicType.Mana));
        }

        [Theory]
        [InlineData(9, 0)]
        [InlineData(30, 625 / 4.0 + 343 / 12.0)]
        [InlineData(40, 1225 / 4.0 + 4913 / 12.0 + 625 / 75.0)]
        public void TileTechAddsCubicPast18AndQuarticPast30(int bought, double tech)
        {
            // At 40 bought the terms are 35²/4, 17³/12 and 5⁴/75. At 30 only the first two terms
            // appear, 25²/4 and 7³/12. At 9 no threshold is done, so the reward is 0.
            _tiles.purchasedGround = bought;
            RulesEconomy.Near(tech, ResetManager.GetCurrentTechByTile());
        }
    }
}
