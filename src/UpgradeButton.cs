/*
 * Drives one building's upgrade button for a chosen number of levels. SetButton stores the
 * building and level count, then draws the costs, tier progress bar, output gain and level range.
 * Each ResManager update redraws the button and refreshes whether it can be clicked. A click
 * charges the costs, raises the level and broadcasts OnUpgraded. A second cost is ignored wherever
 * costType2 is Tech.
 */
using UnityEngine;
using UnityEngine.UI;
using Config;
using UnityEngine.Events;

public class UpgradeButton : MonoBehaviour
{
    public Scrollbar upgradeBar;
    public Text upgradeBarText;

    public Text cost1Text;
    public Text cost2Text;
    public Image cost1Icon;
    public Image cost2Icon;
    public Image outputIcon;

    public Text upgradeSpeed;
    public Text upgradeLevel;
    public int upgradeLv = 0;

    public GameObject outputResArea;

    [Header("/当前建筑/")]
    public Building building;
    [Header("/是否可升级/")]
    public bool canUpgrade;
    /// <summary>
    /// Raised after each upgrade; TopBar and UpgradeMenu redraw on it.
    /// </summary>
    public static UnityAction OnUpgraded;

    // Start is called before the first frame update
    void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(Upgrade);
        Manager.ResManager.OnUpdated += UpdateUi;
    }

    private void OnDestroy()
    {
        Manager.ResManager.OnUpdated -= UpdateUi;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void SetUpgradeLv(int lv)
    {
        upgradeLv = lv;
    }

    private void SetBuilding(Building tBuilding)
    {
        building = tBuilding;
    }

    public void SetButton(Building tBuilding, int lv)
    {
        //设置当前建筑
        SetBuilding(tBuilding);

        //设置当前升级倍率
        SetUpgradeLv(lv);

        UpdateUi();
    }

    void UpdateUi()
    {
        // Nothing is drawn with no building or for a buff building, and the button's interactable
        // state is then left as it was.
        if (
            !building
            || building
                && building.BuffBuilding
            )
        {
            return;
        }
        UpdateScrollBar();
        // Costs cover the whole span from the current level to current plus upgradeLv, so level 12
        // with upgradeLv 3 prices levels 12 to 15.
        Utils.SFloat cost1 = building.GetUpgradeCost1(building.lv, building.lv + upgradeLv);
        cost1Text.text = DigitsConfig.Instance.ShowSFloat(cost1);
        cost1Icon.sprite = ResConfig.Instance.basicResDict[building.costType1].spriteImage;

        // The text is cleared first, so it stays empty and is hidden below when the second cost is
        // Tech or not above zero.
        cost2Text.text = "";
        if (building.costType2 != ResConfig.BasicType.Tech
            )
        {
            Utils.SFloat cost2 = building.GetUpgradeCost2(building.lv, building.lv + upgradeLv);
            if (Utils.SFloat.CompareTo(cost2, Utils.SFloat.Zero) > 0)
            {
                cost2Text.text = DigitsConfig.Instance.ShowSFloat(cost2);
                cost2Icon.sprite = ResConfig.Instance.basicResDict[building.costType2].spriteImage;
            }
        }
        if (cost2Text.text == "")
        {
            cost2Text.gameObject.SetActive(false);
        } else
        {
            cost2Text.gameObject.SetActive(true);
        }

        if (building.buildingTag != BuildingConfig.Tag.Unit)
        {
            outputResArea.SetActive(true);
            // Shows how much the maximum output rises, not the new total.
            Utils.SFloat f = building.GetOutputMax(building.lv + upgradeLv) - building.GetOutputMax(building.lv);
            upgradeSpeed.text = "+" + DigitsConfig.Instance.ShowSFloat(f) + "/s";
            outputIcon.sprite = building.spriteImage;
        } else
        {
            outputResArea.SetActive(false);
        }        

        upgradeLevel.text = building.lv + " -> " + (building.lv + upgradeLv);
        UpdateCanUpgrade();
    }

    void UpdateCanUpgrade()
    {
        if (building == null)
        {
            return;
        }
        // The button is enabled only through CanUpgrade; the red tint marks which cost is short
        // but does not block clicks by itself.
        canUpgrade = building.CanUpgrade(upgradeLv);
        GetComponent<Button>().interactable = canUpgrade;
        if (!Manager.ResManager.IsEnough(building.costType1, building.GetUpgradeCost1(building.lv, building.lv + upgradeLv)))
        {
            cost1Text.color = new Color(0.9f, 0.3f, 0.3f);
        } else
        {
            cost1Text.color = Color.white;
        }

        if (building.costType2 != ResConfig.BasicType.Tech &&
            !Manager.ResManager.IsEnough(building.costType2, building.GetUpgradeCost2(building.lv, building.lv + upgradeLv))
            )
        {
            cost2Text.color = new Color(0.9f, 0.3f, 0.3f);
        } else
        {
            cost2Text.color = Color.white;
        }

    }

    void Upgrade()
    {
        // Costs are read before SetLv because they depend on building.lv; read afterwards, they
        // would price the span above the new level.
        Utils.SFloat cost1 = building.GetUpgradeCost1(building.lv, building.lv + upgradeLv);
        Utils.SFloat cost2 = Utils.SFloat.Zero;
        if(building.costType2 != ResConfig.BasicType.Tech
            )
        {
            cost2 = building.GetUpgradeCost2(building.lv, building.lv + upgradeLv);
        }

        building.SetLv(building.lv + upgradeLv);
        // Resources are not checked here; a click only arrives while UpdateCanUpgrade leaves the
        // button interactable.
        Manager.ResManager.ReduceBasicRes(building.costType1, cost1);
        if (building.costType2 != ResConfig.BasicType.Tech
            )
        {
            Manager.ResManager.ReduceBasicRes(building.costType2, cost2);
        }
        UpdateUi();
        OnUpgraded?.Invoke();
    }
    void UpdateScrollBar()
    {
        // The bar shows progress through the current buff tier: levels 0–9 over 10, 10–24 over 15,
        // then blocks of 25 below level 100 and blocks of 50 from 100 on. Level 17 gives (17 − 10)
        // / 15 ≈ 0.47, level 60 gives 10 / 25 = 0.4, and level 130 gives 30 / 50 = 0.6.
        int tmp = building.lv % 100;
        float tmpVal = 0;  
        if (tmp < 10 && building.lv < 100)
        {
            tmpVal = tmp / 10f;
        } else if (tmp < 25 && building.lv < 100)
        {
            tmpVal = (tmp % 25f - 10f) / 15f;
        } else if (building.lv < 100)
        {
            tmpVal = tmp % 25f / 25f;
        } else
        {
            tmpVal = tmp % 50f / 50f;
        }
        upgradeBar.size = tmpVal;
        if (building.buildingTag == Config.BuildingConfig.Tag.Unit)
        {
            upgradeBarText.text = "Lv " + Config.BuildingConfig.GetNextBuffLv(building.lv) + " 能力 × 1.5";
        } else
        {
            upgradeBarText.text = "Lv " + Config.BuildingConfig.GetNextBuffLv(building.lv) + " 产量 × 1.5";
        }
    }
}
