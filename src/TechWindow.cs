/*
 * Tabbed window that sorts the tech entries by tag into five lists and shows one list's scroll
 * view at a time. Start wires each toggle to ShowList, moves the tech objects held by TechManager
 * into the list for their tag, and shows the food view. It then publishes itself as Instance and
 * fires onInited before the first tech UI refresh. Later activations refresh through OnEnable once
 * _isInit is set, and Tech.UpdateButtonUi does nothing until Instance exists.
 */
using Config;
using Manager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class TechWindow : MonoBehaviour
{
    public Toggle foodToggle;
    public Toggle makeToggle;
    public Toggle manaToggle;
    public Toggle unitToggle;
    public Toggle specToggle;

    public GameObject foodScrollView;
    public GameObject makeScrollView;
    public GameObject manaScrollView;
    public GameObject unitScrollView;
    public GameObject specScrollView;

    public GameObject foodList;
    public GameObject makeList;
    public GameObject manaList;
    public GameObject unitList;
    public GameObject specList;

    public Button cancelButton;

    public static TechWindow Instance;
    public static UnityEngine.Events.UnityAction onInited;

    private void Start()
    {
        foodToggle.onValueChanged.AddListener(
            delegate { ShowList(foodToggle, foodScrollView); }
        );
        makeToggle.onValueChanged.AddListener(
            delegate { ShowList(makeToggle, makeScrollView); }
        );
        manaToggle.onValueChanged.AddListener(
            delegate { ShowList(manaToggle, manaScrollView); }
        );
        unitToggle.onValueChanged.AddListener(
            delegate { ShowList(unitToggle, unitScrollView); }
        );
        specToggle.onValueChanged.AddListener(
            delegate { ShowList(specToggle, specScrollView); }
        );
        
        Init();

        cancelButton.onClick.AddListener(Close);

        foodScrollView.SetActive(true);
        makeScrollView.SetActive(false);
        manaScrollView.SetActive(false);
        unitScrollView.SetActive(false);
        specScrollView.SetActive(false);

        // Instance is set before onInited fires, so listeners can already reach the window through
        // it.
        Instance = this;

        onInited?.Invoke();
        
        _isInit = true;
        
        TechManager.Instance.UpdateTechUi();
    }

    /// <summary>
    /// OnEnable runs before Start on the first activation, so this flag keeps it from refreshing
    /// before the lists are built.
    /// </summary>
    private bool _isInit;

    private void OnEnable()
    {
        if (_isInit)
        {
            TechManager.Instance.UpdateTechUi();
        }
    }

    public void ShowList(Toggle toggle, GameObject list)
    {
        // Toggles also report turning off; those calls return here, so only the toggle being
        // switched on plays the sound and swaps the view.
        if (!toggle.isOn)
            return;
        
        SoundManager.Instance.PlaySound(SoundManager.SoundType.Button);

        foodScrollView.SetActive(false);
        makeScrollView.SetActive(false);
        manaScrollView.SetActive(false);
        unitScrollView.SetActive(false);
        specScrollView.SetActive(false);

        list.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Init()
    {
        Init(TechConfig.Tag.Food, foodList);
        Init(TechConfig.Tag.Make, makeList);
        Init(TechConfig.Tag.Mana, manaList);
        Init(TechConfig.Tag.Unit, unitList);
        Init(TechConfig.Tag.Spec, specList);
    }

    /// <summary>
    /// The old children are queued for destruction before any tech is moved in, so the reparented
    /// entries are not among the destroyed objects.
    /// </summary>
    private void Init(TechConfig.Tag techTag, GameObject list)
    {
        foreach (Transform child in list.transform)
        {
            // 清空
            Destroy(child.gameObject);
        }

        foreach (var keyValuePair in TechManager.Instance.techDict)
        {
            Tech tech = keyValuePair.Value;
            if (tech.techTag == techTag)
            {
                // SetParent keeps the world transform by default, which can change the local
                // scale, so it is reset to one to match the list.
                tech.transform.SetParent(list.transform);
                tech.transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }
}
