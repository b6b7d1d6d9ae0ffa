using Xunit;
using static Tests.Game;

namespace Tests
{
    public class JobsArmy
    {
        [Fact]
        public void BarrackTrainsASquadShownInRowsAndDetails()
        {
            string output = Run(NewSave(), Play.Steps(Play.Barrack, "wait 4", "show TopBar/unitButton", "tap TopBar/unitButton",
                "show unitList", "tap UnitRow0", "show UnitInfo", "tap UnitInfo/button", "tap Tile_2_0", "show buildingMenu/trainText"));
            Assert.Contains("unitTeam \"1小队\"", After(output, "show TopBar/unitButton"));
            Assert.Matches("unitMan \"[1-9] / 10\"", After(output, "show TopBar/unitButton"));
            string rows = After(output, "show unitList");
            Assert.Contains("UnitRow0/unitNameText \"刀剑兵\"", rows);
            Assert.Contains("UnitRow0/buildText \"刀剑兵营\"", rows);
            Assert.DoesNotContain("UnitRow1", rows);
            string details = After(output, "show UnitInfo");
            Assert.Contains("atkTypeText \"物理\"", details);
            Assert.Contains("aktText \"30\"", details);
            Assert.Contains("cdText \"冷却: 2回合\"", details);
            Assert.Contains("trainText \"训练速度 × 1\"", After(output, "show buildingMenu/trainText"));
        }

        [Fact]
        public void BattlesAreLostWonRewardedAndTheBossClearsTheMap()
        {
            string output = Run(NewSave(), Play.Steps(Play.Barrack, "tap Tile_2_1", "show BattleInfo", "tap BattleInfo/cancelButton",
                "wait 4", "tap Tile_2_1", "tap startBattleButton", "wait 4", "show BattleWindow", "tap quitButton", Play.Travel,
                "tap Tile_3_0", "tap startBattleButton", "wait 5", "show BattleWindow", "show BattleRewardWindow", "show manaButton",
                "tap BattleRewardWindow/okButton", "show manaButton", "tap quitButton", "tap Tile_2_1", "tap startBattleButton", "wait 5",
                "tap BattleRewardWindow/okButton", "tap quitButton", "show HintWindow", "tap HintWindow/closeButton",
                Play.Buy("Tile_3_0"), Play.Buy("Tile_0_1"), Play.Buy("Tile_1_1"), "tap SideButtonBar/resetButton",
                "tap ResetWindow/changeMapButton", "show MapWindow"));
            Assert.Contains("startBattleButton [button, disabled]", After(output, "show BattleInfo"));
            Assert.Contains("startButtonText \"战士数量不足\"", After(output, "show BattleInfo"));
            string lost = After(output, "show BattleWindow");
            Assert.Contains("BattleWindow/loseGo", lost);
            Assert.Contains("战斗失败！！", lost);
            string won = After(output, "show BattleWindow", 2);
            Assert.Contains("BattleWindow/winGo", won);
            Assert.Contains("<color=#51FFA3>刀剑兵</color> 发动了攻击", won);
            Assert.Contains("战斗胜利！！", won);
            Assert.Contains("foodValue \"100\"", After(output, "show BattleRewardWindow"));
            Assert.Contains("manaStock \"0\"", After(output, "show manaButton"));
            Assert.Contains("manaStock \"20\"", After(output, "show manaButton", 2));
            Assert.Contains("「幽暗森林」", After(output, "show HintWindow"));
            string maps = After(output, "show MapWindow");
            Assert.Contains("MapInfo(Clone)#2/title \"幽暗森林\"", maps);
            Assert.Contains("MapInfo(Clone)#2/button [button]", maps);
        }
    }
}
