/*
 * Runs the reset window. It shows the current map's name, description, purchased-tile ratio and
 * reset requirement, and embeds a ResGrandTotalInfo banner. It switches between reset controls and
 * a hint depending on ResetManager.IsCanReset. A reset goes through a confirmation popup that
 * first records the target map id: either the current map from the reset button or an id passed by
 * MapInfo.OnClicked. Confirming grants the reset tech, changes map and resets. The change-map
 * button only raises the static OnChangeMapButtonClicked hook.
 */
using Manager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Config;

/// <summary>
/// 回溯界面
/// </summary>
public class ResetWindow : MonoBehaviour
{
    //文本
    public Text levelName;
    public Text levelCell;
    public Text maxCellText;
    public Text sumText; //预计回溯点数量
    public Text hintText;

    //实时刷写资源信息栏
    public ResGrandTotalInfo resGrandTotalInfo;
    public Text levelDesc;

    //按钮
    public Button cancelButton;
    public Button resetButton;
    public Button changeMapButton;
    public Button hintResetButton;
    public Button hintChangeMapButton;

    //委托
    public static UnityAction OnEnabled;
    public static UnityAction OnChangeMapButtonClicked;

    //回溯的关卡Id用于其他界面向本界面发送数据
    private int _mapId;

    //二次确认弹出框
    [Header("二次确认弹窗")]
    public GameObject secondConfirm;

    //二次确认弹出框的确认按钮与取消按钮
    [Header("二次确认弹窗_确认按钮")]
    public Button secondConfirmYes;

    [Header("二次确认弹窗_取消按钮")]
    public Button secondConfirmNo;

    [Header("二次确认弹窗_回溯科技量")]
    public Text secondConfirmTech;

    //提示文本模板，含 {1}
    private string _originalHintText;

    private void Awake()
    {
        // Kept before OnEnable's first refresh fills in "{1}".
        _originalHintText = hintText.text;
    }

    // Start is called before the first frame update
    private void Start()
    {
        // UpdateSumText is not called from UpdateUi, so the tech estimate changes only when
        // ResManager.OnUpdated fires.
        ResManager.OnUpdated += UpdateSumText;
        GameManager.OnRestarted += Close;
        cancelButton.onClick.AddListener(Close);
        // The lambda reads currentMapId at click time, so this button always targets whichever map
        // is current when pressed.
        resetButton.onClick.AddListener(() => { ShowSecondConfirm(MapManager.Instance.currentMapId); });
        changeMapButton.onClick.AddListener(ShowMapWindow);
        MapInfo.OnClicked += ShowSecondConfirm;
        secondConfirmYes.onClick.AddListener(Reset);
        secondConfirmNo.onClick.AddListener(SecondConfirmClose);
        secondConfirm.SetActive(false);
    }

    private void OnEnable()
    {
        OnEnabled?.Invoke();
        UpdateUi();
    }

    // Update is called once per frame
    private void Update()
    {
    }

/// <summary>
/// 更换地图界面展示
/// </summary>
    private void ShowMapWindow()
    {
        OnChangeMapButtonClicked?.Invoke();
    }

/// <summary>
/// 更新页面显示
/// </summary>
    private void UpdateUi()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        resGrandTotalInfo.UpdateUi();
        levelName.text = MapManager.Instance.GetCurrentMap().mapName;
        levelDesc.text = MapManager.Instance.GetCurrentMap().desc;
        levelCell.text = "(" + TileManager.Instance.GetPurchasedGround() + "/" + TileManager.Instance.tileList.Length +
                         ")";

        // The percentage is truncated by the int cast: 37 of 50 tiles gives 74, shown as 74% (37).
        maxCellText.text = (int) (
                                   MapManager.Instance.GetMapMaxPurchasedTiles() /
                                   (float) TileManager.Instance.tileList.Length * 100
                               ) + "% (" + MapManager.Instance.GetMapMaxPurchasedTiles() + ")";
        // Filled from the template each time, so a changed map shows its own requirement.
        hintText.text = _originalHintText.Replace("{1}", MapManager.Instance.GetCurrentMap().tileRequire.ToString());

        UpdateResetButton();
    }

/// <summary>
/// 更新回溯获得的科技点显示
/// </summary>
    private void UpdateSumText()
    {
        sumText.text = DigitsConfig.Instance.ShowSFloat(ResetManager.GetResetTech());
    }

/// <summary>
/// 关闭界面
/// </summary>
    private void Close()
    {
        gameObject.SetActive(false);
    }

/// <summary>
/// 关闭二次确认界面
/// </summary>
    private void SecondConfirmClose()
    {
        secondConfirm.SetActive(false);
    }

/// <summary>
/// 展示二次确认界面
/// </summary>
    private void ShowSecondConfirm(int mapId)
    {
        _mapId = mapId;
        // The tech amount shown is captured when the popup opens, not when it is confirmed.
        secondConfirmTech.text = DigitsConfig.Instance.ShowSFloat(ResetManager.GetResetTech());
        secondConfirm.SetActive(true);
    }

    /// <summary>
    /// 回溯
    /// </summary>
    private void Reset()
    {
        // The grant runs before ChangeMap and ResetManager.Reset, so it is computed from the state
        // as it stands before either of them acts.
        ResetManager.GiveResetTech();

        MapManager.Instance.ChangeMap(_mapId);
        ResetManager.Reset();
        SecondConfirmClose();
    }

    /// <summary>
    /// 根据回溯条件更新回溯按钮
    /// </summary>
    private void UpdateResetButton()
    {
        // The parents of the hint and estimate texts are toggled, so each whole block goes on or
        // off together, not just the text.
        var hint = hintText.transform.parent.gameObject;
        var sumArea = sumText.transform.parent.gameObject;

        // The two branches are mirror images: either the reset and change-map buttons with the
        // tech estimate, or the hint buttons with the hint panel.
        if (ResetManager.IsCanReset())
        {
            resetButton.gameObject.SetActive(true);
            changeMapButton.gameObject.SetActive(true);
            sumArea.gameObject.SetActive(true);
            hintResetButton.gameObject.SetActive(false);
            hintChangeMapButton.gameObject.SetActive(false);
            hint.gameObject.SetActive(false);
        }
        else
        {
            resetButton.gameObject.SetActive(false);
            changeMapButton.gameObject.SetActive(false);
            sumArea.gameObject.SetActive(false);
            hintResetButton.gameObject.SetActive(true);
            hintChangeMapButton.gameObject.SetActive(true);
            hint.gameObject.SetActive(true);
        }
    }
}
