/*
 * Map tile that holds a ground, an optional building or relic, an enemy group, and purchase and
 * visibility state, and keeps its marks and images in step with them. Awake picks a random ground,
 * shows any relic child, and subscribes to resource updates and to the static OnPurchased, so
 * marks refresh whenever either fires. Purchase and SetBuilding start step animations: short
 * coroutines set flags that let Update shrink the dim mask or grow the building images, after
 * which the tile raises OnUpdated and OnPurchased or calls BuildFinished. CreateSaveData copies
 * the state into SaveData, and InitBySaveData rebuilds ground, building, barrack and enemies from
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Config;
using Manager;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class Tile : MonoBehaviour
{
    //地块信息

    public static UnityEngine.Events.UnityAction<Tile> OnClicked;
    public static UnityEngine.Events.UnityAction<Tile> OnUpdated;
    /// <summary>
    /// Raised when the purchase animation ends, not when Purchase is called.
    /// </summary>
    public static UnityEngine.Events.UnityAction<Tile> OnPurchased;

    private Button _button;
    private Image _image;

    [HideInInspector] public int x;
    [HideInInspector] public int y;
    [Header("建筑图像")] public Image buildingImage;
    [Header("建筑外围图标")] public Image buildingBg;
    [Header("该地砖可买标记")] public Image canBuyMark;
    [Header("该地砖可建造标记")] public Image canBuildMark;
    [Header("战争迷雾遮罩")] public Image mist;
    [Header("稍微变暗的遮罩（可见但没有被购买）")] public Image mark;
    [Header("等级条")] public GameObject lvBar;
    [Header("建筑等级Text")] public Text lvText;
    [Header("建筑可升级到下一阶段标记")] public Image buffMark;
    [Header("建筑可升级标记")] public Image upgradeMark;
    [Header("输入不足标记")] public Image warningMark;

    [Header("/当前地形/")] public Ground ground;
    [Header("/当前建筑/")] public Building building;
    [Header("/当前遗迹/")] public Building relic;
    [Header("/地砖上的敌人/")] public EnemyGroup enemyGroup;
    [Header("/是否被购买/")] public Boolean isPurchased = false;
    [Header("/是否在视野范围/")] public Boolean isCanSee = false;

    /// <summary>
    /// isBuying and isBuilding mark an animation in progress; the start flags are set by the
    /// coroutines to let Update take one more step.
    /// </summary>
    public bool isBuying;
    public bool isBuilding;
    public bool startBuyTimer;
    public bool startBuildTimer;

    public SaveData saveData;

    private void Awake()
    {
        _button = GetComponent<Button>();
        _image = GetComponent<Image>();

        // The tile may have no enemy group, so later code checks it before use.
        enemyGroup = GetComponentInChildren<EnemyGroup>();

        canBuyMark.gameObject.SetActive(false);
        canBuildMark.gameObject.SetActive(false);
        mark.gameObject.SetActive(false);
        lvBar.gameObject.SetActive(false);

        warningMark.gameObject.SetActive(false);

        //获取初始地块类型
        ground = GetComponent<GroundRandom>().RandomGroundList();
        UpdateGroundImage();

        //获取初始建筑
        building = null;
        buildingImage.enabled = false;
        buildingBg.enabled = false;

        // 获取初始遗迹
        relic = GetComponentInChildren<Building>();
        if (relic)
        {
            buildingImage.enabled = true;
            buildingBg.enabled = true;
            UpdateBuildingImage(relic);
        }

        _button.onClick.AddListener(Clicked);
        UpdateTileColor();

        ResManager.OnUpdated += UpdateMark;
        // Every tile subscribes, so one purchase refreshes the marks on all tiles.
        OnPurchased += UpdateMark;

        isBuying = false;
        isBuilding = false;
        startBuyTimer = false;
        startBuildTimer = false;
    }


    /// <summary>
    /// Waits 0.03 seconds, then asks for one more step while buying continues; Update restarts it
    /// on each step, so steps come at most once per frame and roughly every 0.03 seconds.
    /// </summary>
    private IEnumerator BuyTimer()
    {
        yield return new WaitForSeconds(0.03f);
        if (isBuying)
        {
            startBuyTimer = true;
        }
    }

    private IEnumerator BuildTimer()
    {
        yield return new WaitForSeconds(0.03f);
        if (isBuilding)
        {
            startBuildTimer = true;
        }
    }

    private void Update()
    {
        if (startBuyTimer)
        {
            StartCoroutine(BuyTimer());
            // The mask loses 0.08 of height per step, so from 1 it takes about thirteen steps to
            // reach zero; the step after that finishes, and the coroutine started above then sees
            // isBuying false and ends the chain.
            if (mark.rectTransform.localScale.y > 0)
                mark.rectTransform.localScale = new Vector3(1, mark.rectTransform.localScale.y - 0.08f, 1);
            else
            {
                OnUpdated?.Invoke(this);
                OnPurchased?.Invoke(this);
                isBuying = false;

                mark.gameObject.SetActive(false);
                mark.rectTransform.localScale = new Vector3(1, 1, 1);
            }

            startBuyTimer = false;
        }
        if (startBuildTimer)
        {
            StartCoroutine(BuildTimer());

            // The background grows first and then the image, 0.2 per step from zero, so each needs
            // about five steps before the build finishes.
            if (buildingBg.rectTransform.localScale.y < 1)
            {
                buildingBg.rectTransform.localScale = new Vector3(buildingBg.rectTransform.localScale.x + 0.2f, buildingBg.rectTransform.localScale.y + 0.2f, 1);
            }
            else if (buildingImage.rectTransform.localScale.y < 1)
            {
                buildingImage.rectTransform.localScale = new Vector3(buildingImage.rectTransform.localScale.x + 0.2f, buildingImage.rectTransform.localScale.y + 0.2f, 1);
            }
            else
            {
                BuildFinished();
                isBuilding = false;
            }
            startBuildTimer = false;
        }
    }

    /// <summary>
    /// Special and Buff buildings have no level bar; the rest show one. The tile then refreshes its
    /// marks and all resources before announcing the building.
    /// </summary>
    private void BuildFinished()
    {
        OnUpdated?.Invoke(this);

        if (building.buildingTag == BuildingConfig.Tag.Special
            || building.buildingTag == BuildingConfig.Tag.Buff)
        {
            lvBar.gameObject.SetActive(false);
        }
        else
        {
            lvBar.gameObject.SetActive(true);
        }

        UpdateMark();

        ResManager.UpdateAllRes();

        Building.OnUpdated?.Invoke(building);
    }

    private void OnDestroy()
    {
        if (ResManager.OnUpdated != null)
            ResManager.OnUpdated -= UpdateMark;
        OnPurchased -= UpdateMark;
    }

    private void UpdateGroundImage()
    {
        _image.sprite = ground.spriteImage;
        UpdateTileColor();
    }

    /// <summary>
    /// Picks one of three looks: white when purchased, gray when visible but not bought, and
    /// otherwise mist, hidden enemies and a button that cannot be clicked; a living enemy group is
    /// shown again on every call.
    /// </summary>
    private void UpdateTileColor()
    {
        _button.interactable = true;
        mist.gameObject.SetActive(false);

        if (enemyGroup && !enemyGroup.isDead)
        {
            enemyGroup.gameObject.SetActive(true);
        }

        if (isPurchased)
            _image.color = Color.white;
        else if (isCanSee)
            _image.color = Color.gray;
        else
        {
            mist.gameObject.SetActive(true);
            if (enemyGroup)
            {
                enemyGroup.gameObject.SetActive(false);
            }

            _button.interactable = false;
        }
            
    }

    /// <summary>
    /// OnPurchased handler: any tile's purchase refreshes this tile's marks.
    /// </summary>
    private void UpdateMark(Tile tile)
    {
        UpdateMark();
    }

    private void UpdateMark()
    {
        // Destroyed Unity objects compare equal to null, so this returns for destroyed tiles.
        if (!this)
            return;

        if (isPurchased)
        {
            // Purchased tiles show the build mark only while they have no building.
            canBuildMark.gameObject.SetActive(!building);
            if (building && building.buildingTag != BuildingConfig.Tag.Buff)
            {
                lvText.text = building.lv.ToString();
                if (building.CanUpgrade(1))
                {
                    // Checks whether the building can climb the whole gap to the next buff level,
                    // e.g. lv 7 with next buff level 10 asks for 3; if so, buffMark replaces
                    // upgradeMark.
                    if (building.CanUpgrade(BuildingConfig.GetNextBuffLv(building.lv) - building.lv))
                    {
                        upgradeMark.gameObject.SetActive(false);
                        buffMark.gameObject.SetActive(true);
                    }
                    else
                    {
                        upgradeMark.gameObject.SetActive(true);
                        buffMark.gameObject.SetActive(false);
                    }
                }
                else
                {
                    upgradeMark.gameObject.SetActive(false);
                    buffMark.gameObject.SetActive(false);
                }

                warningMark.gameObject.SetActive(building.IsNeedInput());
            }
            else
            {
                upgradeMark.gameObject.SetActive(false);
                buffMark.gameObject.SetActive(false);
                warningMark.gameObject.SetActive(false);
            }
        }
        else
        {
            // An unbought tile shows the buy mark only when food covers the ground's cost, no
            // living enemy holds it, and TileManager allows the purchase.
            canBuyMark.gameObject.SetActive(false);
            if (ResManager.IsEnough(ResConfig.BasicType.Food, ground.GetBuyCost()))
            {
                if (!enemyGroup || enemyGroup.isDead)
                {
                    canBuyMark.gameObject.SetActive(TileManager.Instance.IsItCanBuy(this));
                }
            }
        }
    }

    /// <summary>
    /// isPurchased is set at once, but OnPurchased waits until the dim-mask animation finishes.
    /// </summary>
    public void Purchase()
    {
        isPurchased = true;
        canBuyMark.gameObject.SetActive(false);

        UpdateTileColor();

        isBuying = true;
        MessageWindow.Instance.Close();

        StartCoroutine(BuyTimer());
        mark.gameObject.SetActive(true);

        if (relic)
        {
            // The relic component goes through the Building overload, so nothing is instantiated
            // and no grow animation runs; BuildFinished follows at once.
            SetBuilding(relic); // 设置初始遗迹
            BuildFinished();
        }
    }

    private void Clicked()
    {
        if (OnClicked != null)
        {
            OnClicked(this);
        }
    }

    /// <summary>
    /// Replaces any current building; an old Unit building first gives its unit back to UnitManager
    /// and loses its barrack. The prefab is instantiated under the tile and grows in through
    /// BuildTimer.
    /// </summary>
    public void SetBuilding(GameObject tempBuilding)
    {
        if (building)
        {
            if (building.buildingTag == BuildingConfig.Tag.Unit)
            {
                Barrack barrack = GetComponentInChildren<Barrack>();
                UnitManager.Instance.ReduceUnits(barrack.unit);
                Destroy(barrack.gameObject);
            }

            Destroy(building.gameObject);
            building = null;
        }

        GameObject newBuilding = Instantiate(tempBuilding, transform);

        SetBuilding(newBuilding.GetComponent<Building>());

        isBuilding = true;
        StartCoroutine(BuildTimer());

        MessageWindow.Instance.Close();

        // The scales are zeroed after SetBuilding so that Update grows both images up from
        // nothing.
        buildingImage.gameObject.transform.localScale = new Vector3(0, 0, 1);
        buildingBg.gameObject.transform.localScale = new Vector3(0,0,1);
    }

    /// <summary>
    /// Shared by the prefab path and the relic path; Unit buildings also register their barrack's
    /// unit with UnitManager here.
    /// </summary>
    private void SetBuilding(Building tempBuilding)
    {
        building = tempBuilding;
        buildingImage.enabled = true;
        buildingBg.enabled = true;
        UpdateBuildingImage(building);

        if (building.buildingTag == BuildingConfig.Tag.Unit)
        {
            // Looked up on the new building: a replaced one stays a child until the frame ends.
            Barrack barrack = building.GetComponentInChildren<Barrack>();
            barrack.unit = UnitManager.Instance.AddUnits(barrack);
            barrack.UpdateUnitMaxMan();
            barrack.UpdateSelf();
        }
    }

    /// <summary>
    /// Each call first restores the default image color, position and size, so settings from a
    /// previous building type do not carry over.
    /// </summary>
    private void UpdateBuildingImage(Building tmpBuilding)
    {
        buildingImage.sprite = tmpBuilding.spriteImage;
        buildingImage.color = new Color(1, 1, 1, 1);
        buildingImage.rectTransform.localPosition = new Vector3(0, -10, 0);
        buildingImage.rectTransform.sizeDelta = new Vector2(150, 150);
        
        // Bridges and tunnels show only their background sprite; alpha zero hides the building
        // image.
        if (tmpBuilding.type == BuildingConfig.Type.Bridge)
        {
            buildingImage.color = new Color(1, 1, 1, 0);
            buildingBg.sprite = BuildingConfig.Instance.bridgeBg;
        }
        
        if (tmpBuilding.type == BuildingConfig.Type.Tunnel)
        {
            buildingImage.color = new Color(1, 1, 1, 0);
            buildingBg.sprite = BuildingConfig.Instance.tunnelBg;
        }


        if (tmpBuilding.buildingTag == BuildingConfig.Tag.Buff)
        {
            buildingBg.sprite = BuildingConfig.Instance.towerBg;
            buildingImage.rectTransform.localPosition = new Vector3(0, -60, 0);
            buildingImage.rectTransform.sizeDelta = new Vector2(120, 120);
        }

        // An unbought relic is drawn dimmed; after purchase, SetBuilding redraws it in full color.
        if (relic != null && !isPurchased)
        {
            buildingImage.color = new Color(0.45f, 0.45f, 0.45f, buildingImage.color.a);
            buildingBg.color = new Color(0.33f, 0.33f, 0.33f);
        }
        else
        {
            // The alpha stays, so a bridge or tunnel keeps its hidden image.
            buildingImage.color = new Color(1, 1, 1, buildingImage.color.a);
            
            switch (tmpBuilding.buildingTag)
            {
                case BuildingConfig.Tag.Make:
                    buildingBg.color = new Color(0.4f,0.8f,0.4f);
                    break;
                
                case BuildingConfig.Tag.Mana:
                    buildingBg.color = new Color(0.45f,0.6f,1f);
                    break;
                
                case BuildingConfig.Tag.Unit:
                    buildingBg.color = new Color(0.78f,0.43f,0.40f);
                    break;
                
                case BuildingConfig.Tag.Special:
                    buildingBg.color = new Color(1f,1f,1f);
                    break;
                
                case BuildingConfig.Tag.Buff:
                    buildingBg.color = new Color(0.9f,1f,0.35f);
                    break;
                
                default:
                    buildingBg.color = new Color(0.83f, 0.7f, 0.3f); // 食物
                    break;
            }
        }
    }

    /// <summary>
    /// Reuses the existing SaveData object and overwrites its fields; the building type and level
    /// are written only when isHaveBuilding is true.
    /// </summary>
    public void CreateSaveData()
    {
        if (saveData == null)
        {
            saveData = new SaveData();
        }

        saveData.groundType = ground.type;
        saveData.isPurchased = isPurchased;

        if (building == null)
        {
            saveData.isHaveBuilding = false;
        }
        else
        {
            saveData.isHaveBuilding = true;
            saveData.buildingType = building.type;
            saveData.buildingLv = building.lv;

            if (building.buildingTag == BuildingConfig.Tag.Unit)
            {
                Barrack barrack = GetComponentInChildren<Barrack>();
                saveData.trainPoint = barrack.trainPoint;
            }
        }

        if (enemyGroup)
        {
            // The array keeps one slot per enemy unit, with null for empty slots, so its length
            // matches enemyGroup.units.
            saveData.units = new Unit.SaveData[enemyGroup.units.Length];
            for (int i = 0; i < enemyGroup.units.Length; i++)
            {
                if (enemyGroup.units[i])
                {
                    saveData.units[i] = enemyGroup.units[i].CreateSaveData();
                }
                else
                {
                    saveData.units[i] = null;
                }
            }

            saveData.isDead = enemyGroup.isDead;
        }
    }

    public class SaveData
    {
        public GroundConfig.Type groundType;
        public bool isPurchased;
        public bool isHaveBuilding;
        public BuildingConfig.Type buildingType;
        public int buildingLv;
        public float trainPoint;

        public Unit.SaveData[] units;
        public Dictionary<Unit, int> unitsNum;
        public bool isDead;
    }

    /// <summary>
    /// Needs saveData to be set first. The current Ground child is destroyed and a new one is made
    /// from the prefab for the saved type.
    /// </summary>
    public void InitBySaveData()
    {
        // 销毁旧的Ground
        Destroy(GetComponentInChildren<Ground>().gameObject);

        // 创建新的
        GameObject groundGo = GroundConfig.Instance.groundGoDict[saveData.groundType];
        groundGo = Instantiate(groundGo, transform);
        ground = groundGo.GetComponent<Ground>();
        UpdateGroundImage();

        // 更新是否购买
        isPurchased = saveData.isPurchased;
        UpdateTileColor();
        
        // 生成建筑
        if (saveData.isHaveBuilding)
        {
            GameObject buildingGo = BuildingConfig.Instance.buildingGoDict[saveData.buildingType];
            buildingGo = Instantiate(buildingGo, transform);
            // A restored building is instantiated directly and skips the grow animation and
            // BuildFinished.
            building = buildingGo.GetComponent<Building>();
            buildingImage.enabled = true;
            buildingBg.enabled = true;
            UpdateBuildingImage(building);

            if (building.buildingTag == BuildingConfig.Tag.Special
                || building.buildingTag == BuildingConfig.Tag.Buff)
            {
                lvBar.gameObject.SetActive(false);
            }
            else
            {
                lvBar.gameObject.SetActive(true);
            }

            building.lv = saveData.buildingLv;

            if (building.buildingTag == BuildingConfig.Tag.Unit)
            {
                Barrack barrack = GetComponentInChildren<Barrack>();
                barrack.unit = UnitManager.Instance.AddUnits(barrack);
                barrack.UpdateUnitMaxMan();
                barrack.UpdateSelf();
                // The saved trainPoint is applied after UpdateSelf, as the last step.
                barrack.trainPoint = saveData.trainPoint;
            }
        }
        
        // 创建敌人
        if (enemyGroup && saveData.units != null)
        {
            // Saved units are matched by Id, not by slot, so each live unit takes the saved entry
            // with its id; if two entries share an id, the later one wins.
            for (int i = 0; i < enemyGroup.units.Length; i++)
            {
                if (enemyGroup.units[i] != null)
                {
                    foreach (Unit.SaveData s in saveData.units)
                    {
                        if (s != null && s.Id == enemyGroup.units[i].id)
                        {
                            enemyGroup.units[i].InitBySaveData(s);
                        }
                    }
                }
            }

            enemyGroup.isDead = saveData.isDead;
            enemyGroup.UpdateUi();
        }
    }

    /// <summary>
    /// Changing visibility redraws the tile at once through UpdateTileColor.
    /// </summary>
    public void SetCanSee(bool value)
    {
        // 设置是否可见
        isCanSee = value;
        UpdateTileColor();

    }
}
