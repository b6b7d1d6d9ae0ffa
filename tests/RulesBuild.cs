/*
 * Checks two build rules. The build button refuses a unit-tagged building once the unit manager
 * counts eight units, even when food covers the cost. A tag buff tower reaches only buildings of
 * its tag that lie within its distance. Each test builds its objects with Make and assigns the
 * static instances that the code under test reads.
 */
using System.Collections.Generic;
using Config;
using Manager;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The build list's barrack limit, and buff towers reaching the buildings of their tag.
    /// </summary>
    [Collection("InProcess")]
    public class RulesBuild : InactiveHolder
    {
        [Fact]
        public void NoBarrackPastEightSquadsEvenWithTheCost()
        {
            // Adding the ResManager and destroying its object at once leaves its static resource
            // dictionaries in place, so the food amount can be set on the next line.
            UnityEngine.Object.DestroyImmediate(new GameObject("ResManager").AddComponent<ResManager>().gameObject);
            // 100 food covers the 50 food cost, so the unit count is the only thing that can make
            // the button refuse.
            ResManager.basicRes[ResConfig.BasicType.Food] = new SFloat(100);
            UnitManager units = Make<UnitManager>();
            units.unitCount = 8;
            // The count is set on the static instance before UpdateCanBuild runs, so the button
            // sees eight units.
            UnitManager.Instance = units;
            BuildButton button = Make<BuildButton>();
            button.gameObject.AddComponent<Button>();
            button.building = Make<Building>();
            button.building.buildingTag = BuildingConfig.Tag.Unit;
            button.building.costType1 = ResConfig.BasicType.Food;
            button.building.costType2 = ResConfig.BasicType.Tech;
            button.building.buildCost1 = 50;
            button.buildingGo = button.building.gameObject;
            button.cost1Text = Make<Text>(button.transform);
            button.cost2Text = Make<Text>(button.transform);
            button.timeText = Make<Text>(Make<Image>(button.transform).transform);
            button.cover = Make<Image>(button.transform).gameObject;
            button.cover2 = Make<Image>(button.transform).gameObject;
            button.cover2.SetActive(false);

            button.UpdateCanBuild();

            // At eight units the cost text is replaced by the limit message and the Button stops
            // being interactable.
            Assert.Equal("已达兵营上限", button.cost1Text.text);
            Assert.False(button.GetComponent<Button>().interactable);
            // Dropping to seven makes the button usable again, so the limit is reached at eight
            // and not at seven.
            units.unitCount = 7;
            button.UpdateCanBuild();
            Assert.True(button.GetComponent<Button>().interactable);
        }

        [Fact]
        public void TagTowerReachesBuildingsOfItsTagWithinItsDistance()
        {
            TileManager tiles = Make<TileManager>();
            tiles.width = 4;
            tiles.height = 1;
            tiles.tileList = new Tile[1, 4];
            // Tags are indexed by column: Buff at 0, Food at 1, Make at 2, Food at 3.
            BuildingConfig.Tag[] tags = { BuildingConfig.Tag.Buff, BuildingConfig.Tag.Food, BuildingConfig.Tag.Make, BuildingConfig.Tag.Food };
            for (int y = 0; y < 4; y++)
            {
                Tile tile = tiles.tileList[0, y] = Make<Tile>();
                tile.y = y;
                tile.building = Make<Building>();
                tile.building.buildingTag = tags[y];
            }
            Building tower = tiles.tileList[0, 0].building;
            tower.type = BuildingConfig.Type.Buff_Tag;
            BuffBuilding buff = tower.gameObject.AddComponent<BuffBuilding>();
            buff.buildingTag = BuildingConfig.Tag.Food;
            // With distance 2 on Food, the tower at column 0 reaches column 1 (Food, one step
            // away). It skips column 2 (two steps, but Make) and column 3 (Food, but three steps
            // away).
            buff.buffDistance = 2;
            // A stale type-buff entry is planted so the assertions can show that
            // UpdateBuffBuilding rebuilds the lists instead of appending to them.
            tiles.tileList[0, 1].building.buildingTypeBuff.Add(tower);

            tiles.UpdateBuffBuilding();

            Assert.Equal(new List<Building> { tower }, tiles.tileList[0, 1].building.buildingTagBuff);
            Assert.Empty(tiles.tileList[0, 1].building.buildingTypeBuff);
            Assert.Empty(tiles.tileList[0, 2].building.buildingTagBuff);
            Assert.Empty(tiles.tileList[0, 3].building.buildingTagBuff);
        }
    }
}
