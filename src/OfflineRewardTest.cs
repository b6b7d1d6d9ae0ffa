/*
 * Button handler that simulates elapsed offline time: each click adds the inspector seconds to the
 * offline reward through CalculateReward and grants the inspector tech amount, parsed from its
 * string.
 */
using UnityEngine;
using UnityEngine.UI;
using Manager;
using Utils;

public class OfflineRewardTest : MonoBehaviour
{
    [Header("穿梭时间")]
    public int time;

    [Header("额外科技点")]
    public string tech;

    private Button _button;
    #region 生命周期函数

    private void Start()
    {
        _button = GetComponent<Button>();
        
        _button.onClick.AddListener(GetReward);
    }

    private void Update()
    {
        
    }
    #endregion

    #region 函数

    private void GetReward()
    {
        OfflineRewardManager.Instance.CalculateReward(time);
        ResManager.AddTech(new SFloat(tech));
    }

    #endregion
}
