/*
 * Fills the resource banner with one row for each basic resource (Food, Make, Mana) and one for
 * purchased tiles. Each row shows progress toward the current level's requirement, the current and
 * next tech values from ResetManager, and an estimated time. UpdateUi reads totals and rates from
 * ResManager and TileManager and rewrites every field in one pass. It runs whenever
 * ResManager.OnUpdated fires after Start subscribes, and it is public so a containing window can
 * refresh it directly.
 */
using Config;
using Manager;
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
/// 资源界面基础物资类型横幅信息
/// </summary>
public class ResGrandTotalInfo : MonoBehaviour
{
    //进度条
    public Scrollbar foodBar;
    public Scrollbar makeBar;
    public Scrollbar manaBar;
    public Scrollbar tileBar;

    //放大倍率
    public Text magnificationFood;

    public Text magnificationMake;
    public Text magnificationMana;
    public Text magnificationTile;

    //科技转化
    public Text currentFoodTech;

    public Text currentMakeTech;
    public Text currentManaTech;
    public Text currentTileTech;

    public Text nextFoodTech;
    public Text nextMakeTech;
    public Text nextManaTech;
    public Text nextTileTech;

    //预计时间
    public Text timeFood;

    public Text timeMake;
    public Text timeMana;
    public Text timeTile;

    // Start is called before the first frame update
    private void Start()
    {
        // Subscribing in Start means nothing is drawn until the first OnUpdated or an outside call
        // to UpdateUi.
        ResManager.OnUpdated += UpdateUi;
    }

    private void OnDestroy()
    {
        ResManager.OnUpdated -= UpdateUi;
    }

    // Update is called once per frame
    private void Update()
    {
    }

/// <summary>
/// 更新显示
/// </summary>
    public void UpdateUi()
    {
        ResConfig.BasicType type;

        type = ResConfig.BasicType.Food;
        var doneFood = ResetManager.GetCurrentLevelDoneByBasicRes(type);
        var needFood = ResetManager.GetCurrentLevelNeedByBasicRes(type);
        // The bar measures progress within the current level, not from zero: with done 100, need
        // 300 and a total of 200, size is (200 - 100) / (300 - 100) = 0.5.
        foodBar.size = ((ResManager.TotalBasicRes[type] - doneFood) / (needFood - doneFood)).Num;
        // The text shows the overall total against the level's need, while the bar above uses only
        // the span between done and need.
        magnificationFood.text = DigitsConfig.Instance.ShowSFloat(ResManager.TotalBasicRes[type])
                                 + " / " + DigitsConfig.Instance.ShowSFloat(needFood);
        currentFoodTech.text = DigitsConfig.Instance.ShowSFloat(ResetManager.GetCurrentTechByBasicRes(type));
        nextFoodTech.text = DigitsConfig.Instance.ShowSFloat(ResetManager.GetNextTechByBasicRes(type));
        // The timer is given the per-second generation rate and the amount still missing, need
        // minus total.
        timeFood.text = SFloat.GetTimer(ResManager.generateBasicRes[type], needFood - ResManager.TotalBasicRes[type]);

        type = ResConfig.BasicType.Make;
        var doneMake = ResetManager.GetCurrentLevelDoneByBasicRes(type);
        var needMake = ResetManager.GetCurrentLevelNeedByBasicRes(type);
        makeBar.size = ((ResManager.TotalBasicRes[type] - doneMake) / (needMake - doneMake)).Num;
        magnificationMake.text = DigitsConfig.Instance.ShowSFloat(ResManager.TotalBasicRes[type])
                                 + " / " + DigitsConfig.Instance.ShowSFloat(needMake);
        currentMakeTech.text = DigitsConfig.Instance.ShowSFloat(ResetManager.GetCurrentTechByBasicRes(type));
        nextMakeTech.text = DigitsConfig.Instance.ShowSFloat(ResetManager.GetNextTechByBasicRes(type));
        timeMake.text = SFloat.GetTimer(ResManager.generateBasicRes[type], needMake - ResManager.TotalBasicRes[type]);

        type = ResConfig.BasicType.Mana;
        var doneMana = ResetManager.GetCurrentLevelDoneByBasicRes(type);
        var needMana = ResetManager.GetCurrentLevelNeedByBasicRes(type);
        manaBar.size = ((ResManager.TotalBasicRes[type] - doneMana) / (needMana - doneMana)).Num;
        magnificationMana.text = DigitsConfig.Instance.ShowSFloat(ResManager.TotalBasicRes[type])
                                 + " / " + DigitsConfig.Instance.ShowSFloat(needMana);
        currentManaTech.text = DigitsConfig.Instance.ShowSFloat(ResetManager.GetCurrentTechByBasicRes(type));
        nextManaTech.text = DigitsConfig.Instance.ShowSFloat(ResetManager.GetNextTechByBasicRes(type));
        timeMana.text = SFloat.GetTimer(ResManager.generateBasicRes[type], needMana - ResManager.TotalBasicRes[type]);

        var doneTile = ResetManager.GetCurrentLevelDoneByTile();
        var needTile = ResetManager.GetCurrentLevelNeedByTile();
        // Purchased and required tiles are integers, so the divisor is cast to float to keep the
        // division fractional: with done 10, need 30 and 15 purchased, size is 5 / 20 = 0.25.
        tileBar.size = (TileManager.Instance.purchasedGround - doneTile) / (float) (needTile - doneTile);
        magnificationTile.text = TileManager.Instance.purchasedGround + " / " + needTile;
        currentTileTech.text = DigitsConfig.Instance.ShowSFloat(ResetManager.GetCurrentTechByTile());
        nextTileTech.text = DigitsConfig.Instance.ShowSFloat(ResetManager.GetNextTechByTile());
        // No timer is computed for tiles; the field is just cleared.
        timeTile.text = "";
    }
}
