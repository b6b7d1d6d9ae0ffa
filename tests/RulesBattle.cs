/*
 * Tests BattleManager and UnitManager in-process, building units, barracks and techs as bare
 * components. Every object hangs under one root that Dispose destroys. Inactive objects sit under
 * an inactive holder so their Awake does not run, while the managers are made active so theirs
 * does. Battles start through StartBattle with eight-slot arrays. Each case then calls Action,
 * NextUnitAction, IsWin or the training and reward calls, and checks unit fields against
 * hand-worked numbers. Static events and TechManager.Instance are shared across tests, so the
 * constructor clears the events first.
 */
using System;
using System.Collections.Generic;
using Config;
using Manager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Camp = Config.UnitConfig.Camp;
using UT = Config.UnitConfig.Type;

namespace Tests
{
    /// <summary>
    /// BattleManager's attacks, skills and turn order, and UnitManager's squads, training and
    /// reward men.
    /// </summary>
    [Collection("InProcess")]
    public class RulesBattle : IDisposable
    {
        /// <summary>
        /// Root of everything a test makes; destroying it in Dispose removes them all.
        /// </summary>
        private readonly GameObject _root = new GameObject("RulesBattle");
        /// <summary>
        /// Kept inactive, so components added to its children get no Awake or other lifecycle
        /// calls.
        /// </summary>
        private readonly GameObject _holder = new GameObject("holder");

        public RulesBattle()
        {
            _holder.transform.SetParent(_root.transform, false);
            _holder.SetActive(false);
            // The battle and reward events are static. Without this, handlers set by an earlier
            // test, such as the counters in StepCountsWinBeforeLose, would still fire.
            BattleManager.OnWin = null;
            BattleManager.OnLose = null;
            OfflineRewardManager.OnCalculateOfflineReward = null;
            OfflineRewardManager.OnCalculateReward = null;
            OfflineRewardManager.OnGetReward = null;
        }

        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(_root);
        }

        /// <summary>
        /// With active true the object goes under the root, so its Awake runs at once; otherwise it
        /// goes under the inactive holder.
        /// </summary>
        private T Make<T>(bool active = false) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(active ? _root.transform : _holder.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// cd defaults to 9, so a single Action is a plain attack; tests that want the skill on the
        /// first action pass cd 0.
        /// </summary>
        private Unit U(UT type, int atk, int def, int mad, int man, int cd = 9)
        {
            var unit = Make<Unit>();
            unit.type = type;
            unit.unitName = type.ToString();
            unit.skillName = "技能" + type;
            unit.atk = atk;
            unit.def = def;
            unit.mad = mad;
            unit.man = man;
            unit.cd = cd;
            return unit;
        }

        /// <summary>
        /// A started battle; the slots not given stay empty.
        /// </summary>
        private BattleManager Battle(Unit[] heroes, Unit[] enemies)
        {
            // Made active, unlike its text and scrollbar.
            var battle = Make<BattleManager>(true);
            battle.battleText = Make<Text>();
            battle.textVerticalScrollbar = Make<Scrollbar>();
            var hero = new Unit[8];
            var enemy = new Unit[8];
            // The given units fill the lowest slots; the rest of the eight stay null.
            heroes.CopyTo(hero, 0);
            enemies.CopyTo(enemy, 0);
            battle.StartBattle(hero, enemy);
            return battle;
        }

        [Fact]
        public void AttackKillsAtkOverDefOfFirstLivingSquad()
        {
            var hero = U(UT.Knife, 95, 1, 1, 10);
            var dead = U(UT.Mobu, 0, 1, 1, 0);
            var enemy = U(UT.Mobu, 0, 10, 1, 20);
            // The first enemy slot holds a unit with no men, so the attack skips to the second.
            var battle = Battle(new[] { hero }, new[] { dead, enemy });
            battle.Action(0, Camp.Hero);
            // 95 atk over 10 def is 9.5, of which 9 men are killed: 20 − 9 = 11.
            Assert.Equal(11, enemy.man);
            Assert.Equal(0, dead.man);
            // One attack counts cdNow down from cd 9 to 8 and marks the hero as having acted.
            Assert.Equal(8, hero.cdNow);
            Assert.True(hero.isEnd);
        }

        [Fact]
        public void MagicAttackDividesByMad()
        {
            var hero = U(UT.Fire, 100, 1, 1, 10);
            hero.atkType = UnitConfig.AtkType.Magic;
            var enemy = U(UT.Mobu, 0, 1, 20, 50);
            Battle(new[] { hero }, new[] { enemy }).Action(0, Camp.Hero);
            // With Magic the attack divides by the target's mad: 100 / 20 = 5, so 50 − 5 = 45.
            Assert.Equal(45, enemy.man);
        }

        [Fact]
        public void SkillComesAfterCdAttacks()
        {
            var hero = U(UT.Knife, 50, 1, 1, 10, 2);
            var enemy = U(UT.Mobu, 0, 10, 1, 100);
            var battle = Battle(new[] { hero }, new[] { enemy });
            for (int i = 0; i < 3; i++)
            {
                battle.Action(0, Camp.Hero);
            }
            // With cd 2 the first two actions are attacks counting cdNow down, the third is the
            // skill, and cdNow is back at 2. Each hit is 50 / 10 = 5, and 100 − 85 = 15 over the
            // three.
            Assert.Equal(85, enemy.man);
            // Splitting on the skill's name and subtracting one counts how often it appears in the
            // battle text: once.
            Assert.Equal(1, battle.battleText.text.Split("技能Knife").Length - 1);
            Assert.Equal(2, hero.cdNow);
        }

        [Fact]
        public void KnifeMagHitsTwice()
        {
            var enemy = U(UT.Mobu, 0, 10, 1, 30);
            Battle(new[] { U(UT.KnifeMag, 50, 1, 1, 10, 0) }, new[] { enemy }).Action(0, Camp.Hero);
            // With cd 0 the skill fires at once and hits twice, 50 / 10 = 5 men each: 30 − 10 =
            // 20.
            Assert.Equal(20, enemy.man);
        }

        [Fact]
        public void TankMadShieldBlocksOneEnemyAttack()
        {
            var tank = U(UT.TankMad, 0, 10, 1, 10, 0);
            var battle = Battle(new[] { tank }, new[] { U(UT.Mobu, 50, 1, 1, 10) });
            // The tank's skill sets up the shield; the enemy's next attack, 50 / 10 = 5, is
            // absorbed and uses the shield up.
            battle.Action(0, Camp.Hero);
            battle.Action(0, Camp.Enemy);
            Assert.Equal(10, tank.man);
            Assert.Equal(0, tank.shield);
            battle.Action(0, Camp.Enemy);
            // The second attack lands in full: 10 − 5 = 5.
            Assert.Equal(5, tank.man);
        }

        [Fact]
        public void BowHitsEveryLivingEnemyByDef()
        {
            var first = U(UT.Mobu, 0, 10, 99, 50);
            var second = U(UT.Mobu, 0, 20, 99, 3);
            var dead = U(UT.Mobu, 0, 1, 1, 0);
            // The dead middle enemy is passed over. The high mad on the living ones shows the hit
            // goes by def, not mad.
            Battle(new[] { U(UT.Bow, 100, 1, 1, 10, 0) }, new[] { first, dead, second }).Action(0, Camp.Hero);
            // 100 / 10 = 10 men off the first, 50 → 40. The second takes 100 / 20 = 5 but has only
            // 3, so it ends at 0, not below.
            Assert.Equal(40, first.man);
            Assert.Equal(0, second.man);
            Assert.Equal(0, dead.man);
        }

        [Fact]
        public void FireBurnsOnEnemyTurn()
        {
            var enemy = U(UT.Mobu, 0, 1, 20, 50);
            var battle = Battle(new[] { U(UT.Fire, 100, 1, 1, 10, 0) }, new[] { enemy });
            battle.Action(0, Camp.Hero);
            // The skill's hit divides by mad, 100 / 20 = 5; by def 1 it would have been 100.
            Assert.Equal(45, enemy.man);
            battle.Action(0, Camp.Enemy);
            // On the enemy's own turn the burn takes another 5 men, the same 100 / 20, and dot
            // keeps the 100; the enemy's atk 0 does nothing.
            Assert.Equal(40, enemy.man);
            Assert.Equal(100, enemy.dot);
        }

        [Fact]
        public void IceFreezesOneTurnThenMelts()
        {
            var hero = U(UT.Ice, 100, 10, 1, 10, 0);
            var enemy = U(UT.Mobu, 50, 1, 20, 50);
            var battle = Battle(new[] { hero }, new[] { enemy });
            battle.Action(0, Camp.Hero);
            // The frozen enemy's first action deals nothing and leaves freeze at 1.
            battle.Action(0, Camp.Enemy);
            Assert.Equal(10, hero.man);
            Assert.Equal(1, enemy.freeze);
            // Its next action hits for 50 / 10 = 5, and freeze reaches 0.
            battle.Action(0, Camp.Enemy);
            Assert.Equal(5, hero.man);
            Assert.Equal(0, enemy.freeze);
        }

        [Fact]
        public void ThunderCutsDefByAFifth()
        {
            var enemy = U(UT.Mobu, 0, 50, 20, 50);
            Battle(new[] { U(UT.Thunder, 100, 1, 1, 10, 0) }, new[] { enemy }).Action(0, Camp.Hero);
            // The hit is by mad, 100 / 20 = 5, and def loses a fifth, 50 → 40.
            Assert.Equal(45, enemy.man);
            Assert.Equal(40, enemy.def);
        }

        [Fact]
        public void ExplodeHitsAllButShieldedAndItself()
        {
            var open = U(UT.Knife, 0, 10, 1, 50);
            var shielded = U(UT.TankMad, 0, 10, 1, 50);
            shielded.shield = 1;
            var bomb = U(UT.Explode, 100, 1, 1, 5, 0);
            var ally = U(UT.Mobu, 0, 20, 1, 30);
            // The bomb acts from enemy slot 0 and hits both camps by def. Open loses 100 / 10 = 10
            // and ends at 40; its own ally loses 100 / 20 = 5 and ends at 25. The shielded unit
            // only loses its shield, and the bomb ends at 0 men.
            Battle(new[] { open, shielded }, new[] { bomb, ally }).Action(0, Camp.Enemy);
            Assert.Equal(0, bomb.man);
            Assert.Equal(40, open.man);
            Assert.Equal(50, shielded.man);
            Assert.Equal(0, shielded.shield);
            Assert.Equal(25, ally.man);
        }

        [Fact]
        public void BossSkillCompoundsAttack()
        {
            var boss = U(UT.Boss, 100, 1, 1, 10, 0);
            var battle = Battle(new[] { U(UT.Knife, 0, 1, 1, 10) }, new[] { boss });
            battle.Action(0, Camp.Enemy);
            // With cd 0 each enemy action is the skill, multiplying atk by 1.5: 100 → 150 → 225.
            Assert.Equal(150, boss.atk);
            battle.Action(0, Camp.Enemy);
            Assert.Equal(225, boss.atk);
        }

        [Fact]
        public void WinNeedsEveryEnemySlotDown()
        {
            var last = U(UT.Mobu, 0, 1, 1, 1);
            var battle = Battle(new[] { U(UT.Knife, 0, 1, 1, 10) }, new[] { U(UT.Mobu, 0, 1, 1, 0) });
            // Slot 7 is filled after StartBattle; slot 0's unit is already down.
            battle.enemy[7] = last;
            Assert.False(battle.IsWin());
            last.man = 0;
            Assert.True(battle.IsWin());
            // The hero still has 10 men, so the battle is not lost.
            Assert.False(battle.IsLose());
        }

        [Fact]
        public void StepCountsWinBeforeLose()
        {
            int won = 0;
            int lost = 0;
            BattleManager.OnWin = () => won++;
            BattleManager.OnLose = () => lost++;
            // Both sides start with no men, so win and lose hold together. Stepping the host twice
            // raises OnWin once and OnLose never, and the text records the win.
            var battle = Battle(new[] { U(UT.Knife, 0, 1, 1, 0) }, new[] { U(UT.Mobu, 0, 1, 1, 0) });
            Host.RunFrame(1);
            Host.RunFrame(1);
            Assert.Equal(1, won);
            Assert.Equal(0, lost);
            Assert.Contains("战斗胜利", battle.battleText.text);
        }

        [Fact]
        public void FastestUnactedUnitGoesNextLowerSlotOnTies()
        {
            var tie = U(UT.Knife, 0, 1, 1, 10);
            var first = U(UT.Knife, 0, 1, 1, 10);
            var fast = U(UT.Mobu, 0, 1, 1, 10);
            // The first pass goes by spd: first at 30, then tie and fast at 20. Tie, in hero slot
            // 0, goes before fast in enemy slot 1, and enemy slot 0 with no men never acts.
            tie.spd = 20;
            first.spd = 30;
            fast.spd = 20;
            var battle = Battle(new[] { tie, first }, new[] { U(UT.Mobu, 0, 1, 1, 0), fast });
            battle.NextUnitAction();
            Assert.True(first.isEnd && !tie.isEnd);
            battle.NextUnitAction();
            Assert.True(tie.isEnd && !fast.isEnd);
            battle.NextUnitAction();
            Assert.True(fast.isEnd);
            // All have acted: a new pass starts with the fastest again.
            battle.NextUnitAction();
            Assert.True(first.isEnd && !tie.isEnd && !fast.isEnd);
        }

        /// <summary>
        /// A UnitManager (its Awake hears OfflineRewardManager's events) and a tech for barracks.
        /// </summary>
        private UnitManager Units(Tech tech)
        {
            var units = Make<UnitManager>(true);
            units.myUnits = new Unit[8];
            var techs = Make<TechManager>();
            techs.techDict = new Dictionary<TechConfig.Type, Tech> { { TechConfig.Type.KnifeMan, tech } };
            // The dictionary's only tech is under KnifeMan, the techType every Squad barrack is
            // given.
            TechManager.Instance = techs;
            return units;
        }

        private Tech Tech(string buffStr, float buffSeed)
        {
            var tech = Make<Tech>();
            tech.buffStr = buffStr;
            tech.buffSeed = buffSeed;
            tech.lv = 1;
            return tech;
        }

        private Barrack Squad(UnitManager units, int slot, int man, int maxMan, float trainPoint)
        {
            var unit = U(UT.Knife, 0, 1, 1, man);
            unit.maxMan = maxMan;
            var barrack = Make<Barrack>();
            barrack.techType = TechConfig.Type.KnifeMan;
            barrack.trainPoint = trainPoint;
            barrack.trainPointMax = 10;
            barrack.unit = unit;
            units.myUnits[slot] = unit;
            units.unitToBarrack[unit] = barrack;
            return barrack;
        }

        [Fact]
        public void TrainingAddsManOncePointsPassMax()
        {
            var units = Units(Tech("", 1));
            // 8 points, max 10 and a gain of 1 per call give 9, then 10, still not past the max.
            // The third call passes it, adds one man and resets points to 0.
            var training = Squad(units, 0, 0, 5, 8);
            // A full squad, 3 of 3 men, gains no points.
            var full = Squad(units, 1, 3, 3, 0);
            units.TrainUnits();
            units.TrainUnits();
            Assert.Equal(0, training.unit.man);
            Assert.Equal(10, training.trainPoint);
            units.TrainUnits();
            Assert.Equal(1, training.unit.man);
            Assert.Equal(0, training.trainPoint);
            Assert.Equal(0, full.trainPoint);
        }

        [Fact]
        public void TrainingPointsTakeTechTimesBuff()
        {
            var units = Units(Tech("×", 1.5f));
            var barrack = Squad(units, 0, 0, 5, 0);
            units.TrainUnits();
            // With buffStr "×" and seed 1.5, one call gives 1.5 points from 0.
            Assert.Equal(1.5f, barrack.trainPoint);
        }

        [Fact]
        public void RewardMenPreviewedThenPaid()
        {
            var units = Units(Tech("", 1));
            var barrack = Squad(units, 0, 0, 5, 3);
            // 3 points plus 25 is 28: two men of 10 points each, with 8 left. The preview reports
            // 2 and changes nothing.
            OfflineRewardManager.OnCalculateReward(25);
            Assert.Equal(2, units.GetRewardMan());
            Assert.Equal(0, barrack.unit.man);
            // Paying adds the two men and leaves the 8 points; the preview then reads 0.
            OfflineRewardManager.OnGetReward(1);
            Assert.Equal(2, barrack.unit.man);
            Assert.Equal(8, barrack.trainPoint);
            Assert.Equal(0, units.GetRewardMan());
        }

        [Fact]
        public void RewardTimesMulFillsSquadAndDropsRest()
        {
            var units = Units(Tech("", 1));
            var barrack = Squad(units, 0, 0, 3, 3);
            // An offline amount and a reward amount are both in before a payment with 2. The men
            // paid stop at maxMan 3, and the leftover points are not kept.
            OfflineRewardManager.OnCalculateOfflineReward(10);
            OfflineRewardManager.OnCalculateReward(15);
            OfflineRewardManager.OnGetReward(2);
            Assert.Equal(3, barrack.unit.man);
            Assert.Equal(0, barrack.trainPoint);
        }

        [Fact]
        public void SortPutsToughestFirstAndKeepsEmptySlots()
        {
            var weak = U(UT.Knife, 0, 2, 1, 1);
            var few = U(UT.Knife, 0, 1, 4, 1);
            var many = U(UT.Knife, 0, 4, 1, 4);
            // Nulls stay in place; the three units fill positions 0, 2 and 3 in the order many,
            // few, weak.
            var sorted = UnitManager.SortUnits(new[] { weak, null, few, many, null, null, null, null });
            Assert.Equal(new[] { many, null, few, weak }, sorted[..4]);
        }

        [Fact]
        public void AddUnitsTakesFirstFreeSlot()
        {
            var units = Units(Tech("", 1));
            var strong = U(UT.Knife, 0, 50, 1, 1);
            units.myUnits[0] = strong;
            var tile = Make<Tile>();
            var go = new GameObject("Barrack");
            go.transform.SetParent(tile.transform, false);
            var barrack = go.AddComponent<Barrack>();
            // The unit object the barrack is given. The barrack sits under the tile's object, and
            // that tile is what unitToTile records.
            barrack.unitGo = U(UT.Knife, 0, 1, 1, 0).gameObject;
            // Slot 0 is taken, so the new unit goes into slot 1. unitCount was 0, since slot 0 was
            // set by hand, and becomes 1.
            var unit = units.AddUnits(barrack);
            Assert.Same(unit, units.myUnits[1]);
            Assert.Same(tile, units.unitToTile[unit]);
            Assert.Same(barrack, units.unitToBarrack[unit]);
            Assert.Equal(1, units.unitCount);
        }

        [Fact]
        public void AddUnitsRefusesPastEightSquads()
        {
            var units = Units(Tech("", 1));
            // With unitCount at the maximum, AddUnits refuses: it returns null, logs the
            // full-squads message and fills no slot.
            units.unitCount = UnitManager.UnitCountMax;
            var barrack = Make<Barrack>();
            Unit unit = null;
            string log = RulesNumbers.Printed(() => unit = units.AddUnits(barrack));
            Assert.Null(unit);
            Assert.Contains("能拥有的小队已经满了", log);
            Assert.All(units.myUnits, slot => Assert.Null(slot));
        }
    }
}
