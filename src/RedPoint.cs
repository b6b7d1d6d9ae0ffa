/*
 * Shows or hides a badge image on a parent button, one instance per RedPointType. Every instance
 * subscribes to the static OnUpdate and OnMustUpdate events in Awake and ignores calls for other
 * types. Two flags hold the state: _isShow is whether the badge is visible, and _isNeverShow
 * blocks further ordinary shows. Clicking the parent button hides the badge. Both flags are
 * written under a per-type key on SaveManager.onSave and read back in Awake.
 */
using BayatGames.SaveGamePro;
using Manager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 红点
/// </summary>
public class RedPoint : MonoBehaviour
{
    public enum RedPointType
    {
        Tech,
        Reset,
        MapChange,
        Help
    }

    public RedPointType type;

    /// <summary>
    /// These static events are shared by all instances, and each handler compares the passed type
    /// with its own, so one Invoke reaches only badges of that type.
    /// </summary>
    public static UnityAction<RedPointType> OnUpdate;
    public static UnityAction<RedPointType> OnMustUpdate;

    private bool _isShow;
    private bool _isNeverShow;

    private void Awake()
    {
        OnUpdate += UpdateUi;
        OnMustUpdate += MustUpdateUi;
        SaveManager.onSave += Save;

        GetComponentInParent<Button>().onClick.AddListener(OnClick);

        // Hide runs before Load, so with no saved key the badge starts hidden; otherwise
        // Show(_isShow) restores the saved visibility directly, without the _isNeverShow check.
        Hide();
        Load();
        Show(_isShow);
    }

    private void OnDestroy()
    {
        OnUpdate -= UpdateUi;
        OnMustUpdate -= MustUpdateUi;
        SaveManager.onSave -= Save;
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// 更新当前需要更新的红点
    /// </summary>
    public static void Update(RedPointType tType)
    {
        OnUpdate?.Invoke(tType);
    }

/// <summary>
/// 刷新UI
/// </summary>
    private void UpdateUi(RedPointType tType)
    {
        if (tType != type)
        {
            return;
        }

        Show();

        switch (type)
        {
            case RedPointType.Tech:
                break;
            case RedPointType.Reset:
            case RedPointType.Help:
                // Reset and Help badges can show once through this path; afterwards Show returns
                // early, so only MustUpdateUi can raise them again.
                _isNeverShow = true;
                break;
            case RedPointType.MapChange:
                // A MapChange update also forces the Reset badge on, even when that badge is
                // blocked.
                OnMustUpdate?.Invoke(RedPointType.Reset);
                break;
        }
    }

    private void MustUpdateUi(RedPointType tType)
    {
        if (tType != type)
        {
            return;
        }

        // The block is lifted only for this one Show call and then set again, so a forced show
        // leaves _isNeverShow true for any type, Tech included.
        _isNeverShow = false;

        Show();

        _isNeverShow = true;
    }

    private void OnClick()
    {
        Hide();
    }

    private void Hide()
    {
        _isShow = false;
        Show(_isShow);
    }

    private void Show()
    {
        if (_isNeverShow)
        {
            return;
        }

        _isShow = true;
        Show(_isShow);
    }

    private void Show(bool isShow)
    {
        GetComponent<Image>().gameObject.SetActive(isShow);
    }

    private string GetSaveKey()
    {
        var key = "RedPoint/";
        switch (type)
        {
            case RedPointType.Tech:
                key += "Tech";
                break;
            case RedPointType.Reset:
                key += "Reset";
                break;
            case RedPointType.MapChange:
                key += "MapChange";
                break;
            case RedPointType.Help:
                key += "Help";
                break;
        }

        return key;
    }

    private void Save()
    {
        SaveGame.Save<bool>(GetSaveKey(), _isShow);
        SaveGame.Save<bool>(GetSaveKey() + "_never", _isNeverShow);

        if (SaveManager.IsLogSaved)
        {
            Debug.Log("[1]Red Point saved successfully");
        }
    }

    private void Load()
    {
        // Only the main key is checked; when it exists both flags are read, each falling back to
        // its current value.
        if (!SaveGame.Exists(GetSaveKey()))
        {
            return;
        }

        _isShow = SaveGame.Load<bool>(GetSaveKey(), _isShow);
        _isNeverShow = SaveGame.Load<bool>(GetSaveKey() + "_never", _isNeverShow);
        if (SaveManager.IsLogLoaded)
        {
            Debug.Log("[1]Red Point loaded successfully");
        }
    }
}
