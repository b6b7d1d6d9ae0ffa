using Config;
using Manager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;

/// <summary>
/// 资源界面小队信息
/// </summary>
public class ResInfoUnit : MonoBehaviour
{
    //小队图标
    public Image icon;

    //人数信息
    public Text manText;

    //投票点信息
    public Text lvText;

    //小队名字
    public Text unitNameText;

    //建筑数量
    public Text buildText;

    //按钮点击查看具体信息
    public Button button;

    public int unitNum;

    private Unit _unit;

    // Start is called before the first frame update
    private void Start()
    {
    }

    private void OnEnable()
    {
        // Removed first, so each activation keeps one listener; a row hidden by UpdateUi stays
        // subscribed and shows again when its slot fills.
        ResManager.OnUpdated -= UpdateUi;
        ResManager.OnUpdated += UpdateUi;
        gameObject.GetComponent<Button>().onClick.RemoveListener(ShowUnitInfo);
        gameObject.GetComponent<Button>().onClick.AddListener(ShowUnitInfo);
        UpdateUi();
    }

    private void OnDestroy()
    {
        ResManager.OnUpdated -= UpdateUi;
    }

/// <summary>
/// 更新显示
/// </summary>
    private void UpdateUi()
    {
        // unitNum indexes myUnits; an empty slot hides this row.
        _unit = UnitManager.Instance.myUnits[unitNum];
        if (_unit == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        icon.sprite = _unit.spriteImage;
        unitNameText.text = _unit.unitName;
        var building = UnitManager.Instance.unitToTile[_unit].building;
        buildText.text = building.buildingName;
        manText.text = _unit.man + " / " + _unit.maxMan;
        lvText.text = "" + _unit.lv;
    }

/// <summary>
/// 显示小队详细信息
/// </summary>
    private void ShowUnitInfo()
    {
        // Nothing to show if the last update found no unit.
        if (!_unit)
        {
            return;
        }

        UnitInfo.Instance.Show(_unit);
    }
}
