/*
 * Drives the game through scripted taps, waits and shows on a fresh save, then checks the printed
 * UI text for tech unlocks and upgrades, the reset that needs tiles, time-travel rewards and
 * side-bar badges. Each test builds one long step list and runs it once. It then slices the output
 * so each assertion reads what one show step printed. After with a count reads the part after a
 * later repeat of the same show. Badge state is also checked across two runs on one save.
 */
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class JobsProgress
    {
        [Fact]
        public void TechUnlocksAndUpgradesWithTechPointsAndActs()
        {
            // The step order matters here. The building menu is shown once before TechFlower is
            // bought and once after. TopBar is shown before and after the unit upgrade. Each pair
            // of asserts below compares one view across one change.
            string output = Run(NewSave(), Play.Steps(Play.Bakery, Play.Travel, Play.Buy("Tile_2_0"), "tap Tile_2_0", "show buildingContent",
                "tap TopBar/techButton", "wait 1", "show TechWindow/foodScrollView", "tap TechWindow/manaToggle", "show manaScrollView",
                "tap TechFlower/button", "show manaScrollView", "tap TechWindow/foodToggle", "tap TechWheat/button", "tap TechWindow/cancelButton",
                "tap Tile_2_0", "show buildingContent", Play.Build("Tile_2_0", 4), "show TopBar", "tap TopBar/techButton",
                "tap TechWindow/unitToggle", "tap TechKnifeMan/button", "tap TechWindow/makeToggle", "tap TechBread/button",
                "tap TechWindow/specToggle", "show specScrollView", "wait 1", "show TopBar"));
            // Before the flower tech is bought, the build list on Tile_2_0 does not offer 花田; the
            // second buildingContent show, after the unlock, does.
            Assert.DoesNotContain("花田", After(output, "show buildingContent"));
            string food = After(output, "show TechWindow/foodScrollView");
            Assert.Contains("TechWheat/nameText \"小麦产量 Lv.1\"", food);
            Assert.Contains("TechWheat/button/buttonUpgradeText \"升级\"", food);
            // The first manaScrollView show comes before TechFlower is tapped, so no current value
            // is printed; the second, after the tap, shows Lv.1 and ×1.
            Assert.DoesNotContain("nowValueText", After(output, "show manaScrollView"));
            string unlocked = After(output, "show manaScrollView", 2);
            Assert.Contains("TechFlower/nameText \"花田 Lv.1\"", unlocked);
            Assert.Contains("TechFlower/dataArea/nowValueText \"×1\"", unlocked);
            Assert.Contains("buildText \"花田\"", After(output, "show buildingContent", 2));
            // This TopBar show comes after Tile_2_0 is built up to 4; the squad cap reads 10 here.
            string top = After(output, "show TopBar");
            Assert.Contains("techStock \"11\"", top);
            Assert.Contains("foodVariety \"8/s\"", top);
            Assert.Matches("unitMan \"\\d / 10\"", top);
            // TechBread is refused, so of the upgrade taps between the two TopBar shows only
            // KnifeMan's takes. The second show has the cap up from 10 to 15 and the stock down
            // from 11 to 5.
            Assert.Contains("tap: TechBread/button can't be tapped", output);
            Assert.Contains("specList/TechBridge/nameText \"桥梁建造 Lv.1\"", After(output, "show specScrollView"));
            Assert.Contains("techStock \"5\"", After(output, "show TopBar", 2));
            Assert.Matches("unitMan \"\\d / 15\"", After(output, "show TopBar", 2));
        }

        [Fact]
        public void ResetNeedsTilesAndGivesTechPointsOnANewStart()
        {
            // Reset is opened once with only the starting tiles and again after six Play.Buy
            // steps; the Play.Build on Tile_0_3 is checked separately as a bridge.
            string output = Run(NewSave(), Play.Steps(Play.Farm, Play.Travel, "tap SideButtonBar/resetButton", "wait 1", "show ResetWindow",
                "tap ResetWindow/cancelButton", Play.Buy("Tile_1_0"), Play.Buy("Tile_2_0"), Play.Buy("Tile_0_1"), Play.Buy("Tile_1_1"),
                Play.Buy("Tile_0_2"), Play.Buy("Tile_0_3"), Play.Build("Tile_0_3", 1), "show Tile_0_3", "tap SideButtonBar/resetButton",
                "wait 1", "show ResetWindow", "tap ResetWindow/changeMapButton",
                "show MapWindow", "tap MapWindow/cancelButton", "tap ResetWindow/resetButton", "show secondConfirm", "tap secondConfirmYes",
                "wait 1", "show TopBar", "show Tile_0_0", "show Tile_1_0"));
            // With too few tiles, the window shows the six-tile hint in place of its reset button,
            // next to the food bar and food tech values.
            string before = After(output, "show ResetWindow");
            Assert.Contains("hintText \"至少购买 6 块地砖才能回溯\"", before);
            Assert.DoesNotContain("ResetWindow/resetButton", before);
            Assert.Contains("foodBar size=0.1", before);
            Assert.Contains("currentFoodTech \"1.1\"", before);
            Assert.Contains("levelCell \"(1/16)\"", before);
            // A bridge's own image stays hidden over its background.
            Assert.Contains("Tile_0_3/buildingImage image=Bridge color=1,1,1,0", After(output, "show Tile_0_3"));
            // After six purchases the reset button is present and the sum offered is 1.1, the same
            // value the second confirm shows.
            string ready = After(output, "show ResetWindow", 2);
            Assert.Contains("ResetWindow/resetButton [button]", ready);
            Assert.Contains("sumText \"1.1\"", ready);
            // The map picker's second entry is still locked: its title is masked and its button
            // disabled.
            Assert.Contains("MapInfo(Clone)#2/title \"？？\"", After(output, "show MapWindow"));
            Assert.Contains("MapInfo(Clone)#2/button [button, disabled]", After(output, "show MapWindow"));
            Assert.Contains("secondConfirmTech \"1.1\"", After(output, "show secondConfirm"));
            // After confirming, the new start has food at 0 and tech stock at 11.1. Tile_0_0 can
            // be built again, and Tile_1_0, bought before the reset, is drawn with the 0.5 grey
            // tint.
            string top = After(output, "show TopBar");
            Assert.Contains("techStock \"11.1\"", top);
            Assert.Contains("foodStock \"0\"", top);
            Assert.Contains("Tile_0_0/canBuildMark", After(output, "show Tile_0_0"));
            Assert.Contains("Tile_1_0 image=Grass color=0.5,0.5,0.5,1", After(output, "show Tile_1_0"));
        }

        /// <summary>
        /// Also the big numbers' test: the values show K and M.
        /// </summary>
        [Fact]
        public void TimeTravelAddsItsTimeAndTechPoints()
        {
            // Each TimeTravelButton tap moves time on by 10 hours. The window is shown after one
            // tap and again after three, unclaimed in between, so the second show reports the
            // summed 30 hours.
            string output = Run(NewSave(), Play.Steps(Play.Farm, "tap TimeTravelButton", "show OfflineRewardWindow", "show techStock",
                "tap TimeTravelButton", "tap TimeTravelButton", "show OfflineRewardWindow", "show techStock", "tap OfflineRewardWindow/okButton",
                "show foodStock"));
            string first = After(output, "show OfflineRewardWindow");
            Assert.Contains("descText \"离开了 10h0m0s，期间获得了：\"", first);
            // At the farm's 10 a second, 10 h is 36,000 s, so 360,000 food, printed as 360K.
            Assert.Contains("foodValue \"360K\"", first);
            // Tech stock reads 10 after one jump and 30 after three, so it grows 10 per 10-hour
            // jump.
            Assert.Contains("techStock \"10\"", After(output, "show techStock"));
            string third = After(output, "show OfflineRewardWindow", 2);
            Assert.Contains("离开了 1d6h0m0s", third);
            // 30 h is 108,000 s, so 1,080,000 food, rounded to one decimal as 1.1M; after OK the
            // top bar holds the same 1.1M.
            Assert.Contains("foodValue \"1.1M\"", third);
            Assert.Contains("techStock \"30\"", After(output, "show techStock", 2));
            Assert.Contains("TopBar/foodButton/foodStock \"1.1M\"", After(output, "show foodStock"));
        }

        [Fact]
        public void BadgesShowWhenDueHideOnTapAndAreKept()
        {
            // One save is shared by both runs, so the second run shows which badges were kept.
            string save = NewSave();
            // The first run shows the side bar five times: at the fresh start, after help and a
            // barrack, after opening tech, after a won battle, and after opening reset.
            string first = Run(save, Play.Steps("wait 1", "show SideButtonBar", "tap SideButtonBar/helpButton", "tap HelpWindow/closeButton",
                Play.Barrack, "show SideButtonBar", "tap SideButtonBar/techButton", "tap TechWindow/cancelButton", "show SideButtonBar",
                Play.Travel, "tap Tile_2_1", "tap startBattleButton", "wait 7", "tap BattleRewardWindow/okButton", "tap quitButton",
                "tap HintWindow/closeButton", "show SideButtonBar", "tap SideButtonBar/resetButton", "tap ResetWindow/cancelButton",
                "show SideButtonBar"));
            string second = Run(save, "wait 1", "show SideButtonBar");
            // A fresh start badges only the help button.
            Assert.Contains("helpButton/HelpBadge", After(first, "show SideButtonBar"));
            Assert.DoesNotContain("TechBadge", After(first, "show SideButtonBar"));
            // Opening help cleared its badge, and building the barrack brought a tech badge.
            string due = After(first, "show SideButtonBar", 2);
            Assert.Contains("techButton/TechBadge", due);
            Assert.DoesNotContain("HelpBadge", due);
            // Opening the tech window cleared its badge, leaving none.
            Assert.DoesNotContain("Badge", After(first, "show SideButtonBar", 3));
            // After the battle, the reset button gains two badges and the tech badge is back.
            string cleared = After(first, "show SideButtonBar", 4);
            Assert.Contains("resetButton/ResetBadge", cleared);
            Assert.Contains("resetButton/MapChangeBadge", cleared);
            Assert.Contains("techButton/TechBadge", cleared);
            // Opening reset clears both of its badges.
            Assert.DoesNotContain("resetButton/", After(first, "show SideButtonBar", 5));
            // On the next start the tech badge, left unopened at quit, is kept, and the cleared
            // ones stay cleared.
            Assert.Contains("techButton/TechBadge", second);
            Assert.DoesNotContain("HelpBadge", second);
            Assert.DoesNotContain("resetButton/", second);
        }
    }
}
