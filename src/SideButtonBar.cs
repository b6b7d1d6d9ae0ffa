using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 侧边按钮栏
/// </summary>
public class SideButtonBar : MonoBehaviour
{
    public Button techButton;
    public Button resetButton;
    public Button settingButton;
    public Button helpButton;

    public GameObject techWindow;
    public GameObject resetWindow;
    public GameObject settingWindow;
    public GameObject helpWindow;

    // Start is called before the first frame update
    private void Start()
    {
        techButton.onClick.AddListener(ShowTechWindow);
        resetButton.onClick.AddListener(ShowResetWindow);
        settingButton.onClick.AddListener(ShowSettingWindow);
        helpButton.onClick.AddListener(ShowHelpWindow);
    }

    // Update is called once per frame
    private void Update()
    {
    }

/// <summary>
/// 打开科技界面
/// </summary>
    private void ShowTechWindow()
    {
        // Each button only activates its window; closing is left to the window itself.
        techWindow.SetActive(true);
    }

/// <summary>
/// 打开回溯界面
/// </summary>
    private void ShowResetWindow()
    {
        resetWindow.SetActive(true);
    }

/// <summary>
/// 打开设置界面
/// </summary>
    private void ShowSettingWindow()
    {
        settingWindow.SetActive(true);
    }

/// <summary>
/// 打开帮助界面
/// </summary>
    private void ShowHelpWindow()
    {
        helpWindow.SetActive(true);
    }
}
