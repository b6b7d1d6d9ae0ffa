using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>
    /// Common openings, played from the start of a new game on map 1.
    /// </summary>
    public static class Play
    {
        /// <summary>A wheat farm on the start tile (free): 10 food a second.</summary>
        public static readonly string[] Farm = { "wait 1", "tap Tile_0_0", "tap BuildButton(Clone)#1", "wait 1" };

        /// <summary>The time-travel test button, and the reward claimed.</summary>
        public static readonly string[] Travel = { "tap TimeTravelButton", "tap OfflineRewardWindow/okButton" };

        /// <summary>The farm, then a bakery on the tile below it.</summary>
        public static readonly object[] Bakery = Steps(Farm, Travel, Buy("Tile_1_0"), Build("Tile_1_0", 2));

        /// <summary>The bakery, then a barrack two tiles below the farm.</summary>
        public static readonly object[] Barrack = Steps(Bakery, Travel, Buy("Tile_2_0"), Build("Tile_2_0", 4));

        public static string[] Buy(string tile)
        {
            return new[] { "tap " + tile, "tap buyButton", "wait 1" };
        }

        /// <summary>Builds the n-th button of the build list (on grass: 1 farm, 2 bakery, 4 barrack).</summary>
        public static string[] Build(string tile, int n)
        {
            return new[] { "tap " + tile, "tap BuildButton(Clone)#" + n, "wait 1" };
        }

        public static object[] Steps(params object[] parts)
        {
            List<object> steps = new List<object>();
            foreach (object part in parts)
            {
                if (part is object[] many)
                {
                    steps.AddRange(many);
                }
                else
                {
                    steps.Add(part);
                }
            }
            return steps.ToArray();
        }
    }

    public class JobsMap
    {
        [Fact]
        public void NewGameShowsMapOneWithItsStartTile()
        {
            string output = Run(NewSave(), "wait 1", "show TopBar", "show Tile_0_0", "show Tile_0_1", "show Tile_0_2", "show SideButtonBar");
            Assert.Contains("foodButton/foodStock \"0\"", After(output, "show TopBar"));
            Assert.Contains("foodButton/foodVariety \"0/s\"", After(output, "show TopBar"));
            Assert.Contains("Map1(Clone)/Tile_0_0 image=Grass [button]", After(output, "show Tile_0_0"));
            Assert.Contains("Tile_0_0/canBuildMark", After(output, "show Tile_0_0"));
            Assert.Contains("Tile_0_1 image=Grass color=0.5,0.5,0.5,1 [button]", After(output, "show Tile_0_1"));
            Assert.Contains("Tile_0_1/buildingImage image=WheatTower color=0.45,0.45,0.45,1", After(output, "show Tile_0_1"));
            Assert.Contains("[button, disabled]", After(output, "show Tile_0_2"));
            Assert.Contains("Tile_0_2/mist", After(output, "show Tile_0_2"));
            Assert.Contains("helpButton/HelpBadge", After(output, "show SideButtonBar"));
        }

        [Fact]
        public void ProductionFlowsFromFarmToBakeryAndSurplusTurnsIntoFood()
        {
            string output = Run(NewSave(), Play.Steps(Play.Farm, "wait 1", "show TopBar", Play.Travel, Play.Buy("Tile_1_0"),
                Play.Build("Tile_1_0", 2), "wait 1", "show TopBar", "tap TopBar/foodButton", "show ResListWindow",
                "tap ResListWindow/makeToggle", "show ResListWindow/makeList"));
            Assert.Contains("foodVariety \"10/s\"", After(output, "show TopBar"));
            string top = After(output, "show TopBar", 2);
            Assert.Contains("foodVariety \"6/s\"", top);
            Assert.Contains("makeVariety \"6/s\"", top);
            string list = After(output, "show ResListWindow");
            Assert.Contains("WheatRow/buildText \"小麦田（1)\"", list);
            Assert.Contains("WheatRow/outputText \"+ 3/s\"", list);
            Assert.Contains("WheatRow/inputText \"- 2/s\"", list);
            Assert.Contains("BreadRow/outputText \"+ 2/s\"", After(output, "show ResListWindow/makeList"));
        }

        [Fact]
        public void SelectingATileOpensTheMenuOfItsState()
        {
            string output = Run(NewSave(), Play.Steps("wait 1", "tap Tile_1_0", "show MessageWindow", "tap Tile_0_0", "show MessageWindow",
                Play.Build("Tile_0_0", 1), "tap Tile_0_0", "show MessageWindow", Play.Travel, Play.Buy("Tile_1_0"),
                Play.Buy("Tile_2_0"), "tap Tile_3_0", "show MessageWindow", "show BattleInfo"));
            Assert.Contains("groundMenu/buyButton", After(output, "show MessageWindow"));
            Assert.Contains("buildMenu/buildingContent", After(output, "show MessageWindow", 2));
            Assert.Contains("buildingMenu/nameText \"小麦田\"", After(output, "show MessageWindow", 3));
            Assert.DoesNotContain("Canvas/MessageWindow", After(output, "show MessageWindow", 4));
            Assert.Contains("enemy0/manText \"6 / 6\"", After(output, "show BattleInfo"));
        }

        [Fact]
        public void BuyingATilePaysFoodThatGrowsAndShowsItsNeighbours()
        {
            string output = Run(NewSave(), Play.Steps("wait 1", "tap Tile_1_0", "show groundMenu", "tap MessageWindow/closeButton", Play.Farm,
                "wait 2", "show Tile_1_0", "tap Tile_1_0", "show groundMenu", "show foodButton/foodStock", "tap buyButton",
                "show foodButton/foodStock", "wait 1", "show Tile_2_0", "tap Tile_0_1", "show groundMenu"));
            Assert.Contains("groundMenu/costText \"12\"", After(output, "show groundMenu"));
            Assert.Contains("buyButton [button, disabled]", After(output, "show groundMenu"));
            Assert.Contains("Tile_1_0/canBuyMark", After(output, "show Tile_1_0"));
            Assert.Contains("buyButton [button]", After(output, "show groundMenu", 2));
            int before = Stock(After(output, "show foodButton/foodStock"));
            int after = Stock(After(output, "show foodButton/foodStock", 2));
            Assert.True(after == before - 12 || after == before - 2, before + " -> " + after);
            Assert.Contains("Tile_2_0 image=Grass color=0.5,0.5,0.5,1 [button]", After(output, "show Tile_2_0"));
            Assert.Contains("groundMenu/costText \"14.4\"", After(output, "show groundMenu", 3));
        }

        [Fact]
        public void BuildListFiltersByTagGroundAndTechAndBuildingPays()
        {
            string output = Run(NewSave(), Play.Steps(Play.Farm, "wait 2", Play.Buy("Tile_1_0"), "tap Tile_1_0", "show buildingContent",
                "tap foodToggle", "show buildingContent", "tap allToggle", "wait 3", "show foodButton/foodStock", "tap BuildButton(Clone)#2",
                "show foodButton/foodStock", "wait 1", "show Tile_1_0"));
            string list = After(output, "show buildingContent");
            Assert.Matches("BuildButton\\(Clone\\)#2/timeArea/timeText \"\\d+s\"", list);
            Assert.Contains("#4/cost1Text \"50\"", list);
            Assert.Contains("#4/cost2Area/cost2Text \"10\"", list);
            Assert.Contains("#4 [button, disabled]", list);
            Assert.Contains("#5/cover2/groundInfo \"需要\\n水域 地形\"", list);
            Assert.DoesNotContain("花田", list);
            string food = After(output, "show buildingContent", 2);
            Assert.Contains("小麦田", food);
            Assert.DoesNotContain("面包坊", food);
            int before = Stock(After(output, "show foodButton/foodStock"));
            int after = Stock(After(output, "show foodButton/foodStock", 2));
            Assert.True(after == before - 30 || after == before - 20, before + " -> " + after);
            Assert.Contains("buildingImage image=Bakery", After(output, "show Tile_1_0"));
        }

        [Fact]
        public void UpgradeModesCostsAndOutput()
        {
            string output = Run(NewSave(), Play.Steps(Play.Farm, Play.Travel, "tap Tile_0_0", "show upgradeMenu", "tap changeButton",
                "show upgradeMenu", "tap changeButton", "show upgradeMenu", "tap changeButton", "show upgradeMenu", "tap changeButton",
                "tap upgradeButton", "wait 2", "show Tile_0_0/lvBar", "show foodButton/foodVariety"));
            string x1 = After(output, "show upgradeMenu");
            Assert.Contains("upgradeLevel \"1 -> 2\"", x1);
            Assert.Contains("cost1Text \"11.5\"", x1);
            Assert.Contains("upgradeSpeed \"+5/s\"", x1);
            Assert.Contains("upgradeBar size=0.1", x1);
            Assert.Contains("upgradeBarText \"Lv 10 产量 × 1.5\"", x1);
            Assert.Contains("upgradeSpeed \"+70/s\"", After(output, "show upgradeMenu", 2));
            Assert.Contains("modeText \"升级倍率: 进阶\"", After(output, "show upgradeMenu", 3));
            Assert.Contains("modeText \"升级倍率: 最大\"", After(output, "show upgradeMenu", 4));
            Assert.Contains("lvText \"2\"", After(output, "show Tile_0_0/lvBar"));
            Assert.Contains("foodVariety \"20/s\"", After(output, "show foodButton/foodVariety"));
        }

        [Fact]
        public void FlowArrowsFollowTheSelectedBuilding()
        {
            string output = Run(NewSave(), Play.Steps(Play.Bakery, "tap Tile_0_0", "show TmpLineLayer", "tap MessageWindow/closeButton",
                "show TmpLineLayer"));
            Assert.Contains("TmpLineLayer/Arrow(Clone)", After(output, "show TmpLineLayer"));
            Assert.DoesNotContain("TmpLineLayer", After(output, "show TmpLineLayer", 2));
        }

        [Fact]
        public void BuffTowerRaisesFarmsWithinItsDistance()
        {
            string output = Run(NewSave(), Play.Steps(Play.Farm, Play.Travel, Play.Buy("Tile_1_0"), Play.Build("Tile_1_0", 1), "wait 1",
                "show foodButton/foodVariety", Play.Buy("Tile_0_1"), "wait 1", "show foodButton/foodVariety"));
            Assert.Contains("\"20/s\"", After(output, "show foodButton/foodVariety"));
            Assert.Contains("\"25/s\"", After(output, "show foodButton/foodVariety", 2));
        }

        public static int Stock(string shown)
        {
            return int.Parse(Regex.Match(shown, "foodStock \"(\\d+)\"").Groups[1].Value);
        }
    }
}
