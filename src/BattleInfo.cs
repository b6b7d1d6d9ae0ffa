/*
 * Fills the pre-battle panel. SetEnemyGroup stores the enemy group, takes the player's units
 * ordered by UnitManager.SortUnits together with the group's units, shows the panel and calls
 * UpdateUi. UpdateUi fills one mini info slot per unit and enables the start button only when the
 * player's units hold at least one soldier. StartBattle passes the same group to BattleWindow and
 * then closes this panel.
 */
using System.Collections.Generic;
using Manager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     战斗详情界面
/// </summary>
public class BattleInfo : MonoBehaviour
{
    public GameObject[] herosGos;
    public GameObject[] enemyGos;
    public EnemyGroup enemyGroup;

    /// <summary>
    ///     英雄数据，以长度来限制英雄展示
    /// </summary>
    public Unit[] heros;

    /// <summary>
    ///     敌人数据，以长度来限制敌人展示
    /// </summary>
    public Unit[] enemys;

    /// <summary>
    /// Slot number of each shown unit and the slot object for each number; both are emptied and
    /// rebuilt on every UpdateUi.
    /// </summary>
    private Dictionary<Unit, int> _unitNo;
    private Dictionary<int, GameObject> _noToGo;
    private int _tmpNo;

    public Button startBattleButton;
    public Button cancelButton;
    public Text startButtonText;


    public static BattleInfo Instance;

    // Start is called before the first frame update
    private void Start()
    {
        Instance = this;
        startBattleButton.onClick.AddListener(StartBattle);
        cancelButton.onClick.AddListener(Close);
        gameObject.SetActive(false);
        _unitNo = new Dictionary<Unit, int>();
        _noToGo = new Dictionary<int, GameObject>();
    }

    /// <summary>
    ///     在WorldTile中执行
    /// </summary>
    public void SetEnemyGroup(EnemyGroup eg)
    {
        enemyGroup = eg;
        heros = UnitManager.SortUnits(UnitManager.Instance.myUnits);
        enemys = enemyGroup.units;
        gameObject.SetActive(true);
        UpdateUi();
    }

    /// <summary>
    ///     更新这个界面的展示，加载英雄信息和敌人信息到这个界面上
    /// </summary>
    public void UpdateUi()
    {
        // The counter runs across both UpdateUnit calls, so heroes take numbers 0..n-1 and enemies
        // continue from n; a hidden slot still consumes its number.
        _tmpNo = 0;
        _unitNo.Clear();
        _noToGo.Clear();
        UpdateUnit(herosGos, heros);
        UpdateUnit(enemyGos, enemys);
        // 总兵数是0时，不可以战斗
        var totalMan = 0;
        // Counts only the first unitCount entries of myUnits, not the sorted heros array.
        for (var i = 0; i < UnitManager.Instance.unitCount; i++)
        {
            totalMan += UnitManager.Instance.myUnits[i].man;
        }

        if (totalMan > 0)
        {
            startBattleButton.interactable = true;
            startButtonText.text = "开始战斗";
        }
        else
        {
            startBattleButton.interactable = false;
            startButtonText.text = "战士数量不足";
        }
    }

    private void UpdateUnit(GameObject[] gos, Unit[] units)
    {
        // gos needs at least as many slots as units, and each unit may appear only once, since
        // Dictionary.Add throws on a repeated key.
        var order = 0;
        foreach (var item in units)
        {
            if (item && item.man > 0)
            {
                item.UpdateStatus();
                gos[order].GetComponent<UnitInfoMini>().unit = item;
                gos[order].SetActive(true);
                // 刷新展示
                gos[order].GetComponent<UnitInfoMini>().UpdateUi();
                // 场上展示的单位顺序对应的真实的单位（item（每一个科技等级不同的兵就是一种兵，作为一个数据存在））
                _unitNo.Add(item, _tmpNo);
                _noToGo.Add(_tmpNo, gos[order]);
            }
            else
            {
                gos[order].SetActive(false);
            }

            _tmpNo++;
            order++;
        }
    }

    public void StartBattle()
    {
        Debug.Log($"开始与{enemyGroup}的战斗！");
        BattleWindow.Instance.SetBattle(enemyGroup);
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
