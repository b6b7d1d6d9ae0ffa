using Config;
using Manager;
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
/// 资源界面物资信息
/// </summary>
public class ResInfo : MonoBehaviour
{
    //物资类型
    public ResConfig.Type type;

    //基础物资类型
    public ResConfig.BasicType basicType;

    //建筑类型
    public BuildingConfig.Type buildingType;

    //生产量
    public SFloat createValue;

    //消耗量
    public SFloat costValue;

    //背景图
    public Image bg;

    //资源图
    public Image icon;

    //基础资源图
    public Image basicIcon;

    //资源名
    public Text resNameText;

    //描述
    public Text descText;

    //建筑数量
    public Text buildText;

    //产出
    public Text outputText;

    //消耗
    public Text inputText;

    //产值乘法
    public Text resRateText;

    //纯产出
    public Text earnText;

    //建造前遮挡
    public GameObject mask;

    // Start is called before the first frame update
    private void Start()
    {
    }

    /// <summary>
    /// Refreshes on every activation, since this panel doesn't subscribe to ResManager updates.
    /// </summary>
    private void OnEnable()
    {
        RefreshInfo();
    }

    /// <summary>
    /// 刷新显示
    /// </summary>
    public void RefreshInfo()
    {
        var res = ResConfig.Instance.resDict[type];
        resNameText.text = res.resName;
        descText.text = res.desc;
        var building = BuildingConfig.Instance.buildingGoDict[buildingType].GetComponent<Building>();
        // Shows the building name with the number of that building currently placed.
        buildText.text = building.buildingName + "（" + TileManager.Instance.buildings[buildingType] + ")";

        // generateRes holds only the surplus that isn't delivered, so made adds usingRes back.
        SFloat made = ResManager.generateRes[type] + ResManager.usingRes[type];
        outputText.text = "+ " + DigitsConfig.Instance.ShowSFloat(made) + "/s";
        inputText.text = "- " + DigitsConfig.Instance.ShowSFloat(ResManager.usingRes[type]) + "/s";
        resRateText.text = "x" + DigitsConfig.Instance.ShowSFloat(new SFloat(res.seed));
        // Net rate is (made - used) times seed. Example: 5/s made, 2/s used, seed 3 gives
        // 9/s.
        earnText.text = DigitsConfig.Instance.ShowSFloat(
                            (made
                             - ResManager.usingRes[type]) * res.seed) + "/s";

        // The basic-resource icon comes from the building's output type, not from this entry's own
        // type.
        basicIcon.sprite = ResConfig.Instance.basicResDict[ResConfig.Instance.resDict[building.outputType].basicType]
            .spriteImage;

        icon.sprite = res.spriteImage;

        // Covers the entry with a mask until at least one building of this type exists.
        if (TileManager.Instance.buildings[buildingType] == 0)
        {
            mask.SetActive(true);
        }
        else
        {
            mask.SetActive(false);
        }
    }
}
