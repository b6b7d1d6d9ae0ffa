/*
 * Drives the resource list panel. Four toggles pick which of four lists (food, make, mana, units)
 * is visible. UpdateUi rewrites the header texts with the stock and per-second rate of each basic
 * resource and the unit totals from UnitManager. Instance is set in Awake. The toggle listeners,
 * close button and ResManager.OnUpdated subscription are added in Start.
 */
using Config;
using Manager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 资源界面资源信息
/// </summary>
public class ResListInfo : MonoBehaviour
{
    //切换列表的按钮们
    public Toggle foodToggle;

    public Toggle makeToggle;
    public Toggle manaToggle;
    public Toggle unitToggle;

    //列表们
    public GameObject foodList;
    public GameObject makeList;
    public GameObject manaList;
    public GameObject unitList;

    //明细列表的头部目录
    public Text foodStock;
    public Text foodVariety;
    public Text makeStock;
    public Text makeVariety;
    public Text manaStock;
    public Text manaVariety;

    public Text unitTeam;
    public Text unitMan;

    //按钮
    public Button cancelButton;

    public static ResListInfo Instance;

    // Start is called before the first frame update
    private void Start()
    {
        ResManager.OnUpdated += UpdateUi;

        // onValueChanged fires on both switch-on and switch-off, passing the new value; the
        // lambdas drop it and let ShowList read toggle.isOn instead.
        foodToggle.onValueChanged.AddListener(_ =>
        {
            ShowList(foodToggle, foodList);
        });
        makeToggle.onValueChanged.AddListener(_ =>
        {
            ShowList(makeToggle, makeList);
        });
        manaToggle.onValueChanged.AddListener(_ =>
        {
            ShowList(manaToggle, manaList);
        });
        unitToggle.onValueChanged.AddListener(_ =>
        {
            ShowList(unitToggle, unitList);
        });
        cancelButton.onClick.AddListener(Close);
    }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 展示列表
    /// </summary>
    public void ShowList(Toggle toggle, GameObject list)
    {
        // Returning on an off event means only the toggle that turned on acts, so a switch plays
        // one sound and leaves exactly its own list active.
        if (!toggle.isOn)
        {
            return;
        }

        SoundManager.Instance.PlaySound(SoundManager.SoundType.Button);
        // The panel itself is activated here, so turning a toggle on opens it even when it was
        // closed.
        gameObject.SetActive(true);
        foodList.SetActive(false);
        makeList.SetActive(false);
        manaList.SetActive(false);
        unitList.SetActive(false);
        list.SetActive(true);
    }

    /// <summary>
    /// 关闭列表
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }

/// <summary>
/// 更新显示
/// </summary>
    public void UpdateUi()
    {
        // Stock pairs the configured resource name with the current amount from basicRes, and the
        // variety line below shows the generation rate per second.
        foodStock.text =
            ResConfig.Instance.basicResDict[ResConfig.BasicType.Food].basicResName
            + ": "
            + DigitsConfig.Instance.ShowSFloat(ResManager.basicRes[ResConfig.BasicType.Food]);

        foodVariety.text =
            DigitsConfig.Instance.ShowSFloat(ResManager.generateBasicRes[ResConfig.BasicType.Food]) + "/s";

        makeStock.text =
            ResConfig.Instance.basicResDict[ResConfig.BasicType.Make].basicResName
            + ": "
            + DigitsConfig.Instance.ShowSFloat(ResManager.basicRes[ResConfig.BasicType.Make]);

        makeVariety.text =
            DigitsConfig.Instance.ShowSFloat(ResManager.generateBasicRes[ResConfig.BasicType.Make]) + "/s";

        manaStock.text =
            ResConfig.Instance.basicResDict[ResConfig.BasicType.Mana].basicResName
            + ": "
            + DigitsConfig.Instance.ShowSFloat(ResManager.basicRes[ResConfig.BasicType.Mana]);

        manaVariety.text =
            DigitsConfig.Instance.ShowSFloat(ResManager.generateBasicRes[ResConfig.BasicType.Mana]) + "/s";

        unitTeam.text = "小队数：" + UnitManager.Instance.unitCount;

        var needMan = 0;
        var manSum  = 0;

        // Sums current men and capacity over the first unitCount entries of myUnits; units at 3/5
        // and 4/6 give the text 7 / 11.
        for (var i = 0; i < UnitManager.Instance.unitCount; i++)
        {
            needMan += UnitManager.Instance.myUnits[i].maxMan;
            manSum  += UnitManager.Instance.myUnits[i].man;
        }

        unitMan.text = "总人数：" + manSum + " / " + needMan;
    }
}
