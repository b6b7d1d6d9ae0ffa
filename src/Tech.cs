/*
 * Shows one upgradeable tech entry and spends the tech resource to raise its level. Start hooks
 * the button to Upgrade and the resource-change event to UpdateButtonUi, and stores the starting
 * level that Reset restores. Cost grows geometrically with level, while the buff grows by an
 * increment that widens every five levels. Upgrade deducts the cost, increments lv, redraws, then
 * raises the static OnUpgraded with this tech's type.
 */
using Config;
using Manager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;
using Random = System.Random;

public class Tech : MonoBehaviour
{
    public string techName;
    private Sprite spriteImage;
    public TechConfig.Type type;
    public TechConfig.Tag techTag;
    public string desc;
    public string buffStr;

    public int lv;
    public float buffMul;
    public float buffSeed = 1;
    public float costSeed;
    public float costMul;

    public Image bg;
    public Image icon;
    public Text nameText;
    public Text descText;
    public Button button;
    public Text buttonCostText;
    public Text buttonUpgradeText;
    public Text nowValueText;
    public Text nextValueText;

    public GameObject dataArea;
    public GameObject mask;
    
    public static UnityAction<TechConfig.Type> OnUpgraded;

    private void Start()
    {
        ResManager.OnTechChanged += UpdateButtonUi;
        button.onClick.AddListener(Upgrade);
        _defaultLv = lv;
    }

    private int _defaultLv;

    private void OnEnable()
    {
        UpdateUi();
    }

    private void OnDestroy()
    {
        ResManager.OnTechChanged -= UpdateButtonUi;
    }

    public void Reset()
    {
        lv = _defaultLv;
    }

    public void UpdateUi()
    {
        nameText.text = techName + " Lv." + lv;
        descText.text = desc;
        buttonCostText.text = DigitsConfig.Instance.ShowSFloat(GetUpgradeCost(lv));
        nowValueText.text = buffStr + GetBuff(lv);
        nextValueText.text = buffStr + GetBuff(lv + 1);

        if (lv == 0)
        {
            buttonUpgradeText.text = "解锁";
            mask.SetActive(true);
            dataArea.SetActive(false);
        }
        else
        {
            buttonUpgradeText.text = "升级";
            mask.SetActive(false);
            dataArea.SetActive(true);
        }

        UpdateButtonUi();
    }

    private void UpdateButtonUi()
    {
        // Runs only once the tech window has started, the manager object is active and a button is
        // assigned; otherwise the button keeps its last interactable state.
        if (TechWindow.Instance && TechManager.Instance.gameObject.activeSelf && button != null)
        {
            if (ResManager.IsEnough(ResConfig.BasicType.Tech, GetUpgradeCost(lv)))
            {
                button.interactable = true;
            }
            else
            {
                button.interactable = false;
            }
        }
    }

    /// <summary>
    /// Multiplies costSeed by costMul once per level, e.g. seed 10, multiplier 2, lv 3 gives 80;
    /// the 1000 threshold picks the decimals passed to KeepDecimal.
    /// </summary>
    public SFloat GetUpgradeCost(int lv)
    {
        SFloat value = new SFloat(costSeed);
        for (int i = 0; i < lv; i++)
            value *= costMul;
        if (SFloat.CompareTo(value, new SFloat(1000)) > 0)
            SFloat.KeepDecimal(value, 1);
        else
            SFloat.KeepDecimal(value, 0);

        return value;
    }

    /// <summary>
    /// Levels 0 and 1 return buffSeed, and each higher level adds tempMul, which gains another
    /// buffMul after i = 4, 9, and so on; with seed 1 and mul 0.5, lv 5 gives 3 and lv 6 gives 4.
    /// </summary>
    public float GetBuff(int lv)
    {
        var value = buffSeed;
        var tempMul = buffMul;
        for (var i = 1; i < lv; i++)
        {
            value += tempMul;
            // 每当5级生成大改变
            if (i % 5 == 4)
            {
                tempMul += buffMul;
            }
        }

        return value;
    }

    public void Upgrade()
    {
        // No cost check happens here; UpdateButtonUi turns the button off when the tech resource
        // is short.
        ResManager.ReduceTech(GetUpgradeCost(lv));
        lv++;
        UpdateUi();
        
        OnUpgraded?.Invoke(type);
    }
}
