/*
 * Fills one map entry with the map's id, name, multiplier and description, and sends the map id
 * through the static OnClicked event when it is clicked. CanSee switches between a clickable,
 * fully filled entry and a disabled entry with a masked title and description.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using UnityEngine.Events;

public class MapInfo : MonoBehaviour
{
    public Text level;

    public Text title;

    public Text magnification;

    public Text desc;


    public Map map;

    public Button button;

    public static UnityAction<int> OnClicked;
    
    #region 生命周期函数

    private void Start()
    {
        button.onClick.AddListener(Click);
    }

    private void Update()
    {
        
    }

    #endregion

    #region 函数

    public void SetMap(Map tmpMap)
    {
        map = tmpMap;
        level.text = map.id.ToString();
        title.text = map.mapName;
        // Invariant culture keeps a period as the decimal mark on any device locale, so 1.5 never
        // shows as 1,5.
        magnification.text = "(地图倍率" + map.multiple.ToString(CultureInfo.InvariantCulture) + ")";
        desc.text = map.desc;
    }

    void Click()
    {
        OnClicked?.Invoke(map.id);
    }

    public void CanSee(bool value)
    {
        if (value)
        {
            button.interactable = true;
            // Rewrites the text that the hidden state replaced, using the map already stored by
            // SetMap.
            SetMap(map);
        }
        else
        {
            button.interactable = false;
            title.text = "？？";
            desc.text = "？？？？？";
        }
    }

    #endregion

}
