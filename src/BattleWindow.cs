/*
 * Shows a running battle. SetBattle records the enemy group, lays out both sides' portraits and
 * then asks BattleManager to start the fight with the player's units and the group's units. While
 * the fight runs, BattleManager's action event updates the acting unit's portrait through the
 * unit-to-slot maps built at layout time. Win and Lose show a result mark and set which hint, if
 * any, Quit opens once the battle-end event has revealed the quit button. The marks are hidden
 * again on every enable.
 */
using System.Collections.Generic;
using Manager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
///     战斗界面
/// </summary>
public class BattleWindow : MonoBehaviour
{
    public BattleManager battleManager;
    public GameObject[] herosGos;
    public GameObject[] enemyGos;
    [Header("胜利GameObject")] public GameObject winGo;
    [Header("失败GameObject")] public GameObject loseGo;

    [Header("/当前正在对战的敌人/")]
    public EnemyGroup currentEnemyGroup;

    private Dictionary<Unit, int> _unitNo;
    private Dictionary<int, GameObject> _noToGo;
    private int _tmpNo;
    /// <summary>
    /// Hint to show on quit: 0 none, 1 next-map hint, 2 last-map hint.
    /// </summary>
    private int _showHintWindow;

    public Button quitButton;

    public static BattleWindow Instance;

    // Start is called before the first frame update
    private void Start()
    {
        battleManager.OnBattleEnd += ShowQuitButton;
        quitButton.onClick.AddListener(Quit);
        battleManager.OnDoingBattle += UpdateUnitImage;
        gameObject.SetActive(false);
        Instance = this;
        _unitNo = new Dictionary<Unit, int>();
        _noToGo = new Dictionary<int, GameObject>();
        // Win and Lose come from static BattleManager events, while battle end and per-action
        // updates come from the assigned instance.
        BattleManager.OnWin += Win;
        BattleManager.OnLose += Lose;
        loseGo.GetComponent<Button>().onClick.AddListener(CloseMark);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnEnable()
    {
        CloseMark();
    }

    public void SetBattle(EnemyGroup enemyGroup)
    {
        currentEnemyGroup = enemyGroup;
        gameObject.SetActive(true);
        UpdateUi();
        // Layout comes first so _unitNo holds every shown unit before the battle can report
        // actions on them.
        battleManager.StartBattle(UnitManager.Instance.myUnits, currentEnemyGroup.units);
    }

    /// <summary>
    ///     UI展示
    /// </summary>
    private void UpdateUi()
    {
        _tmpNo = 0;
        _unitNo.Clear();
        _noToGo.Clear();
        UpdateUnitImage(herosGos, UnitManager.Instance.myUnits);
        UpdateUnitImage(enemyGos, currentEnemyGroup.units);
        quitButton.gameObject.SetActive(false);
    }

    /// <summary>
    ///     其实，英雄实际上不需要数据，只需要展示UI
    /// </summary>
    /// <param name="gos"></param>
    /// <param name="units"></param>
    private void UpdateUnitImage(GameObject[] gos, Unit[] units)
    {
        // _tmpNo keeps counting from the heroes into the enemies, giving every unit in both arrays
        // a distinct number; gos must be at least as long as units.
        var order = 0;
        foreach (var item in units)
        {
            if (item && item.man > 0)
            {
                gos[order].SetActive(true);
                gos[order].GetComponent<Image>().sprite = item.spriteImage;
                ChangeText(gos[order], item);
                gos[order].GetComponent<Image>().enabled = true;
                gos[order].transform.GetChild(0).GetComponent<Image>().enabled = true;
                // 这个的目的是因为展示顺序可能不是按照战斗的顺序的
                // 所以需要获得战斗的顺序，才能更改UI
                _unitNo.Add(item, _tmpNo);
                _noToGo.Add(_tmpNo, gos[order]); // _noToGo：场上码-展示图像
            }
            else
            {
                gos[order].SetActive(false);
            }

            _tmpNo++;
            order++;
        }
    }

    /// <summary>
    ///     修改UI，及时更改实时信息
    /// </summary>
    /// <param name="go"></param>
    /// <param name="unit"></param>
    private void ChangeText(GameObject go, Unit unit)
    {
        go.GetComponentInChildren<Text>().text = unit.unitName + " Lv." + unit.lv + "\n";
        // Below a quarter strength the soldier count is drawn red: 2 of 10 gives 0.2 and turns
        // red, while 3 of 10 gives 0.3 and stays plain. With maxMan zero the float division yields
        // NaN or infinity, so no red is used.
        if (unit.man * 1f / unit.maxMan < 0.25f)
        {
            // 兵不够的警告
            var text = go.GetComponentInChildren<Text>();
            text.text += "<color=#FF6E6E>" + unit.man + "</color> / " + unit.maxMan;
        }
        else
        {
            var text = go.GetComponentInChildren<Text>();
            text.text += unit.man + " / " + unit.maxMan;
        }
    }

    /// <summary>
    /// Handler for BattleManager.OnDoingBattle; only units laid out with soldiers have entries in
    /// _unitNo, and other action types change nothing.
    /// </summary>
    private void UpdateUnitImage(Unit unit, BattleManager.ActionType actionType) // 单位，动作
    {
        switch (actionType)
        {
            case BattleManager.ActionType.Dead:
                // 在哪个位置信息，就会去修改对应_noToGo的位置的信息
                _noToGo[_unitNo[unit]].SetActive(false);
                break;
            case BattleManager.ActionType.Injured:
                ChangeText(_noToGo[_unitNo[unit]], unit);
                break;
        }
    }

    private void ShowQuitButton()
    {
        quitButton.gameObject.SetActive(true);
    }

    private void Quit()
    {
        gameObject.SetActive(false);
        switch (_showHintWindow)
        {
            case 0:
                break;
            case 1:
                // 更新下一张地图的提示
                HintWindow.Instance.ShowWinHintWindow(MapManager.Instance.GetNextMap().mapName);
                break;
            case 2:
                HintWindow.Instance.ShowLastHintWindow();
                break;
        }
    }

    private void Win()
    {
        // Rewards are copied into locals before Dead() runs, and SetReward receives them together
        // with a fixed risk of 2.
        var food = currentEnemyGroup.rewardFood;
        var make = currentEnemyGroup.rewardMake;
        var mana = currentEnemyGroup.rewardMana;
        var risk = 2; // 基础风险值
        currentEnemyGroup.Dead();

        // Only a boss win leads to a hint: the last map yields 2, and any other map yields 1.
        if (currentEnemyGroup.isBoss)
        {
            // 如果是Boss，就判断是不是最后一张地图了
            if (MapManager.Instance.IsLastMap())
            {
                // 如果是最后一张地图
                _showHintWindow = 2;
            }
            else
            {
                // 如果不是最后一张地图
                _showHintWindow = 1;
            }
        }
        else
        {
            _showHintWindow = 0;
        }

        winGo.gameObject.SetActive(true);
        BattleRewardManager.Instance.SetReward(food, make, mana, risk);
    }

    private void Lose()
    {
        // A loss shows no hint on quit, whatever an earlier boss win set.
        _showHintWindow = 0;
        loseGo.gameObject.SetActive(true);
    }

    public void CloseMark()
    {
        winGo.gameObject.SetActive(false);
        loseGo.gameObject.SetActive(false);
    }
}
