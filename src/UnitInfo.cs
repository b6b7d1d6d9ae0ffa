/*
 * Detail panel for a single unit. Start publishes it as Instance, hooks its button to Close and
 * hides it, so the panel must be active when the scene starts or Instance is never set. Show
 * reactivates the panel and copies the unit's name, icon, men, level, stats, description, skill
 * and cooldown into its text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitInfo : MonoBehaviour
{
    public Unit unit;
    public Image icon;

    public Text manText;
    public Text lvText;

    public Text atkTypeText;
    public Text aktText;
    public Text defText;
    public Text madText;
    public Text spdText;

    public Text unitNameText;
    public Text descText;

    public Text skillNameText;
    public Text skillDescText;
    public Text cdText;

    public Button button;

    public static UnitInfo Instance;
    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        button.onClick.AddListener(Close);
        this.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetUnit(Unit tmpUnit)
    {
        // Values are copied only once; later changes to the unit do not show until SetUnit runs
        // again.
        unit = tmpUnit;
        unitNameText.text = unit.unitName;
        icon.sprite = unit.spriteImage;

        manText.text = unit.man + " / " + unit.maxMan;
        lvText.text = unit.lv.ToString();

        aktText.text = unit.atk.ToString();
        // Any attack type other than Physics is labelled as magic.
        if (unit.atkType == Config.UnitConfig.AtkType.Physics)
        {
            atkTypeText.text = "物理";
        } else
        {
            atkTypeText.text = "魔法";
        }
        defText.text = unit.def.ToString();
        madText.text = unit.mad.ToString();
        spdText.text = unit.spd.ToString();

        descText.text = unit.desc;
        skillNameText.text = unit.skillName;
        skillDescText.text = unit.skillDesc;
        // A cooldown of 3 reads as 冷却: 3回合.
        cdText.text = "冷却: " + unit.cd + "回合";

    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void Show(Unit tmpUnit)
    {
        this.gameObject.SetActive(true);
        SetUnit(tmpUnit);
    }


}
