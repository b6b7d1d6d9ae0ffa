/*
 * Handles the settings window. One slider scales the top and bottom safe-zone heights, two sliders
 * set sound and music volume through SoundManager, and a two-step confirmation wipes the save and
 * starts a new game. Start wires all listeners, applies the saved safe-zone value and then closes
 * the window. Every Close writes the safe-zone value back through SaveGame.
 */
using BayatGames.SaveGamePro;
using Manager;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// 设置界面
/// </summary>
public class SettingWindow : MonoBehaviour
{
    [Header("清空存档按钮")]
    public Button clearButton;

    [Header("返回按钮")]
    public Button cancelButton;

    [Header("安全区调整栏")]
    public Slider flexibleHeight;

    [Header("顶部安全区")]
    public LayoutElement safeZoneTop;

    [Header("底部安全区")]
    public LayoutElement safeZoneBottom;

    private float defaultTopHeight;
    private float defaultBottomHeight;

    [Header("二次确认弹框")]
    public GameObject secondConfirmWindow;

    [Header("二次确认的清空存档按钮")]
    public Button secondClearButton;

    [Header("二次确认的返回按钮")]
    public Button secondCancelButton;

    [Header("音效音量滑动条")]
    public Slider soundSlider;

    [Header("音乐音量滑动条")]
    public Slider musicSlider;

    //安全区key
    private const string SafeZoneValueKey = "SettingWindow/SafeZoneValue";

    public static SettingWindow Instance;

    // Start is called before the first frame update
    private void Start()
    {
        clearButton.onClick.AddListener(OpenSecondConfirmWindow);
        cancelButton.onClick.AddListener(Close);
        secondCancelButton.onClick.AddListener(CloseSecondConfirmWindow);
        secondClearButton.onClick.AddListener(DeleteSaveData);

        // This runs before the slider listener is attached, so loading the saved value applies
        // heights only through SetSafeZoneHigh's own lines.
        SetSafeZoneHigh();
        flexibleHeight.onValueChanged.AddListener(value =>
        {
            safeZoneTop.preferredHeight = defaultTopHeight * value;
            safeZoneBottom.preferredHeight = defaultBottomHeight * value;
        });

        if (PlayerPrefs.HasKey("SOUND_VOLUME_KEY"))
        {
            // Stored volumes are turned back into slider fractions; both sliders divide by
            // maxMusicVolume, so a stored 0.4 with a maximum of 0.8 sets 0.5, and a missing key
            // leaves the slider full.
            soundSlider.value = PlayerPrefs.GetFloat("SOUND_VOLUME_KEY") /
                                SoundManager.Instance.maxMusicVolume;
        }
        else
        {
            soundSlider.value = 1;
        }

        if (PlayerPrefs.HasKey("MUSIC_VOLUME_KEY"))
        {
            musicSlider.value = PlayerPrefs.GetFloat("MUSIC_VOLUME_KEY") /
                                SoundManager.Instance.maxMusicVolume;
        }
        else
        {
            musicSlider.value = 1;
        }

        // These are attached after the values are set, so the initial assignment doesn't call
        // SetSoundVolume or SetMusicVolume.
        soundSlider.onValueChanged.AddListener(SoundManager.Instance.SetSoundVolume);
        musicSlider.onValueChanged.AddListener(SoundManager.Instance.SetMusicVolume);

        Close();
    }

    public void SetSafeZoneHigh()
    {
        // Heights are these bases times the slider value: a value of 0.8 gives 120 top and 80
        // bottom.
        defaultTopHeight = 150;
        defaultBottomHeight = 100;
        flexibleHeight.value = SaveGame.Load<float>(SafeZoneValueKey, flexibleHeight.value);
        safeZoneTop.preferredHeight = defaultTopHeight * flexibleHeight.value;
        safeZoneBottom.preferredHeight = defaultBottomHeight * flexibleHeight.value;
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// 删除存档
    /// </summary>
    private void DeleteSaveData()
    {
        SaveManager.DeleteSaveData();
        GameManager.NewGame();
        TechManager.Instance.Reset();
        CloseSecondConfirmWindow();
        // Close comes after the wipe and new game, so the current safe-zone value is written again
        // once the save data has been deleted.
        Close();
    }

    /// <summary>
    /// 关闭设置界面
    /// </summary>
    private void Close()
    {
        gameObject.SetActive(false);
        SaveGame.Save(SafeZoneValueKey, flexibleHeight.value);
    }

    /// <summary>
    /// 关闭二次确认界面
    /// </summary>
    private void CloseSecondConfirmWindow()
    {
        secondConfirmWindow.SetActive(false);
    }

/// <summary>
/// 打开二次确认界面
/// </summary>
    private void OpenSecondConfirmWindow()
    {
        secondConfirmWindow.SetActive(true);
    }
}
