/*
 * Shows the top bar of totals: stock and per-second gain for food, make and mana, the tech stock,
 * and squad and head counts, all read from ResManager and UnitManager. UpdateUi redraws every
 * field whenever ResManager reports an update, an upgrade button finishes an upgrade or a Tech
 * upgrades. The Open methods show the shared resource list window preset to one category, or the
 * tech window.
 */
using UnityEngine;
using UnityEngine.UI;
using Config;

public class TopBar : MonoBehaviour
{
    public GameObject ResListWindow;
    public Text foodStock;
    public Text foodVariety;
    public Text makeStock;
    public Text makeVariety;
    public Text manaStock;
    public Text manaVariety;
    public Text techStock;
    public GameObject techWindow;
    public Text unitTeam;
    public Text unitMan;


    public string currentStr = "";
    public static TopBar Instance;
    // Start is called before the first frame update
    void Start()
    {
        // Start only subscribes and does not call UpdateUi, so until the first event the text
        // fields keep whatever they already hold.
        Manager.ResManager.OnUpdated += UpdateUi;
        UpgradeButton.OnUpgraded += () => {
            UpdateUi();
        };
        Tech.OnUpgraded += (TechConfig.Type type) => {
            UpdateUi();
        };
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OpenFoodWindow()
    {
        ResListWindow.SetActive(true);
        // The toggle is switched on without firing its listeners, and ShowList is then called
        // directly, so the list for this category is built once.
        ResListInfo.Instance.foodToggle.SetIsOnWithoutNotify(true);
        ResListInfo.Instance.ShowList(ResListInfo.Instance.foodToggle, ResListInfo.Instance.foodList);
    }

    public void OpenMakeWindow()
    {
        ResListWindow.SetActive(true);
        ResListInfo.Instance.makeToggle.SetIsOnWithoutNotify(true);
        ResListInfo.Instance.ShowList(ResListInfo.Instance.makeToggle, ResListInfo.Instance.makeList);
    }

    public void OpenManaWindow()
    {
        ResListWindow.SetActive(true);
        ResListInfo.Instance.manaToggle.SetIsOnWithoutNotify(true);
        ResListInfo.Instance.ShowList(ResListInfo.Instance.manaToggle, ResListInfo.Instance.manaList);
    }

    public void OpenTechWindow()
    {
        techWindow.SetActive(true);
        Manager.SoundManager.Instance.PlaySound(Manager.SoundManager.SoundType.Button);
    }

    public void OpenUnitWindow()
    {
        ResListWindow.SetActive(true);
        ResListInfo.Instance.unitToggle.SetIsOnWithoutNotify(true);
        ResListInfo.Instance.ShowList(ResListInfo.Instance.unitToggle, ResListInfo.Instance.unitList);
    }

    public void UpdateUi()
    {
        foodStock.text = DigitsConfig.Instance.ShowSFloat(Manager.ResManager.basicRes[ResConfig.BasicType.Food]);
        foodVariety.text = DigitsConfig.Instance.ShowSFloat(Manager.ResManager.generateBasicRes[ResConfig.BasicType.Food]) + "/s";
        makeStock.text = DigitsConfig.Instance.ShowSFloat(Manager.ResManager.basicRes[ResConfig.BasicType.Make]);
        makeVariety.text = DigitsConfig.Instance.ShowSFloat(Manager.ResManager.generateBasicRes[ResConfig.BasicType.Make]) + "/s";
        manaStock.text = DigitsConfig.Instance.ShowSFloat(Manager.ResManager.basicRes[ResConfig.BasicType.Mana]);
        manaVariety.text = DigitsConfig.Instance.ShowSFloat(Manager.ResManager.generateBasicRes[ResConfig.BasicType.Mana]) + "/s";
        techStock.text = DigitsConfig.Instance.ShowSFloat(Manager.ResManager.tech);
        unitTeam.text = Manager.UnitManager.Instance.unitCount + "小队";
        int maxMan = 0;
        int man = 0;
        // Sums current and maximum men over the first unitCount slots and skips empty slots. With
        // units at 8/10 and 5/10 the label reads 13 / 20.
        for (int i = 0; i < Manager.UnitManager.Instance.unitCount; i++)
        {
            if(Manager.UnitManager.Instance.myUnits[i] != null)
            {
                maxMan += Manager.UnitManager.Instance.myUnits[i].maxMan;
                man += Manager.UnitManager.Instance.myUnits[i].man;
            }
        }
        unitMan.text = man + " / " + maxMan;
    }
}
