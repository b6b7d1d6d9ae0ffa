/*
 * Plays the army side of the game end to end: a barrack training soldiers and their listing, then
 * battles lost for lack of men, won with enough, rewarded, and a final fight after which another
 * map can be chosen. Each test builds its whole script with Play.Steps, runs it once in a fresh
 * save, and checks the text printed after chosen show commands, picking a repeated command's n-th
 * output through After's last argument.
 */
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class JobsArmy
    {
        [Fact]
        public void BarrackTrainsASquadShownInRowsAndDetails()
        {
            // The first man comes on the third tick after the barrack is built.
            string output = Run(NewSave(), Play.Steps(Play.Barrack, "wait 2", "show TopBar/unitButton", "tap TopBar/unitButton",
                "show unitList", "tap UnitRow0", "show UnitInfo", "tap UnitInfo/button", "tap Tile_2_0", "show buildingMenu"));
            Assert.Contains("unitTeam \"1小队\"", After(output, "show TopBar/unitButton"));
            // The count is matched as a range, because how many men have been trained by this show
            // depends on the ticks passed; only the total of 10 is fixed.
            Assert.Matches("unitMan \"[1-9] / 10\"", After(output, "show TopBar/unitButton"));
            string rows = After(output, "show unitList");
            Assert.Contains("UnitRow0/unitNameText \"刀剑兵\"", rows);
            Assert.Contains("UnitRow0/buildText \"刀剑兵营\"", rows);
            // Only one unit kind exists at this point, so a second row must be absent.
            Assert.DoesNotContain("UnitRow1", rows);
            string details = After(output, "show UnitInfo");
            Assert.Contains("atkTypeText \"物理\"", details);
            Assert.Contains("aktText \"30\"", details);
            Assert.Contains("cdText \"冷却: 2回合\"", details);
            string menu = After(output, "show buildingMenu");
            // The barrack's building menu is checked for a training speed and for the absence of
            // the upgradeSpeed line that the farm's upgrade menu shows in JobsMap.
            Assert.Contains("trainText \"训练速度 × 1\"", menu);
            Assert.DoesNotContain("upgradeSpeed", menu);
        }

        [Fact]
        public void BattlesAreLostWonRewardedAndTheBossClearsTheMap()
        {
            // A battle step a second: three to lose, four to win. After the boss, map 1 starts again and a
            // new squad loses to it: no hint. The build list keeps its sort for the swamp bought last
            // (1 bakery, 3 farm, 4 barrack).
            string output = Run(NewSave(), Play.Steps(Play.Bakery, Play.Travel, Play.Buy("Tile_2_0"), "tap Tile_2_1", "show BattleInfo",
                "tap BattleInfo/cancelButton", Play.Build("Tile_2_0", 4), "wait 2", "tap Tile_2_1", "tap startBattleButton", "wait 5",
                "show BattleWindow", "tap quitButton", Play.Travel, "tap Tile_3_0", "tap startBattleButton", "wait 6", "show BattleWindow",
                "show BattleRewardWindow", "show manaButton", "tap BattleRewardWindow/okButton", "show manaButton", "tap quitButton",
                "tap Tile_2_1", "tap startBattleButton", "wait 6", "tap BattleRewardWindow/okButton", "tap quitButton", "show HintWindow",
                "tap HintWindow/closeButton", Play.Buy("Tile_3_0"), Play.Buy("Tile_0_1"), Play.Buy("Tile_1_1"),
                "tap SideButtonBar/resetButton", "tap ResetWindow/changeMapButton", "show MapWindow", "tap MapInfo(Clone)#1/button",
                "tap secondConfirmYes", "wait 1", Play.Build("Tile_0_0", 3), Play.Travel, Play.Buy("Tile_1_0"), Play.Build("Tile_1_0", 1),
                Play.Travel, Play.Buy("Tile_2_0"), Play.Build("Tile_2_0", 4), "wait 2", "tap Tile_2_1", "tap startBattleButton", "wait 5",
                "show BattleWindow", "tap quitButton", "show HintWindow", Play.Buy("Tile_0_1"), Play.Buy("Tile_1_1"), Play.Buy("Tile_0_2"),
                "tap SideButtonBar/resetButton", "tap ResetWindow/changeMapButton", "tap MapInfo(Clone)#2/button", "tap secondConfirmYes",
                "wait 1", "tap SideButtonBar/resetButton", "show ResetWindow"));
            // Before the barrack exists, the battle can't start, and the button's text gives the
            // reason.
            Assert.Contains("startBattleButton [button, disabled]", After(output, "show BattleInfo"));
            Assert.Contains("startButtonText \"战士数量不足\"", After(output, "show BattleInfo"));
            string lost = After(output, "show BattleWindow");
            Assert.Contains("BattleWindow/loseGo", lost);
            Assert.Contains("战斗失败！！", lost);
            // The second battle window is the one won on Tile_3_0, after a time travel gave the
            // barrack more ticks to train men.
            string won = After(output, "show BattleWindow", 2);
            Assert.Contains("BattleWindow/winGo", won);
            Assert.Contains("<color=#51FFA3>刀剑兵</color> 发动了攻击", won);
            Assert.Contains("战斗胜利！！", won);
            Assert.Contains("foodValue \"100\"", After(output, "show BattleRewardWindow"));
            // Mana is shown before and after the reward's okButton, 0 and then 20, so the reward
            // is paid only when confirmed.
            Assert.Contains("manaStock \"0\"", After(output, "show manaButton"));
            Assert.Contains("manaStock \"20\"", After(output, "show manaButton", 2));
            // The hint carries the same name as MapInfo #2's title, checked below, whose button is
            // enabled after the final fight.
            Assert.Contains("「幽暗森林」", After(output, "show HintWindow"));
            string maps = After(output, "show MapWindow");
            Assert.Contains("MapInfo(Clone)#2/title \"幽暗森林\"", maps);
            Assert.Contains("MapInfo(Clone)#2/button [button]", maps);
            // The third battle window is the new squad's fight on map 1, played again, and lost.
            Assert.Contains("BattleWindow/loseGo", After(output, "show BattleWindow", 3));
            // When no HintWindow is shown, After gives that show's output, which then lacks the
            // window's name.
            Assert.DoesNotContain("HintWindow", After(output, "show HintWindow", 2));
            // Map 2's own tile requirement.
            Assert.Contains("hintText \"至少购买 5 块地砖才能回溯\"", After(output, "show ResetWindow"));
        }
    }
}
