/*
 * Lets the player choose how many levels one upgrade click buys. changeButton cycles four modes:
 * one level, up to the next multiple of 10, up to the next buff level, or as many levels as
 * current resources pay for. Each mode writes its label onto changeButton and the resulting level
 * range into upgradeLevel.
 */
using UnityEngine;
using UnityEngine.UI;
using Config;

/// <summary>
/// Pairs a mode switch with mainButton. The number of levels is recomputed whenever the building is
/// set, the mode changes or an upgrade is done, then pushed to mainButton.
/// </summary>
public class UpgradeMenu : MonoBehaviour
{
    public UpgradeButton mainButton;
    public Button changeButton;

    public Building building;

    public Text upgradeLevel;

    public int currentUpgradeLv = 0;
    public UpgradeMode currentUpgradeMode = UpgradeMode.X1;

    public enum UpgradeMode
    {
        X1,
        To10,
        ToNext,
        ToMax
    }

    // Start is called before the first frame update
    void Start()
    {
        currentUpgradeMode = UpgradeMode.X1;

        currentUpgradeLv = 1;
        changeButton.onClick.AddListener(ChangeUpgradeMode);
        // Recomputes after every upgrade, so counts such as ToMax follow the new level and the
        // remaining resources.
        UpgradeButton.OnUpgraded += () => SetBuilding(building);

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetBuilding(Building tmpBuilding)
    {
        building = tmpBuilding;
        UpdateCurrentUpgradeLv();
        mainButton.SetButton(building, currentUpgradeLv);
    }

    public void UpdateCurrentUpgradeLv()
    {
        switch (currentUpgradeMode)
        {
            case UpgradeMode.X1:
                currentUpgradeLv = 1;
                changeButton.GetComponentInChildren<Text>().text = "升级倍率: 1";
                break;
            case UpgradeMode.To10:
                // Level 23 gives 7, reaching 30; a level already on a multiple of 10 gets a full
                // 10.
                currentUpgradeLv = 10 - (building.lv % 10);
                changeButton.GetComponentInChildren<Text>().text = "升级倍率: 10";
                break;
            case UpgradeMode.ToNext:
                // Targets the next buff level: 10 while below level 10, the next multiple of 25
                // below 100, then the next multiple of 50. Level 60 gives 25 − 10 = 15 (up to 75),
                // and level 130 gives 50 − 30 = 20 (up to 150).
                int tmpLv = building.lv;
                tmpLv %= 100;
                if (tmpLv < 10 && building.lv < 100)
                {
                    currentUpgradeLv = 10 - (tmpLv % 10);
                } else if (building.lv < 100)
                {
                    currentUpgradeLv = 25 - (tmpLv % 25);
                } else
                {
                    currentUpgradeLv = 50 - (tmpLv % 50);
                }
                changeButton.GetComponentInChildren<Text>().text = "升级倍率: 进阶";
                break;
            case UpgradeMode.ToMax:
                int tmpUpgradeLv = 0;
                bool canUpgrade = true;

                // Raises the count until the total price from lv to lv + count cannot be paid,
                // then steps back one. If 3 levels are affordable and 4 are not, the result is 3.
                // If even one level is unaffordable, the count stays at 1.
                while (canUpgrade)
                {
                    tmpUpgradeLv++;
                    Utils.SFloat cost1 = building.GetUpgradeCost1(building.lv, building.lv + tmpUpgradeLv);
                    if (!Manager.ResManager.IsEnough(building.costType1, cost1))
                    {
                        canUpgrade = false;
                    }
                    if (building.costType2 != ResConfig.BasicType.Tech
                        )
                    {
                        Utils.SFloat cost2 = building.GetUpgradeCost2(building.lv, building.lv + tmpUpgradeLv);
                        if (!Manager.ResManager.IsEnough(building.costType2, cost2))
                        {
                            canUpgrade = false;
                        }
                    }
                }
                if (tmpUpgradeLv > 1)
                {
                    tmpUpgradeLv--;
                }
                currentUpgradeLv = tmpUpgradeLv;
                changeButton.GetComponentInChildren<Text>().text = "升级倍率: 最大";
                break;
            default:
                Debug.LogError("升级按钮找不到该类型:" + currentUpgradeMode);
                break;
        }




        upgradeLevel.text = building.lv + " -> " + (building.lv + currentUpgradeLv);
    }

    public void ChangeUpgradeMode()
    {
        // Cycles X1, To10, ToNext, ToMax and back to X1, which relies on the enum values running 0
        // to 3 in order.
        int maxEnumIndex = System.Enum.GetNames(currentUpgradeMode.GetType()).Length;
        int enumIndex = (int)currentUpgradeMode;
        if(enumIndex + 1 < maxEnumIndex)
        {
            enumIndex++;
        } else
        {
            enumIndex = 0;
        }
        currentUpgradeMode = (UpgradeMode)enumIndex;
        SetBuilding(building);
    }
}
