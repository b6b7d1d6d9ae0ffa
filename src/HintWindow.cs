using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 提示窗口 shown after beating a map's boss. It hides itself in Start, so it must be active at
/// scene load.
/// </summary>
public class HintWindow : MonoBehaviour
{
    public Text hintText;
    public Button closeButton;

    public static HintWindow Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        closeButton.onClick.AddListener(Close);
        gameObject.SetActive(false);
    }

    public void ShowWinHintWindow(string nextMapName)
    {
        hintText.text = "恭喜通关当前地图！\n现在可以通过回溯选择下一张地图「" + nextMapName + "」了。";
        gameObject.SetActive(true);
    }

    public void ShowLastHintWindow()
    {
        hintText.text = "恭喜通关最后一张地图！";
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
