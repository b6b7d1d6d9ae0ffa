/*
 * Drives the map side of the game through scripted commands: the opening state, tile selection,
 * buying, building, upgrading, production rates and flow arrows. Play holds reusable step
 * sequences that Steps flattens into one list; its static fields build on one another, so they
 * must keep this order, since a field read before its initializer runs is still null. Each JobsMap
 * test runs one script in a fresh save and checks the text printed after chosen show commands; two
 * also read the quit-time save files through FoodSpent to check what was paid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>
    /// Common openings, played from the start of a new game on map 1. A buy's animation takes up
    /// to a second, a build's less; each wait leaves a full tick of margin.
    /// </summary>
    public static class Play
    {
        /// <summary>A wheat farm on the start tile (free): 10 food a second.</summary>
        public static readonly string[] Farm = { "wait 1", "tap Tile_0_0", "tap BuildButton(Clone)#1", "wait 3" };

        /// <summary>The time-travel test button, and the reward claimed.</summary>
        public static readonly string[] Travel = { "tap TimeTravelButton", "tap OfflineRewardWindow/okButton" };

        /// <summary>The farm, then a bakery on the tile below it.</summary>
        public static readonly object[] Bakery = Steps(Farm, Travel, Buy("Tile_1_0"), Build("Tile_1_0", 2));

        /// <summary>The bakery, then a barrack two tiles below the farm.</summary>
        public static readonly object[] Barrack = Steps(Bakery, Travel, Buy("Tile_2_0"), Build("Tile_2_0", 4));

        public static string[] Buy(string tile)
        {
            // The tap opens the tile's ground menu, where buyButton pays; the wait covers the
            // buy's animation.
            return new[] { "tap " + tile, "tap buyButton", "wait 2" };
        }

        /// <summary>
        /// Builds the n-th button of the build list (on grass: 1 farm, 2 bakery, 4 barrack), and
        /// waits until its output is in the rates.
        /// </summary>
        public static string[] Build(string tile, int n)
        {
            // The button is picked by its clone index #n in the build list that tapping the tile
            // opens.
            return new[] { "tap " + tile, "tap BuildButton(Clone)#" + n, "wait 3" };
        }

        public static object[] Steps(params object[] parts)
        {
            List<object> steps = new List<object>();
            foreach (object part in parts)
            {
                // A string[] also matches object[] through array covariance, so Farm and the
                // results of Buy and Build are spliced in; only one level is flattened, and
                // Actions and plain strings go in as single steps.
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
            // A new game starts with no food and no production.
            Assert.Contains("foodButton/foodStock \"0\"", After(output, "show TopBar"));
            Assert.Contains("foodButton/foodVariety \"0/s\"", After(output, "show TopBar"));
            Assert.Contains("Map1(Clone)/Tile_0_0 image=Grass [button]", After(output, "show Tile_0_0"));
            Assert.Contains("Tile_0_0/canBuildMark", After(output, "show Tile_0_0"));
            // Tile_0_1 is dimmed and previews a WheatTower building in a darker grey, while
            // Tile_0_2, further out, is still under mist.
            Assert.Contains("Tile_0_1 image=Grass color=0.5,0.5,0.5,1 [button]", After(output, "show Tile_0_1"));
            Assert.Contains("Tile_0_1/buildingImage image=WheatTower color=0.45,0.45,0.45,1", After(output, "show Tile_0_1"));
            Assert.Contains("Tile_0_2/mist", After(output, "show Tile_0_2"));
            Assert.Contains("helpButton/HelpBadge", After(output, "show SideButtonBar"));
        }

        [Fact]
        public void ProductionFlowsFromFarmToBakeryAndSurplusTurnsIntoFood()
        {
            // The top bar is shown twice, after the farm alone and after the bakery starts, and
            // the resource window is opened through the unit button.
            string output = Run(NewSave(), Play.Steps(Play.Farm, "show TopBar", Play.Travel, Play.Buy("Tile_1_0"), Play.Build("Tile_1_0", 2),
                "show TopBar", "tap TopBar/unitButton", "tap ResListWindow/foodToggle", "show ResListWindow", "tap ResListWindow/makeToggle",
                "show ResListWindow"));
            Assert.Contains("foodVariety \"10/s\"", After(output, "show TopBar"));
            string top = After(output, "show TopBar", 2);
            // Once the bakery runs, the food rate falls from 10/s to 6/s and the make rate shows
            // 6/s.
            Assert.Contains("foodVariety \"6/s\"", top);
            Assert.Contains("makeVariety \"6/s\"", top);
            string food = After(output, "show ResListWindow");
            // Switching a toggle of the resource window on leaves the previous one off: unitToggle
            // after foodToggle, then foodToggle after makeToggle.
            Assert.Contains("unitToggle [toggle off]", food);
            Assert.Contains("WheatRow/buildText \"小麦田（1)\"", food);
            Assert.Contains("WheatRow/outputText \"+ 5/s\"", food);
            Assert.Contains("WheatRow/inputText \"- 2/s\"", food);
            Assert.Contains("WheatRow/earnText \"6/s\"", food);
            string make = After(output, "show ResListWindow", 2);
            Assert.Contains("foodToggle [toggle off]", make);
            Assert.Contains("BreadRow/outputText \"+ 2/s\"", make);
        }

        [Fact]
        public void SelectingATileOpensTheMenuOfItsState()
        {
            string output = Run(NewSave(), Play.Steps("wait 1", "tap Tile_1_0", "show MessageWindow", "tap Tile_0_0", "show MessageWindow",
                Play.Build("Tile_0_0", 1), "tap Tile_0_0", "show MessageWindow", Play.Travel, Play.Buy("Tile_1_0"),
                Play.Buy("Tile_2_0"), "tap Tile_3_0", "show MessageWindow", "show BattleInfo"));
            // A locked neighbour opens the ground menu, the empty start tile the build menu, and
            // the built farm the building menu.
            Assert.Contains("groundMenu/buyButton", After(output, "show MessageWindow"));
            Assert.Contains("buildMenu/buildingContent", After(output, "show MessageWindow", 2));
            Assert.Contains("buildingMenu/nameText \"小麦田\"", After(output, "show MessageWindow", 3));
            // Tile_3_0, reached after buying the two tiles before it, opens no MessageWindow but
            // the battle information of its enemy.
            Assert.DoesNotContain("Canvas/MessageWindow", After(output, "show MessageWindow", 4));
            Assert.Contains("enemy0/manText \"6 / 6\"", After(output, "show BattleInfo"));
        }

        [Fact]
        public void BuyingATilePaysFoodThatGrowsAndShowsItsNeighbours()
        {
            string save = NewSave();
            string output = Run(save, Play.Steps("wait 1", "tap Tile_1_0", "show groundMenu", "tap MessageWindow/closeButton", Play.Farm,
                "wait 1", "show Tile_1_0", "tap Tile_1_0", "show groundMenu", "tap buyButton", "tap Tile_0_1", "show groundMenu", "wait 2",
                "show Tile_2_0"));
            Assert.Contains("groundMenu/costText \"12\"", After(output, "show groundMenu"));
            // With no food yet, the first price is shown but can't be paid.
            Assert.Contains("buyButton [button, disabled]", After(output, "show groundMenu"));
            Assert.Contains("Tile_1_0/canBuyMark", After(output, "show Tile_1_0"));
            // After the farm and a wait, food covers the price and the button is enabled.
            Assert.Contains("buyButton [button]", After(output, "show groundMenu", 2));
            // The second price is asked while the first buy's animation still runs.
            Assert.Contains("groundMenu/costText \"14.4\"", After(output, "show groundMenu", 3));
            // Buying Tile_1_0 makes Tile_2_0 visible but dimmed, as Tile_0_1 is at the start.
            Assert.Contains("Tile_2_0 image=Grass color=0.5,0.5,0.5,1 [button]", After(output, "show Tile_2_0"));
            // Only the first tile was bought, as the second price was only shown, so the food paid
            // is its 12, compared to three decimals; that second price, 14.4, is 12 × 1.2.
            Assert.Equal(12, FoodSpent(save), 3);
        }

        [Fact]
        public void BuildListFiltersByTagGroundAndTechAndBuildingPays()
        {
            string save = NewSave();
            // The script taps Tile_1_0 again right after buying, so the build list opens on the
            // new tile while the buy still animates.
            string output = Run(save, Play.Steps(Play.Farm, "wait 1", "tap Tile_1_0", "tap buyButton", "tap Tile_1_0", "show buildingContent",
                "tap foodToggle", "show buildingContent", "tap allToggle", "wait 4", "tap BuildButton(Clone)#2", "wait 2", "show Tile_1_0"));
            string list = After(output, "show buildingContent");
            // Only the digits' form is matched, not the build time's value.
            Assert.Matches("BuildButton\\(Clone\\)#2/timeArea/timeText \"\\d+s\"", list);
            Assert.Contains("#4/cost1Text \"50\"", list);
            Assert.Contains("#4/cost2Area/cost2Text \"10\"", list);
            // The barrack, #4 on grass, has two costs and can't be tapped at this point.
            Assert.Contains("#4 [button, disabled]", list);
            // #5 carries a cover naming the ground it needs, as Tile_1_0 is grass.
            Assert.Contains("#5/cover2/groundInfo \"需要\\n水域 地形\"", list);
            Assert.DoesNotContain("花田", list);
            // The food toggle keeps the farm and drops the bakery, before allToggle restores the
            // full list.
            string food = After(output, "show buildingContent", 2);
            Assert.Contains("小麦田", food);
            Assert.DoesNotContain("面包坊", food);
            Assert.Contains("buildingImage image=Bakery", After(output, "show Tile_1_0"));
            // The tile's 12 plus 30 for the bakery are the only two payments in this script.
            Assert.Equal(12 + 30, FoodSpent(save), 3);
        }

        [Fact]
        public void UpgradeModesCostsAndOutput()
        {
            string output = Run(NewSave(), Play.Steps(Play.Farm, Play.Travel, "tap Tile_0_0", "show upgradeMenu", "tap changeButton",
                "show upgradeMenu", "tap changeButton", "show upgradeMenu", "tap changeButton", "show upgradeMenu", "tap changeButton",
                "tap changeButton", "tap upgradeButton", "show upgradeMenu", "wait 2", "show Tile_0_0/lvBar", "show foodButton/foodVariety"));
            string x1 = After(output, "show upgradeMenu");
            Assert.Contains("upgradeLevel \"1 -> 2\"", x1);
            Assert.Contains("cost1Text \"11.5\"", x1);
            Assert.Contains("upgradeSpeed \"+5/s\"", x1);
            Assert.Contains("upgradeBar size=0.1", x1);
            Assert.Contains("upgradeBarText \"Lv 10 产量 × 1.5\"", x1);
            // The second mode's gain is +70/s in place of the first mode's +5/s.
            Assert.Contains("upgradeSpeed \"+70/s\"", After(output, "show upgradeMenu", 2));
            Assert.Contains("modeText \"升级倍率: 进阶\"", After(output, "show upgradeMenu", 3));
            Assert.Contains("modeText \"升级倍率: 最大\"", After(output, "show upgradeMenu", 4));
            // Mode 10 is counted again from the new level.
            Assert.Contains("upgradeLevel \"10 -> 20\"", After(output, "show upgradeMenu", 5));
            // The upgrade raised the farm from level 1 to 10, and the food rate is 150/s against
            // the 10/s of a level 1 farm.
            Assert.Contains("lvText \"10\"", After(output, "show Tile_0_0/lvBar"));
            Assert.Contains("foodVariety \"150/s\"", After(output, "show foodButton/foodVariety"));
        }

        [Fact]
        public void FlowArrowsFollowTheSelectedBuilding()
        {
            string output = Run(NewSave(), Play.Steps(Play.Bakery, "tap Tile_0_0", "show TmpLineLayer", "tap MessageWindow/closeButton",
                "show TmpLineLayer"));
            Assert.Contains("TmpLineLayer/Arrow(Clone)", After(output, "show TmpLineLayer"));
            // Closing the message window removes the whole layer, so even its name is absent.
            Assert.DoesNotContain("TmpLineLayer", After(output, "show TmpLineLayer", 2));
        }

        [Fact]
        public void BuffTowerRaisesFarmsWithinItsDistance()
        {
            string output = Run(NewSave(), Play.Steps(Play.Farm, Play.Travel, Play.Buy("Tile_1_0"), Play.Build("Tile_1_0", 1),
                "show foodButton/foodVariety", Play.Buy("Tile_0_1"), "show foodButton/foodVariety"));
            // A second farm doubles the rate to 20/s, and buying Tile_0_1, with no build step,
            // raises it to 25/s; Tile_0_1 is the tile shown in the first test with a WheatTower on
            // it.
            Assert.Contains("\"20/s\"", After(output, "show foodButton/foodVariety"));
            Assert.Contains("\"25/s\"", After(output, "show foodButton/foodVariety", 2));
        }

        /// <summary>
        /// The food paid: earned less left, both saved by the quit, so no tick falls between them.
        /// </summary>
        private static double FoodSpent(string save)
        {
            // TotalBasicRes holds all food earned and BasicRes what is left; the pattern takes
            // Food's Num, which is saved as a quoted string.
            double[] food = Array.ConvertAll(new[] { "TotalBasicRes", "BasicRes" }, key => double.Parse(Regex.Match(
                File.ReadAllText(Path.Combine(save, "SaveGame", "ResManager", key + ".json")), "\"Food\":{\"Num\":\"([^\"]+)\"").Groups[1].Value));
            // For example, 100 earned and 88 left give 12 paid.
            return food[0] - food[1];
        }
    }
}
