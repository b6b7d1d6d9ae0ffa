using UnityEngine;
using UnityEngine.UI;

public class UnitInfoMini : MonoBehaviour
{
    public Unit unit;
    public Image icon;
    public Text manText;
    public Text lvText;
    public Button button;

    // Start is called before the first frame update
    void Start()
    {
        // Listens on the Button of this GameObject, not on the button field.
        gameObject.GetComponent<Button>().onClick.AddListener(ShowUnitInfo);
    }

    private void OnEnable()
    {

    }

    public void UpdateUi()
    {
        // An empty slot keeps whatever it showed before.
        if(unit == null)
        {
            return;
        }
        icon.sprite = unit.spriteImage;
        manText.text = unit.man + " / " + unit.maxMan;
        lvText.text = unit.lv + "";
    }

    public void ShowUnitInfo()
    {
        // An empty slot has no details to show.
        if (unit == null)
        {
            return;
        }

        UnitInfo.Instance.Show(unit);
    }

}
