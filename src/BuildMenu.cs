/*
 * Builds and filters the building menu; Init creates one BuildButton per configured building
 * except buff buildings, and does so once. SetGround and the category toggles both lead to
 * UpdateContent. For each button it recomputes whether the current ground fits, the ground mask,
 * visibility by tech level and the UI, then moves fitting buttons to the front. When a category
 * other than all is chosen, a second pass hides buttons whose tag differs or whose ground does not
 * fit. So the all view masks unfitting buildings while a category view drops them.
 */
using System.Collections.Generic;
using Config;
using Manager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     一个负责管理建筑展示的类
/// </summary>
public class BuildMenu : MonoBehaviour
{
    public Transform buildingContent;
    private List<GameObject> _buildButtonList;
    public GameObject buildButtonGo;
    /// <summary>
    /// Set at the end of Init so later calls return early and keep the existing buttons.
    /// </summary>
    private bool _isInit;
    /// <summary>
    /// Only SetGround assigns this, and every refresh path reads it, so SetGround must run before a
    /// toggle refresh.
    /// </summary>
    private Ground _currentGround;
    private BuildingConfig.Tag _currentTag;
    private bool _isAll = true;
    public Toggle allToggle;
    public Toggle foodToggle;
    public Toggle makeToggle;
    public Toggle manaToggle;
    public Toggle unitToggle;
    public Toggle specialToggle;

    private void OnEnable()
    {
    }

    // Start is called before the first frame update
    private void Start()
    {
        // 标题遍历
        allToggle.onValueChanged.AddListener((a) => { SetTagAll(allToggle); });
        foodToggle.onValueChanged.AddListener((a) => { SetTag(foodToggle, BuildingConfig.Tag.Food); });
        makeToggle.onValueChanged.AddListener((a) => { SetTag(makeToggle, BuildingConfig.Tag.Make); });
        manaToggle.onValueChanged.AddListener((a) => { SetTag(manaToggle, BuildingConfig.Tag.Mana); });
        unitToggle.onValueChanged.AddListener((a) => { SetTag(unitToggle, BuildingConfig.Tag.Unit); });
        specialToggle.onValueChanged.AddListener((a) => { SetTag(specialToggle, BuildingConfig.Tag.Special); });
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    ///     初始化菜单
    /// </summary>
    public void Init()
    {
        // 避免重复加载
        if (_isInit)
        {
            return;
        }

        // Any children already in the content are removed first; Destroy takes effect at the end
        // of the frame.
        foreach (Transform item in buildingContent)
        {
            Destroy(item.gameObject);
        }

        // 生成buildButton列表
        _buildButtonList = new List<GameObject>();
        foreach (var item in BuildingConfig.Instance.buildingList)
        {
            // 将特殊建筑屏幕
            if (item.GetComponent<Building>().buildingTag == BuildingConfig.Tag.Buff)
            {
                continue;
            }

            // 实例化预制Button
            var tGo = Instantiate(buildButtonGo, buildingContent);
            // 将building交给这个Button
            tGo.GetComponent<BuildButton>().SetBuilding(item);
            _buildButtonList.Add(tGo);
        }

        _isInit = true;
    }

    /// <summary>
    ///     选定对应种类的土地
    /// </summary>
    /// <param name="ground"></param>
    public void SetGround(Ground ground)
    {
        _currentGround = ground;
        UpdateContent();
    }

    /// <summary>
    ///     更新
    /// </summary>
    public void UpdateContentByGround()
    {
        foreach (Transform item in buildingContent.transform)
        {
            var buildButton = item.GetComponent<BuildButton>();
            var building = buildButton.building;
            if (building)
            {
                var groundInfo = "";
                // Starts false and becomes true at the first field whose type matches the ground.
                // groundInfo collects the names of the fields checked before that, which is the
                // full list when none match.
                buildButton.isGroundCanBuild = false;
                // 要求是当前地形的抛出
                foreach (var item2 in building.field)
                {
                    // 现在还是灰色遮罩
                    if (_currentGround.type == item2.type)
                    {
                        // 地形符合
                        buildButton.isGroundCanBuild = true;
                        break;
                    }

                    groundInfo = groundInfo + item2.groundName + " ";
                }

                if (buildButton.isGroundCanBuild)
                {
                    // 没有信息
                    buildButton.SetGroundInfo("");
                }
                else
                {
                    buildButton.SetGroundInfo(groundInfo);
                }

                // 根据建筑所需的科技折叠
                if (TechManager.Instance.techDict[building.techType].lv == 0)
                {
                    buildButton.gameObject.SetActive(false);
                }
                else
                {
                    buildButton.gameObject.SetActive(true);
                }

                buildButton.UpdateUi();
            }
        }

        SortBuildButton();
    }

    private void SortBuildButton()
    {
        // Two passes give increasing sibling indices, first to buttons whose ground fits and then
        // to the rest.
        int order = 0;
        foreach (Transform item in buildingContent.transform)
        {
            if (item.GetComponent<BuildButton>().isGroundCanBuild)
            {
                item.SetSiblingIndex(order++);
            }
        }

        foreach (Transform item in buildingContent.transform)
        {
            if (!item.GetComponent<BuildButton>().isGroundCanBuild)
            {
                item.SetSiblingIndex(order++);
            }
        }
    }

    private void UpdateContentByTag()
    {
        foreach (Transform item in buildingContent.transform)
        {
            var buildButton = item.GetComponent<BuildButton>();
            // Buttons hidden by the tech check stay hidden and are skipped.
            if (!buildButton.gameObject.activeSelf)
            {
                continue;
            }

            var building = buildButton.building;
            if (building)
            {
                // 地形符合，且，种类符合
                var result = (building.buildingTag == _currentTag && buildButton.isGroundCanBuild);

                buildButton.gameObject.SetActive(result);
                buildButton.UpdateUi();
            }
        }
    }

    private void UpdateContent()
    {
        // The ground pass must run first: it resets each button's active state and
        // isGroundCanBuild, which the tag pass reads.
        UpdateContentByGround();
        if (!_isAll)
        {
            UpdateContentByTag();
        }
    }

    private void SetTagAll(Toggle toggle)
    {
        // A toggle turning off also fires onValueChanged; returning then means only the toggle
        // switched on plays the click and refreshes.
        if (!toggle.isOn)
        {
            return;
        }

        SoundManager.Instance.PlaySound(SoundManager.SoundType.Button);
        _isAll = true;
        UpdateContent();
    }

    private void SetTag(Toggle toggle, BuildingConfig.Tag buildTag)
    {
        if (!toggle.isOn)
        {
            return;
        }

        SoundManager.Instance.PlaySound(SoundManager.SoundType.Button);
        _currentTag = buildTag;
        _isAll = false;
        UpdateContent();
    }
}
