/*
 * Runs a turn-based fight between two eight-slot squads and writes the log as Unity rich text.
 * StartBattle fills the slots and starts a one-second coroutine. Each time it fires, Update checks
 * for a win or loss, or lets the fastest living unit that has not acted yet take one action.
 * Action picks between Skill and Attack from a per-unit cooldown. Enemies first take burn damage
 * and check freeze. Every loss of men goes through ReduceMan, which raises OnDoingBattle, and the
 * battle ends by raising OnWin or OnLose and then OnBattleEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Config;

namespace Manager
{
    public class BattleManager : MonoBehaviour
    {
        /// <summary>
        /// Every loop here walks indices 0 to 7 of both arrays, so each must hold at least eight
        /// entries. Attacks and most skills hit the first living unit in array order.
        /// </summary>
        public Unit[] hero;
        public Unit[] enemy;
        public Text battleText;
        public Scrollbar textVerticalScrollbar;

        /// <summary>
        /// Reset to 1 by StartBattle and raised once per unit action in Update, so it counts
        /// actions rather than full passes over all units.
        /// </summary>
        public int round;

        /// <summary>
        /// Set by ActionTimer one second after it starts, and cleared by Update after one step, so
        /// at most one action happens per second.
        /// </summary>
        bool startActionTimer;
        /// <summary>
        /// Cleared by BattleEnd, so a coroutine still pending at that point will not set
        /// startActionTimer again.
        /// </summary>
        bool isDoingBattle;

        #region Events
            public UnityAction OnBattleEnd;
            /// <summary>
            /// Raised with Injured on every ReduceMan call, even when the damage is 0, and with
            /// Dead when a squad's man count reaches 0.
            /// </summary>
            public UnityAction<Unit, ActionType> OnDoingBattle;
            /// <summary>
            /// Static, so subscribers hear about any BattleManager's result without holding a
            /// reference to it.
            /// </summary>
            public static UnityAction OnWin;
            public static UnityAction OnLose;

            public enum ActionType
            {
                Dead,
                Injured
            }
        #endregion

        // Start is called before the first frame update
        void Start()
        {
        }

        /// <summary>
        /// Waits one second and then asks Update for the next step, as long as the battle is still
        /// running.
        /// </summary>
        IEnumerator ActionTimer()
        {
            yield return new WaitForSeconds(1);
            if(isDoingBattle) startActionTimer = true;
        }

        // Update is called once per frame
        void Update()
        {
            // The win check comes before the loss check, so if one blast wipes out both sides in
            // the same action, the battle counts as a win.
            if(startActionTimer){
                if(IsWin()){
                    AddText("战斗胜利！！\n\n");
                    OnWin?.Invoke();
                    BattleEnd();
                }
                else if(IsLose()){
                    AddText("战斗失败！！\n\n");
                    OnLose?.Invoke();
                    BattleEnd();
                }
                else{
                    // The next timer starts before the current action runs, so the one-second
                    // rhythm continues until a later Update finds the battle decided.
                    StartCoroutine(ActionTimer());
                    NextUnitAction();
                    round++;
                }
                startActionTimer = false;
            }
        }

        //=======================================================================
        public string ChangeColorHero(string str){
            // These four helpers wrap text in rich-text color tags, with one color each for
            // heroes, enemies, skill names and damage.
            return "<color=#51FFA3>" + str + "</color>";
        }
        public string ChangeColorEnemy(string str){
            return "<color=#FF6363>" + str + "</color>";
        }
        public string ChangeColorSkill(string str){
            return "<color=#FFEB2B>" + str + "</color>";
        }
        public string ChangeColorDmg(string str)
        {
            return "<color=#FDCD53>" + str + "</color>";
        }

        /// <summary>
        /// Takes the caller's arrays as they are, so changes made during the battle are visible
        /// through the caller's references.
        /// </summary>
        public void StartBattle(Unit[] heros, Unit[] enemys){
            hero = heros;
            enemy = enemys;
            round = 1;

            // Empty slots get a fresh Unit, so later loops can read fields without checking for
            // null.
            for(int i=0;i<8;i++){
                if(hero[i] == null) hero[i] = new Unit();
                if(enemy[i] == null) enemy[i] = new Unit();
                // Starting cdNow at cd means a unit attacks cd times before its first skill. For
                // example, with cd 2: attack (2→1), attack (1→0), skill, then cdNow goes back to
                // 2.
                hero[i].cdNow = hero[i].cd;
                enemy[i].cdNow = enemy[i].cd;
            }

            battleText.text = "";
            isDoingBattle = true;
            StartCoroutine(ActionTimer());
        }

        /// <summary>
        /// Appends to the log, then scrolls once the frame ends.
        /// </summary>
        void AddText(string str){
            battleText.text += str;
            // A new coroutine starts for every append, so one action can queue several scrollbar
            // resets.
            StartCoroutine(ResetTextPosition());
        }

        /// <summary>
        /// The only path other than Explode that removes men. Callers clamp value to the remaining
        /// man count first.
        /// </summary>
        void ReduceMan(Unit unit, int value)
        {
            unit.man -= value;
            OnDoingBattle?.Invoke(unit, ActionType.Injured);
        }
        
        /// <summary>
        /// Waits until the end of the frame so the text appended this frame is in place before the
        /// scrollbar value is set to 0.
        /// </summary>
        IEnumerator ResetTextPosition()
        {
            yield return new WaitForEndOfFrame();
            textVerticalScrollbar.value = 0;
        }

        /// <summary>
        /// An exchange sort that orders each side in descending order of def+mad, with man as the
        /// tie-breaker. Because attacks target the first living slot, the sturdiest squads end up
        /// in front.
        /// </summary>
        public void SortUnit()
        {
            Unit unit;
            // Both arrays are sorted in the same double loop but independently; a swap on one side
            // does not affect the other.
            for(int i=0;i<8;i++)
                for(int j=i+1;j<8;j++){
                    // 己方单位排序：物理防御与魔法防御之和，其次人数。
                    if( (hero[i].def+hero[i].mad<hero[j].def+hero[j].mad)
                        || (hero[i].def+hero[i].mad==hero[j].def+hero[j].mad
                            && hero[i].man<hero[j].man)){
                        unit = hero[i];
                        hero[i] = hero[j];
                        hero[j] = unit;
                    }
                    // 敌方单位排序
                    if( (enemy[i].def+enemy[i].mad<enemy[j].def+enemy[j].mad)
                        || (enemy[i].def+enemy[i].mad==enemy[j].def+enemy[j].mad
                        && enemy[i].man<enemy[j].man
                        )){
                        unit = enemy[i];
                        enemy[i] = enemy[j];
                        enemy[j] = unit;
                    }
                }
        }
        
        void BattleEnd()
        {
            isDoingBattle = false;
            OnBattleEnd?.Invoke();
        }

        /// <summary>
        /// Returns true only when none of the eight enemy slots has a positive man count; zero and
        /// negative counts both count as wiped out.
        /// </summary>
        public bool IsWin(){
            for(int i=0;i<8;i++)if(enemy[i].man > 0){
                    return false;
            }
            return true;
        }
        public bool IsLose(){
            for(int i=0;i<8;i++)if(hero[i].man > 0){
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// Clears isEnd on both sides so that every living unit may act again.
        /// </summary>
        public void ResetUnitAction(){
            for(int i=0;i<8;i++){
                hero[i].isEnd = false;
                enemy[i].isEnd = false;
            }
        }

        /// <summary>
        /// Chooses the living unit with the highest spd whose isEnd is false. If none is left, it
        /// clears every isEnd and searches again, then acts.
        /// </summary>
        public void NextUnitAction()
        {
            int markI = -1;
            int markSpd = -1;
            UnitConfig.Camp markCamp = UnitConfig.Camp.Hero;
            for(int i=0;i<8;i++)
            {
                // The comparisons are strict, so on a speed tie the lower index wins, and at the
                // same index the hero wins. For example, hero[0].spd 5 and enemy[0].spd 5: the
                // hero is picked.
                if(hero[i].man>0 && hero[i].spd>markSpd && !hero[i].isEnd)
                {
                    markI = i;
                    markSpd = hero[i].spd;
                    markCamp = UnitConfig.Camp.Hero;
                }
                if(enemy[i].man>0 && enemy[i].spd>markSpd && !enemy[i].isEnd)
                {
                    markI = i;
                    markSpd = enemy[i].spd;
                    markCamp = UnitConfig.Camp.Enemy;
                }
            }

            // markSpd is still -1 here, so the rescan starts over from scratch.
            if(markI == -1){
                Debug.Log("所有单位行动结束，刷新状态进入新一轮。");
                ResetUnitAction();
                for(int i=0;i<8;i++)
                {
                    if(hero[i].man>0 && hero[i].spd>markSpd && !hero[i].isEnd)
                    {
                        markI = i;
                        markSpd = hero[i].spd;
                        markCamp = UnitConfig.Camp.Hero;
                    }
                    if(enemy[i].man>0 && enemy[i].spd>markSpd && !enemy[i].isEnd)
                    {
                        markI = i;
                        markSpd = enemy[i].spd;
                        markCamp = UnitConfig.Camp.Enemy;
                    }
                }
            }

            Action(markI, markCamp);
        }

        /// <summary>
        /// Heroes go straight to skill or attack. Enemies first go through burn, thaw and freeze,
        /// and each of these can end their turn early.
        /// </summary>
        public void Action(int markI, UnitConfig.Camp markCamp)
        {
            int dmg = 0;
            if(markCamp == UnitConfig.Camp.Hero){
                // When cdNow has reached 0, the unit casts its skill and cdNow resets to cd.
                // Otherwise it attacks and cdNow drops by one.
                if(hero[markI].cdNow <= 0){
                    Skill(markI, markCamp);
                    hero[markI].cdNow = hero[markI].cd;
                }
                else{
                    Attack(markI, markCamp);
                    hero[markI].cdNow--;
                }
            }
            else{
                // Burn removes dot divided by mad men on each of the enemy's turns, capped at the
                // men left. For example, dot 60 with mad 4 kills 15.
                if(enemy[markI].dot > 0){
                    dmg = enemy[markI].dot / enemy[markI].mad;
                    dmg = Mathf.Min(dmg, enemy[markI].man);
                    AddText(ChangeColorEnemy(enemy[markI].unitName) + " 受到燃烧伤害，有 " + dmg + " 个" + ChangeColorEnemy(enemy[markI].unitName) + "阵亡。\n");
                    ReduceMan(enemy[markI], dmg);
                    if(enemy[markI].man <= 0){
                        AddText(ChangeColorEnemy(enemy[markI].unitName) + " 小队被全灭了。\n\n");
                        OnDoingBattle?.Invoke(enemy[markI], ActionType.Dead);
                        // A squad wiped out by burn does not act this turn. Its man count of 0
                        // already keeps it out of later selection.
                        return;
                    }
                }
                // This check comes before the freeze==2 check. A squad frozen on its last turn
                // (freeze 2→1) thaws here to 0 and then acts normally in the same call.
                if(enemy[markI].freeze == 1){
                    AddText(ChangeColorEnemy(enemy[markI].unitName) + " 小队的冰封融化了。\n");
                    enemy[markI].freeze--;
                }
                // When freeze is 2, the squad loses this whole turn. Setting isEnd makes
                // NextUnitAction skip it until the next reset.
                if(enemy[markI].freeze == 2){
                    AddText(ChangeColorEnemy(enemy[markI].unitName) + " 小队被冰封而无法行动。\n\n");
                    enemy[markI].freeze--;
                    enemy[markI].isEnd = true;
                    return;
                }
                if(enemy[markI].cdNow <= 0){
                    Skill(markI, markCamp);
                    enemy[markI].cdNow = enemy[markI].cd;
                }
                else{
                    Attack(markI, markCamp);
                    enemy[markI].cdNow--;
                }
            }
        }

        /// <summary>
        /// Hits the first living unit on the other side. Damage is atk divided by def for physical
        /// attackers and by mad otherwise, using integer division.
        /// </summary>
        public void Attack(int markI, UnitConfig.Camp markCamp)
        {
            int dmg = 0;
            if(markCamp == UnitConfig.Camp.Hero){
                // 敌人列表从前往后选中小队
                for(int j=0;j<8;j++) if(enemy[j].man>0){
                    // For example, atk 100 against def 7 gives 14 deaths.
                    if(hero[markI].atkType == UnitConfig.AtkType.Physics)
                        dmg = hero[markI].atk / enemy[j].def;
                    else dmg = hero[markI].atk / enemy[j].mad;
                    // The clamp stops man from going below 0, so the deaths shown in the log match
                    // what was actually removed.
                    dmg = Mathf.Min(dmg, enemy[j].man);
                    AddText(ChangeColorHero(hero[markI].unitName) + " 发动了攻击，有 " + dmg + " 个" + ChangeColorEnemy(enemy[j].unitName) + "阵亡。\n");
                    ReduceMan(enemy[j], dmg);
                    if(enemy[j].man <= 0){
                        AddText(ChangeColorEnemy(enemy[j].unitName) + " 小队被全灭了。\n");
                        OnDoingBattle?.Invoke(enemy[j], ActionType.Dead);
                    }
                    AddText("\n");
                    // 行动结束
                    hero[markI].isEnd = true;
                    // Only one target is struck. If the other side has nobody alive, isEnd stays
                    // false.
                    break;
                }
            }
            else{
                // 计算普通攻击对象
                // 敌人列表从前往后选中小队
                for(int j=0;j<8;j++) if(hero[j].man>0){
                    //被选中的小队如果有魔法屏障，则消耗一层。
                    if(hero[j].shield > 0){
                        // A shielded target absorbs the whole attack. The attack does not move on
                        // to the next hero.
                        AddText(ChangeColorEnemy(enemy[markI].unitName) + " 发动了攻击，但" + ChangeColorHero(hero[j].unitName) + "受到魔法屏障保护。\n\n");
                        hero[j].shield--;
                        // 行动结束
                        enemy[markI].isEnd = true;
                        // Exactly one layer of shield is used up per blocked attack.
                        break;
                    }
                    // 进行普通攻击
                    if(enemy[markI].atkType == UnitConfig.AtkType.Physics)
                        dmg = enemy[markI].atk / hero[j].def;
                    else dmg = enemy[markI].atk / hero[j].mad;
                    
                    // The same clamp as on the hero side, so no hero man count goes negative.
                    dmg = Mathf.Min(dmg, hero[j].man);
                    AddText(ChangeColorEnemy(enemy[markI].unitName) + " 发动了攻击，有 " + dmg + " 名" + ChangeColorHero(hero[j].unitName) + "阵亡。\n");
                    ReduceMan(hero[j], dmg);
                    if(hero[j].man <= 0){
                        AddText(ChangeColorHero(hero[j].unitName) + " 小队被全灭了。\n");
                        OnDoingBattle?.Invoke(hero[j], ActionType.Dead);
                    }
                    AddText("\n");
                    // 行动结束
                    enemy[markI].isEnd = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Chooses the effect by unit type with separate ifs. A type with no branch writes only a
        /// blank line and ends its turn, and both sides set isEnd at the end.
        /// </summary>
        public void Skill(int markI, UnitConfig.Camp markCamp)
        {
            int dmg = 0;
            if(markCamp == UnitConfig.Camp.Hero){
                // --刀类--
                if(hero[markI].type == UnitConfig.Type.Knife)
                {
                    // Knife deals physical damage to the first living enemy only.
                    for(int j=0;j<8;j++) if(enemy[j].man>0){
                        dmg = hero[markI].atk / enemy[j].def;
                        dmg = Mathf.Min(dmg, enemy[j].man);
                        AddText(ChangeColorHero(hero[markI].unitName) + " 发动了 "+ ChangeColorSkill(hero[markI].skillName) +"，有 " + dmg + " 个" + ChangeColorEnemy(enemy[j].unitName) + "阵亡。\n");
                        ReduceMan(enemy[j], dmg);
                        if(enemy[j].man<=0){
                            AddText(ChangeColorEnemy(enemy[j].unitName) + " 小队被全灭了。\n");
                            OnDoingBattle?.Invoke(enemy[j], ActionType.Dead);
                        }
                        break;
                    }
                }
                // --魔刀类--
                if(hero[markI].type == UnitConfig.Type.KnifeMag)
                {
                    // 魔刀范围伤害，计算第一个单位的伤害
                    for(int j=0;j<8;j++) if(enemy[j].man>0){
                        // KnifeMag strikes the first living enemy twice. The second hit equals the
                        // first, capped at the men left. For example, 10 deaths from 15 men gives
                        // a second hit of 5.
                        dmg = hero[markI].atk / enemy[j].def;
                        dmg = Mathf.Min(dmg, enemy[j].man);
                        AddText(ChangeColorHero(hero[markI].unitName) + " 发动了 "+ ChangeColorSkill(hero[markI].skillName) +"，有 " + dmg + " 个" + ChangeColorEnemy(enemy[j].unitName) + "阵亡，");
                        ReduceMan(enemy[j], dmg);
                        // 计算魔刀追加伤害
                        dmg = Mathf.Min(dmg, enemy[j].man);
                        AddText("有 " + dmg + " 个" + ChangeColorEnemy(enemy[j].unitName) + "阵亡。\n");
                        ReduceMan(enemy[j], dmg);
                        // 在第一个单位没有死亡时，停止查找
                        if(enemy[j].man>0) break;
                        // 被攻击死亡时，输出死亡语句，停止查找
                        AddText(ChangeColorEnemy(enemy[j].unitName) + " 小队被全灭了。\n");
                        // A wiped squad is reported only after both hits, once.
                        OnDoingBattle?.Invoke(enemy[j], ActionType.Dead);
                        break;
                    }
                }
                // --魔法盾技能--
                if(hero[markI].type == UnitConfig.Type.TankMad)
                {
                    // *执行到这里表示小队还活着的。
                    AddText(ChangeColorHero(hero[markI].unitName) + " 发动了 "+ ChangeColorSkill(hero[markI].skillName) +"，对自身叠加了1层魔法屏障。\n");
                    // Each cast adds one shield layer. Enemy attacks and Explode each use up one
                    // layer per hit they block.
                    hero[markI].shield += 1;
                }
                // --弓箭类--
                if(hero[markI].type == UnitConfig.Type.Bow)
                {
                    // The opening of the log line is written once, and each target then adds a
                    // clause to the same line.
                    AddText(ChangeColorHero(hero[markI].unitName) + " 发动了 "+ ChangeColorSkill(hero[markI].skillName));
                    // Bow has no break, so every living enemy takes atk divided by its own def.
                    for(int j=0;j<8;j++) 
                    if(enemy[j].man>0){
                        dmg = hero[markI].atk / enemy[j].def;
                        dmg = Mathf.Min(dmg, enemy[j].man);
                        AddText("，有 " + dmg + " 个" + ChangeColorEnemy(enemy[j].unitName) + "阵亡");
                        ReduceMan(enemy[j], dmg);
                        if(enemy[j].man <= 0){
                            AddText("(小队全灭)");
                            OnDoingBattle?.Invoke(enemy[j], ActionType.Dead);
                            
                        }
                    }
                    AddText("。\n");
                }
                // --火法类--
                if(hero[markI].type == UnitConfig.Type.Fire)
                {
                    for(int j=0;j<8;j++) if(enemy[j].man>0){
                        dmg = hero[markI].atk / enemy[j].mad;
                        dmg = Mathf.Min(dmg, enemy[j].man);
                        AddText(ChangeColorHero(hero[markI].unitName) + " 发动了 "+ ChangeColorSkill(hero[markI].skillName) +"，有 " + dmg + " 个" + ChangeColorEnemy(enemy[j].unitName) + "阵亡。\n");
                        ReduceMan(enemy[j], dmg);
                        if(enemy[j].man <= 0){
                            AddText(ChangeColorEnemy(enemy[j].unitName) + " 小队被全灭了。\n");
                            OnDoingBattle?.Invoke(enemy[j], ActionType.Dead);
                        }
                        // 如果该单位没有死亡
                        if(enemy[j].man > 0){
                            // Only a survivor gains burn, and the full atk is added to any burn it
                            // already has.
                            enemy[j].dot += hero[markI].atk;
                            AddText( ChangeColorEnemy(enemy[j].unitName) + " 被叠加了 " + hero[markI].atk +" 燃烧效果。\n");
                        }
                        break;
                    }
                }
                // --冰法类--
                if(hero[markI].type == UnitConfig.Type.Ice)
                {
                    // Ice deals magic damage to the first living enemy. If that squad is wiped
                    // out, no freeze is applied.
                    for(int j=0;j<8;j++) if(enemy[j].man>0){
                        // 计算冰法对应伤害
                        dmg = hero[markI].atk / enemy[j].mad;
                        dmg = Mathf.Min(dmg, enemy[j].man);
                        AddText(ChangeColorHero(hero[markI].unitName) + " 发动了 "+ ChangeColorSkill(hero[markI].skillName) +"，有 " + dmg + " 个" + ChangeColorEnemy(enemy[j].unitName) + "阵亡。\n");
                        ReduceMan(enemy[j], dmg);
                        // 被攻击死亡时，输出死亡语句，停止查找
                        if(enemy[j].man <= 0){
                            AddText(ChangeColorEnemy(enemy[j].unitName) + " 小队被全灭了。\n");
                            OnDoingBattle?.Invoke(enemy[j], ActionType.Dead);
                            break;
                        }
                        // 没有死亡时。当目标魔法防御小于冰法伤害时，额外提供2s冰封效果
                        if(enemy[j].mad < hero[markI].atk && enemy[j].freeze == 0){
                        // Freeze applies only when the target's mad is below the caster's atk and
                        // it is not already frozen. A value of 2 costs the target its next turn;
                        // see Action.
                        enemy[j].freeze = 2;
                        AddText(ChangeColorEnemy(enemy[j].unitName) + " 小队被冰封了。\n");
                        }
                        break;
                    }
                }
                // --电法类--
                if(hero[markI].type == UnitConfig.Type.Thunder)
                {
                    // Thunder deals magic damage to the first living enemy, and a survivor loses a
                    // fifth of its def.
                    for(int j=0;j<8;j++) if(enemy[j].man>0){
                        // 计算电法对应伤害
                        dmg = hero[markI].atk / enemy[j].mad;
                        dmg = Mathf.Min(dmg, enemy[j].man);
                        AddText(ChangeColorHero(hero[markI].unitName) + " 发动了 "+ ChangeColorSkill(hero[markI].skillName) +"，有 " + dmg + " 个" + ChangeColorEnemy(enemy[j].unitName) + "阵亡。\n");
                        ReduceMan(enemy[j], dmg);
                        // 被攻击死亡时，输出死亡语句，停止查找
                        if(enemy[j].man <= 0){
                            AddText(ChangeColorEnemy(enemy[j].unitName) + " 小队被全灭了。\n");
                            OnDoingBattle?.Invoke(enemy[j], ActionType.Dead);
                            break;
                        }
                        // 没有死亡时。减少20%物理防御。
                        AddText(ChangeColorEnemy(enemy[j].unitName) + " 减少 " + (int)(enemy[j].def*0.2) + " 物理防御力。\n");
                        // The cast to int truncates. For example, def 12 gives 2.4, so 2 is
                        // removed and def becomes 10. A def below 5 loses nothing.
                        enemy[j].def -= (int)(enemy[j].def*0.2);
                        break;
                    }
                }

                // This runs for every hero skill, including types that match no branch.
                AddText("\n");
                // 行动结束
                hero[markI].isEnd = true;
            }
            
            // 敌方
            if(markCamp == UnitConfig.Camp.Enemy){
                // --自爆小怪--
                if(enemy[markI].type == UnitConfig.Type.Explode){
                    // The bomber removes itself first, so its own slot is skipped by the loop that
                    // hits its allies.
                    AddText(ChangeColorEnemy(enemy[markI].unitName) + " 发动了 " + ChangeColorSkill(enemy[markI].skillName) + "(小队全灭)");
                    enemy[markI].man = 0;
                    OnDoingBattle?.Invoke(enemy[markI], ActionType.Dead);
                    // 寻找存活目标进行伤害计算
                    for(int j=0;j<8;j++) if(hero[j].man > 0){
                        // A shield blocks the blast for that hero only. continue moves the blast
                        // on to the remaining heroes.
                        if(hero[j].shield > 0){
                            AddText("，" + ChangeColorHero(hero[j].unitName) + "受到魔法屏障保护，");
                            hero[j].shield--;
                            // 用break会停止查看剩下是否有活人
                            continue;
                        }
                        // 进行自爆伤害
                        dmg = enemy[markI].atk / hero[j].def;
                        // Blast damage is always physical: atk divided by the target's def, capped
                        // at its men.
                        dmg = Mathf.Min(dmg, hero[j].man);
                        AddText("，有 " + dmg + " 个" + ChangeColorHero(hero[j].unitName) + "阵亡");
                        ReduceMan(hero[j], dmg);
                        if(hero[j].man <= 0){
                            AddText("(小队全灭)");
                            OnDoingBattle?.Invoke(hero[j], ActionType.Dead);
                        }
                    }
                    // 一起仍的显示
                    for(int j=0;j<8;j++) if(enemy[j].man > 0){
                        // The same blast also hits every living enemy squad with the same formula.
                        dmg = enemy[markI].atk / enemy[j].def;
                        dmg = Mathf.Min(dmg, enemy[j].man);
                        AddText("，有 " + dmg + " 个" + ChangeColorEnemy(enemy[j].unitName) + "阵亡");
                        ReduceMan(enemy[j], dmg);
                        if(enemy[j].man <= 0){
                            AddText("(小队全灭)");
                            OnDoingBattle?.Invoke(enemy[j], ActionType.Dead);
                        }
                    }
                    AddText("。\n");
                }
                // --集体Buff类--
                if(enemy[markI].type == UnitConfig.Type.Mobu || enemy[markI].type==UnitConfig.Type.Boss)
                {
                    // *执行到这里表示小队还活着的。
                    // 自身攻击力提升50%。
                    AddText(ChangeColorEnemy(enemy[markI].unitName)  + " 发动了 " + ChangeColorSkill(enemy[markI].skillName) + "，提升了 " + (int)(enemy[markI].atk*0.5) + " 攻击力。\n");
                    // Attack grows by half of its current value, truncated, on every cast. For
                    // example, 30 becomes 45, and then 67.
                    enemy[markI].atk += (int)(enemy[markI].atk*0.5);
                }

                // Enemy skill types with no branch still end the turn here.
                AddText("\n");
                // 行动结束
                enemy[markI].isEnd = true;
            }
        }
    }
}
