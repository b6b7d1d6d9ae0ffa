/*
 * Drives one entry of the build menu for a building prefab. SetBuilding binds the prefab and fills
 * the icon, costs, inputs and output, then UpdateCanBuild decides whether the button can be
 * pressed. Affordability is rechecked on every ResManager update; the button greys itself, shows
 * the time until the missing resource is reached, or caps barracks at the unit limit. Clicking
 * deducts the costs and places the prefab on the tile held by MessageWindow. A second cost type of
 * Tech means the building has only one cost, and each cost branch below treats it that way.
 */
using Config;
using Manager;
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
///     建造页面中的一个按钮，代表一个可以建筑的物体
/// </summary>
public class BuildButton : MonoBehaviour
{
    public GameObject buildingGo;
    public Building building;
    public Image icon;
    public Text buildText;
    public Text cost1Text;
    public Text cost2Text;
    public Image cost1Icon;
    public Image cost2Icon;
    public GameObject cost2Area;
    public GameObject inputArea;
    public GameObject input2Area;
    public Image inputIcon;
    public Image input2Icon;
    public Text rateText;
    public Image rateIcon;
    public Text unitText;
    public Text timeText;
    /// <summary>
    /// Written only by UpdateCanBuild and read by Clicked, so it reflects the last refresh.
    /// </summary>
    public bool canBuild;
    public GameObject cover;

    [Header("地形需求遮罩")]
    public GameObject cover2;

    [Header("地形需求文本")]
    public Text groundInfo;

    [Header("/是否符合当前地形/")]
    public bool isGroundCanBuild;

    // Start is called before the first frame update
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(Clicked);
        // The static event is removed in OnDestroy so a destroyed button is no longer called.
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
    ///     指定以下信息：建筑物、建筑物的图标、建筑物的需求和产出
    /// </summary>
    /// <param name="tBuilding"></param>
    public void SetBuilding(GameObject tBuilding)
    {
        buildingGo = tBuilding;
        building = tBuilding.GetComponent<Building>();
        // UpdateUi ends in UpdateCanBuild, so a bound button is fully refreshed after this call.
        UpdateImage();
        UpdateUi();
    }

    /// <summary>
    /// The empty text, passed when the ground fits, hides the ground mask; otherwise the list of
    /// required grounds is shown over the button.
    /// </summary>
    public void SetGroundInfo(string text)
    {
        if (text == "")
        {
            cover2.SetActive(false);
        }
        else
        {
            groundInfo.text = "需要\n" + text + "地形";
            cover2.SetActive(true);
        }
    }

    /// <summary>
    ///     根据建筑的具体情况（建筑物、建筑物的图标、建筑物的需求和产出）更新UI
    /// </summary>
    public void UpdateUi()
    {
        // A button with no building bound yet does nothing; UpdateCanBuild makes the same check.
        if (buildingGo == null)
        {
            return;
        }

        // Cost amounts are formatted through DigitsConfig, and icons come from the basic resource
        // table keyed by cost type.
        cost1Text.text = DigitsConfig.Instance.ShowSFloat(building.GetBuildCost1());
        cost1Icon.sprite = ResConfig.Instance.basicResDict[building.costType1].spriteImage;
        // 代价2
        cost2Area.SetActive(false);
        // The second cost is shown only when it has a type (Tech marks none, as in UpgradeButton) and
        // is above zero.
        if (building.costType2 != ResConfig.BasicType.Tech && SFloat.CompareTo(building.GetBuildCost2(), SFloat.Zero) > 0)
        {
            cost2Area.SetActive(true);
            cost2Text.text = DigitsConfig.Instance.ShowSFloat(building.GetBuildCost2());
            cost2Icon.sprite = ResConfig.Instance.basicResDict[building.costType2].spriteImage;
        }

        buildText.text = building.buildingName;
        // 输入2
        if (building.inputType2 == ResConfig.Type.Null)
        {
            input2Area.SetActive(false);
        }
        else
        {
            // Shown again, so a reused button doesn't keep an area hidden after a Null input.
            input2Area.SetActive(true);
            input2Icon.sprite = ResConfig.Instance.resDict[building.inputType2].spriteImage;
        }

        // 输入1
        if (building.inputType1 == ResConfig.Type.Null)
        {
            inputArea.SetActive(false);
        }
        else
        {
            inputArea.SetActive(true);
            inputIcon.sprite = ResConfig.Instance.resDict[building.inputType1].spriteImage;
        }

        // 建筑速率
        // 如果是兵营
        if (building.buildingTag == BuildingConfig.Tag.Unit)
        {
            unitText.text = building.GetComponent<Barrack>().unitGo.GetComponent<Unit>().unitName;
            rateText.text = "";
            rateIcon.color = new Color(1, 1, 1, 0);
        }
        // 如果是特殊建筑
        else if (building.buildingTag == BuildingConfig.Tag.Special)
        {
            unitText.text = "";
            rateText.text = "";
            rateIcon.color = new Color(1, 1, 1, 0);
        }
        // 如果是普通建筑
        else
        {
            unitText.text = "";
            // Production buildings show the output resource's seed amount and the icon of its
            // basic resource. An output type missing from resDict logs an error and shows N/A with
            // a black icon.
            if (!ResConfig.Instance.resDict.ContainsKey(building.outputType))
            {
                Debug.LogError($"找不到对应的资源，请确认{building.name}（{building.buildingName}）");
                rateText.text = "= N/A";
                rateIcon.color = new Color(0, 0, 0, 1);
            }
            else
            {
                rateText.text = $"= {ResConfig.Instance.resDict[building.outputType].seed}";
                rateIcon.color = new Color(1, 1, 1, 1);
                rateIcon.sprite = ResConfig.Instance
                    .basicResDict[ResConfig.Instance.resDict[building.outputType].basicType].spriteImage;
            }
        }

        UpdateCanBuild();
    }

    /// <summary>
    ///     资源充足时可建造，更新建造情况
    /// </summary>
    public void UpdateCanBuild()
    {
        if (buildingGo == null)
        {
            return;
        }

        // 是否可以建造
        canBuild = true;
        // canBuild starts true on each call, and each check can only clear it. Each short cost is
        // coloured red; the second check is skipped when the building has no second cost.
        if (!ResManager.IsEnough(building.costType1, building.GetBuildCost1()))
        {
            cost1Text.color = new Color(0.9f, 0.3f, 0.3f);
            canBuild = false;
        }
        else
        {
            cost1Text.color = Color.white;
        }

        if (building.costType2 != ResConfig.BasicType.Tech &&
            !ResManager.IsEnough(building.costType2, building.GetBuildCost2()))
        {
            cost2Text.color = new Color(0.9f, 0.3f, 0.3f);
            canBuild = false;
        }
        else
        {
            cost2Text.color = Color.white;
        }

        // 更新满足时间
        // 如果不能建造，就展现出来
        if (!canBuild)
        {
            timeText.transform.parent.gameObject.SetActive(true);
            // Single-cost buildings show the time for the first cost, from its deficit and
            // generation rate.
            if (building.costType2 == ResConfig.BasicType.Tech)
            {
                timeText.text = SFloat.GetTimer(ResManager.generateBasicRes[building.costType1],
                    building.GetBuildCost1() - ResManager.basicRes[building.costType1]);
            }
            else
            {
                var timeChoise = 0;
                // 当而其中一个的产量是0时，这种情况不可能
                if (SFloat.CompareTo(ResManager.generateBasicRes[building.costType2], SFloat.Zero) == 0)
                {
                    timeText.text = "-";
                }
                // 另一种不可能的情况
                else if (SFloat.CompareTo(ResManager.generateBasicRes[building.costType1], SFloat.Zero) == 0)
                {
                    timeText.text = "-";
                }
                else
                {
                    // 选取其中一种
                    if (!ResManager.IsEnough(building.costType1, building.GetBuildCost1()) &&
                        ResManager.IsEnough(building.costType2, building.GetBuildCost2()))
                    {
                        timeChoise = 1;
                    }
                    else if (ResManager.IsEnough(building.costType1, building.GetBuildCost1()) &&
                             !ResManager.IsEnough(building.costType2, building.GetBuildCost2()))
                    {
                        timeChoise = 2;
                    }
                    // 两者都不足时
                    else
                    {
                        // 两者都不足时，取所需时间较长的一种
                        var way1 = (building.GetBuildCost1() - ResManager.basicRes[building.costType1]) /
                                   ResManager.generateBasicRes[building.costType1];
                        var way2 = (building.GetBuildCost2() - ResManager.basicRes[building.costType2]) /
                                   ResManager.generateBasicRes[building.costType2];
                        if (SFloat.CompareTo(way1, way2) > 0)
                        {
                            timeChoise = 1;
                        }
                        else
                        {
                            timeChoise = 2;
                        }
                    }

                    if (timeChoise == 1)
                    {
                        timeText.text = SFloat.GetTimer(
                            ResManager.generateBasicRes[building.costType1],
                            building.GetBuildCost1() - ResManager.basicRes[building.costType1]);
                    }
                    else
                    {
                        timeText.text = SFloat.GetTimer(
                            ResManager.generateBasicRes[building.costType2],
                            building.GetBuildCost2() - ResManager.basicRes[building.costType2]);
                    }
                }
            }
        }
        else
        {
            timeText.transform.parent.gameObject.SetActive(false);
        }

        // The barrack limit overrides the cost text and hides the timer even when resources would
        // suffice.
        if (building.buildingTag == BuildingConfig.Tag.Unit && UnitManager.Instance.unitCount >= UnitManager.UnitCountMax)
        {
            cost1Text.text = "已达兵营上限";
            canBuild = false;
            timeText.transform.parent.gameObject.SetActive(false);
            // 兵营最大数量
        }

        // A mismatched ground always blocks building; its mask replaces the grey cover, so the two
        // overlays never show together.
        if (cover2.activeSelf)
        {
            canBuild = false;
        }

        // 是否有灰色遮罩
        if (canBuild || cover2.activeSelf)
        {
            cover.SetActive(false);
        }
        else
        {
            cover.SetActive(true);
        }

        // Button interactivity follows the final canBuild after the resource, limit and ground
        // checks.
        GetComponent<Button>().interactable = canBuild;
    }

    /// <summary>
    ///     更新建筑的图标
    /// </summary>
    public void UpdateImage()
    {
        icon.sprite = building.spriteImage;
    }

    /// <summary>
    ///     扣除资源，建造对应建筑
    /// </summary>
    public void Clicked()
    {
        if (canBuild)
        {
            // Both costs are deducted before the prefab is handed to the current tile.
            ResManager.ReduceBasicRes(building.costType1, building.GetBuildCost1());
            if (building.costType2 != ResConfig.BasicType.Tech)
            {
                ResManager.ReduceBasicRes(building.costType2, building.GetBuildCost2());
            }

            MessageWindow.Instance.currentTile.SetBuilding(buildingGo);
        }
        else
        {
            // When the button can't build, only log messages are produced and nothing is spent.
            Debug.Log("资源不足，购买" + building.buildingName + "需要"
                      + DigitsConfig.Instance.ShowSFloat(building.GetBuildCost1())
                      + ResConfig.Instance.basicResDict[building.costType1].basicResName + ", 而你只有"
                      + DigitsConfig.Instance.ShowSFloat(ResManager.basicRes[building.costType1]));
            if (building.costType2 != ResConfig.BasicType.Tech)
            {
                Debug.Log("以及需要" + DigitsConfig.Instance.ShowSFloat(building.GetBuildCost2())
                          + ResConfig.Instance.basicResDict[building.costType2].basicResName +
                          ", 而你只有"
                          + DigitsConfig.Instance.ShowSFloat(ResManager.basicRes[building.costType2]));
            }
        }
    }
}
