/*
 * Builds one MapInfo entry for each configured map once, at Start. On each later enable it
 * refreshes which entries are selectable: map 1 always, and any other map only when the map with
 * the previous id is cleared. The window closes itself at startup, on restart, when the reset
 * window is enabled and after any map entry is clicked. It opens when the reset window's
 * change-map button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Manager;
using UnityEngine.Events;
using Config;

public class MapWindow : MonoBehaviour
{
    public Transform content;

    public GameObject stageGo;

    public Button cancelButton;

    private bool _isInit;

    #region 生命周期函数

    private void Start()
    {
        Init();
        
        cancelButton.onClick.AddListener(Close);

        ResetWindow.OnEnabled += Close;
        ResetWindow.OnChangeMapButtonClicked += Open;
        GameManager.OnRestarted += Close;

        MapInfo.OnClicked += mapId =>
        {
            Close();
        };
        
        Close();
    }

    
    private void Update()
    {
        
    }

    private void OnEnable()
    {
        // OnEnable can run before Start has built the entries, so the refresh waits until Init has
        // finished.
        if (!_isInit) return;
        
        UpdateUi();
    }
    #endregion
    
    #region 函数

    private void Init()
    {
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }

        foreach (var t in MapConfig.Instance.maps)
        {
            var mapInfoGo = Instantiate(stageGo, content);
            var mapInfo = mapInfoGo.GetComponent<MapInfo>();
            mapInfo.SetMap(t);
        }
        
        _isInit = true;
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }

    private void Open()
    {
        gameObject.SetActive(true);
    }
    
    private void UpdateUi()
    {
        foreach (Transform child in content)
        {
            var mapInfo = child.GetComponent<MapInfo>();
            var map = mapInfo.map;
                    
            if (map.id == 1)
            {
                mapInfo.CanSee(true);
                continue;
            }

            mapInfo.CanSee(MapManager.Instance.IsMapClear(map.id - 1));
        }
    }

    #endregion
}
