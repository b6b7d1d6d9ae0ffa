/*
 * Runs the game against a save folder and a time server the test controls, checking offline
 * rewards, saving and loading, settings, clearing the save, map zoom, sound and the clock sync.
 * The helpers read and write the last-save time straight from the save's JSON, a string holding
 * DateTime.ToBinary. That lets a test pretend the player left hours earlier before the next run
 * starts. RunWith with FixedTimeServer(Served) pins the clock the game syncs to, so the time away
 * is exact.
 */
using System;
using System.IO;
using System.Text.Json;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class JobsSystem
    {
        /// <summary>
        /// What the test's own time server answers, in whole seconds.
        /// </summary>
        private static readonly DateTime Served = new DateTime(2001, 2, 3, 4, 5, 6, DateTimeKind.Utc);

        /// <summary>
        /// The last-save time sits in this file under the save folder; both the read and write
        /// helpers use this path, so they touch the same file.
        /// </summary>
        private static string OfflineTimeFile(string save)
        {
            return Path.Combine(save, "SaveGame", "OfflineTimeManager", "OfflineTime.json");
        }

        private static DateTime SavedTime(string save)
        {
            // The file holds a JSON string of the long from DateTime.ToBinary; FromBinary restores
            // both ticks and Kind, which is what lets the clock test check for Utc.
            return DateTime.FromBinary(long.Parse(JsonSerializer.Deserialize<string>(File.ReadAllText(OfflineTimeFile(save)))));
        }

        /// <summary>
        /// Sets the time of the last save, as if the player had left then.
        /// </summary>
        private static void SetSavedTime(string save, DateTime time)
        {
            // Written in the same string-of-long form SavedTime reads, so the next run picks up
            // the moved time.
            File.WriteAllText(OfflineTimeFile(save), JsonSerializer.Serialize(time.ToBinary().ToString()));
        }

        [Fact]
        public void OfflineRewardOnALaterStartShowsTheTimeAwayAndIsClaimed()
        {
            string save = NewSave();
            // A first run with a farm creates the save and its time file before the saved time is
            // moved.
            Run(save, Play.Farm);
            // Two hours before the served time, so the next run, whose clock is the served time,
            // sees exactly 2h away.
            SetSavedTime(save, Served - TimeSpan.FromHours(2));
            string output = RunWith(FixedTimeServer(Served), save, "wait 3", "show OfflineRewardWindow", "tap OfflineRewardWindow/okButton",
                "show foodStock");
            string window = After(output, "show OfflineRewardWindow");
            Assert.Contains("离开了 2h0m0s", window);
            // 2 h is 7,200 s at the farm's 10 a second, so 72,000 food, printed as 72K.
            Assert.Contains("foodValue \"72K\"", window);
            // In this run the window's ad button is disabled.
            Assert.Contains("adButton [button, disabled]", window);
            // The 20 kept and the farm's 10 a second while the sync is waited for round to 72K or 72.1K.
            Assert.Matches("foodStock \"72(\\.1)?K\"", After(output, "show foodStock"));
        }

        [Fact]
        public void ComingBackAfterOverAMinuteShowsTheReward()
        {
            string save = NewSave();
            // Runs between pause and resume, moving the saved time two minutes further back so the
            // resume sees a two-minute absence.
            Action away = () => SetSavedTime(save, SavedTime(save) - TimeSpan.FromMinutes(2));
            string output = Run(save, Play.Steps(Play.Farm, "pause", away, "resume", "wait 1", "show OfflineRewardWindow",
                "tap OfflineRewardWindow/okButton", "pause", "resume", "wait 1", "show OfflineRewardWindow"));
            // 120 s at 10 a second is 1,200 food, printed as 1.2K.
            Assert.Contains("离开了 2m0s", After(output, "show OfflineRewardWindow"));
            Assert.Contains("foodValue \"1.2K\"", After(output, "show OfflineRewardWindow"));
            // The second pause and resume has no shift in the saved time, so no reward window
            // opens; as the test's name says, only an absence over a minute gets one.
            Assert.DoesNotContain("OfflineRewardWindow", After(output, "show OfflineRewardWindow", 2));
        }

        [Fact]
        public void QuittingSavesTheGameAndTheNextStartLoadsIt()
        {
            string save = NewSave();
            // The first run changes a spread of state: a Tile_0_0 upgrade, the flower tech, a won
            // battle on Tile_3_0, the help window seen and the safe-zone slider moved. The second
            // run starts from that save and shows each piece.
            string first = Run(save, Play.Steps(Play.Barrack, "tap Tile_0_0", "tap upgradeButton", "tap TopBar/techButton", "wait 1",
                "tap TechWindow/manaToggle", "tap TechFlower/button", "tap TechWindow/cancelButton", Play.Travel, "tap Tile_3_0",
                "tap startBattleButton", "wait 6", "tap BattleRewardWindow/okButton", "tap quitButton", "tap SideButtonBar/helpButton",
                "tap HelpWindow/closeButton", "tap SideButtonBar/settingButton", "slide flexibleHeight 0.5", "tap SettingWindow/cancelButton",
                "show TopBar"));
            string second = Run(save, "wait 3", "tap OfflineRewardWindow/okButton", "show Tile_0_0/lvBar", "show Tile_1_0", "show Tile_2_0",
                "show Tile_3_0", "show Tile_1_2", "show TopBar", "show SideButtonBar", "show SafeZoneTop", "tap TopBar/techButton", "wait 1",
                "tap TechWindow/manaToggle", "show manaScrollView");
            // Tech stock is 25 at the end of the first run and the same 25 after reloading.
            Assert.Contains("techStock \"25\"", After(first, "show TopBar"));
            Assert.Contains("lvText \"2\"", After(second, "show Tile_0_0/lvBar"));
            Assert.Contains("buildingImage image=Bakery", After(second, "show Tile_1_0"));
            Assert.Contains("buildingImage image=KnifeBarrack", After(second, "show Tile_2_0"));
            // The tile whose battle was won loads without its enemy group, as a tappable swamp
            // tile.
            Assert.DoesNotContain("EnemyGroup", After(second, "show Tile_3_0"));
            Assert.Contains("Tile_3_0 image=Swamp color=0.5,0.5,0.5,1 [button]", After(second, "show Tile_3_0"));
            Assert.DoesNotContain("EnemyGroup", After(second, "show Tile_1_2"));
            string top = After(second, "show TopBar");
            Assert.Contains("techStock \"25\"", top);
            Assert.Contains("manaStock \"20\"", top);
            Assert.Contains("unitTeam \"1小队\"", top);
            Assert.Matches("unitMan \"\\d+ / 10\"", top);
            Assert.DoesNotContain("HelpBadge", After(second, "show SideButtonBar"));
            // The flexibleHeight slider at 0.5 gives the top safe zone a height of 75, and that
            // survives the reload.
            Assert.Contains("height=75", After(second, "show SafeZoneTop"));
            Assert.Contains("TechFlower/nameText \"花田 Lv.1\"", After(second, "show manaScrollView"));
        }

        [Fact]
        public void SettingsAreKeptAndClearingTheSaveStartsANewGame()
        {
            string save = NewSave();
            // The first run sets three sliders and buys the flower tech; the second checks the
            // sliders came back, then clears the save.
            string first = Run(save, Play.Steps(Play.Farm, Play.Travel, "tap TopBar/techButton", "wait 1", "tap TechWindow/manaToggle",
                "tap TechFlower/button", "tap TechWindow/cancelButton", "tap SideButtonBar/settingButton", "slide flexibleHeight 0.5",
                "slide soundSlider 0.3", "slide musicSlider 0.4", "show SafeZoneTop", "show SafeZoneBottom", "show SoundManager",
                "tap SettingWindow/cancelButton"));
            string second = Run(save, "wait 3", "show SoundManager", "tap SideButtonBar/settingButton", "show SettingWindow",
                "tap SettingWindow/clearButton", "tap secondClearButton", "wait 1", "show TopBar", "show Tile_0_0",
                "tap TopBar/techButton", "wait 1", "tap TechWindow/manaToggle", "show manaScrollView");
            // With flexibleHeight at 0.5 the top safe zone is 75 high and the bottom one 50.
            Assert.Contains("height=75", After(first, "show SafeZoneTop"));
            Assert.Contains("height=50", After(first, "show SafeZoneBottom"));
            Assert.Contains("soundSource sound=- volume=0.3", After(first, "show SoundManager"));
            Assert.Contains("musicSource sound=background volume=0.4", After(first, "show SoundManager"));
            // The volumes set before quitting come back on the next start, and the music is
            // playing once that run has waited.
            Assert.Contains("soundSource sound=- volume=0.3", After(second, "show SoundManager"));
            Assert.Contains("musicSource sound=background volume=0.4 playing", After(second, "show SoundManager"));
            string settings = After(second, "show SettingWindow");
            Assert.Contains("flexibleHeight value=0.5", settings);
            Assert.Contains("soundSlider value=0.3", settings);
            Assert.Contains("musicSlider value=0.4", settings);
            // After the clear, food is 0, Tile_0_0 can be built on again, and TechFlower is back
            // at Lv.0 although the first run raised it.
            Assert.Contains("foodStock \"0\"", After(second, "show TopBar"));
            Assert.Contains("Map1(Clone)/Tile_0_0/canBuildMark", After(second, "show Tile_0_0"));
            Assert.Contains("TechFlower/nameText \"花田 Lv.0\"", After(second, "show manaScrollView"));
        }

        [Fact]
        public void QAndEZoomTheMapBetweenItsLimits()
        {
            string output = Run(NewSave(), "key Q", "wait 1", "show Viewport/Map1(Clone)", "key E", "wait 1",
                "show Viewport/Map1(Clone)", "key E", "wait 1", "show Viewport/Map1(Clone)");
            // One Q gives 1.1. The first E drops that by 0.3 to 0.8; the second goes only to 0.6,
            // the lower limit the scale stops at.
            Assert.Contains("Viewport/Map1(Clone) scale=1.1", After(output, "show Viewport/Map1(Clone)"));
            Assert.Contains("Viewport/Map1(Clone) scale=0.8", After(output, "show Viewport/Map1(Clone)", 2));
            Assert.Contains("Viewport/Map1(Clone) scale=0.6", After(output, "show Viewport/Map1(Clone)", 3));
        }

        [Fact]
        public void MusicPlaysAndButtonsSound()
        {
            string output = Run(NewSave(), "wait 3", "show SoundManager", "tap TopBar/techButton", "show SoundManager");
            string before = After(output, "show SoundManager");
            // Music plays at full volume from the start while the effect source is idle; a tap on
            // the tech button starts it.
            Assert.Contains("musicSource sound=background volume=1 playing", before);
            Assert.Contains("soundSource sound=- volume=1 stopped", before);
            Assert.Contains("soundSource sound=- volume=1 playing", After(output, "show SoundManager", 2));
        }

        [Fact]
        public void TheClockComesFromTheTimeServer()
        {
            string save = NewSave();
            string synced = RunWith(FixedTimeServer(Served), save, "wait 3");
            // This save log line appears only when the sync succeeded, as the unreachable run
            // below shows.
            Assert.Contains("[9]OfflineTimeManager saved successfully", synced);
            // The quit's time is the served one, moved on by the run's own seconds.
            Assert.InRange((SavedTime(save) - Served).TotalSeconds, 0, 10);
            // ToBinary keeps the Kind, so this checks the saved time is stored as UTC.
            Assert.Equal(DateTimeKind.Utc, SavedTime(save).Kind);
            // The sync cannot reach this server; the failure is logged and no save line follows.
            string unreachable = RunWith("http://127.0.0.1:9/", NewSave(), "wait 3");
            Assert.Contains("[TimeSync](DoSync) Sync failed", unreachable);
            Assert.DoesNotContain("[9]OfflineTimeManager", unreachable);
        }
    }
}
