/*
 * Build creates the config objects first, then the managers, then the canvas, because later steps
 * read what earlier ones stored in the static fields. Prefab-like objects, such as ground types,
 * buildings, units, map tile sets and list templates, go under the inactive _prefabs holder, so
 * Program's lookups, which skip inactive subtrees, never reach them. Small helpers do the
 * repetitive work: Go and Add create named children, Fill gives a child to each empty public
 * widget field, Tabs groups toggles, Wire adds click listeners, and Set assigns a field by name.
 */
using System;
using System.Reflection;
using Config;
using Manager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;

/// <summary>
/// Builds the game's scene in code, as the Unity editor would hold it: the config objects with a
/// small set of content, the managers, the windows and widgets, and the prefabs under an inactive
/// holder. The scene is built under an inactive root and switched on when complete.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Created first in Build; every helper that makes a template parents it here, so it must exist
    /// before any Ground, Building or Unit call.
    /// </summary>
    private static Transform _prefabs;
    /// <summary>
    /// Set in BuildManagers and read in BuildCanvas, so the managers must be built before the
    /// canvas.
    /// </summary>
    private static MapManager _mapManager;
    /// <summary>
    /// Set by BuildResetWindow, which BuildCanvas calls before it hands the window to the side bar.
    /// </summary>
    private static ResetWindow _resetWindow;

    public static GameObject Build()
    {
        GameObject root = new GameObject("Scene");
        root.SetActive(false);
        _prefabs = Go("Prefabs", root.transform).transform;
        _prefabs.gameObject.SetActive(false);

        Transform configs = Go("Configs", root.transform).transform;
        Add<DigitsConfig>("DigitsConfig", configs).text = new[] { "K", "M", "B", "T", "aa", "ab", "ac", "ad", "ae", "af" };
        BuildResConfig(configs);
        GroundConfig groundConfig = Add<GroundConfig>("GroundConfig", configs);
        // Later code picks grounds by index in this order. For example, grounds[2] is the Water
        // prefab, the bridge's only allowed ground.
        groundConfig.list = new[]
        {
            Ground(GroundConfig.Type.Grass, "草地"), Ground(GroundConfig.Type.Swamp, "沼泽"), Ground(GroundConfig.Type.Water, "水域"),
            Ground(GroundConfig.Type.Mountain, "山地"), Ground(GroundConfig.Type.Forest, "森林")
        };
        BuildingConfig buildingConfig = Add<BuildingConfig>("BuildingConfig", configs);
        GameObject[] grounds = groundConfig.list;
        // The arguments are object name, type, display name, tag, tech, build cost, upgrade cost
        // seed, input, output, output seed, and then the allowed grounds. The wheat farm costs 0,
        // needs no input, yields Wheat with seed 5, and fits Grass or Forest.
        GameObject farm = Building("WheatFarm", BuildingConfig.Type.Wheat, "小麦田", BuildingConfig.Tag.Food, TechConfig.Type.Wheat, 0, 10, ResConfig.Type.Null, ResConfig.Type.Wheat, 5, grounds[0], grounds[4]);
        GameObject bakery = Building("Bakery", BuildingConfig.Type.Bread, "面包坊", BuildingConfig.Tag.Make, TechConfig.Type.Bread, 30, 20, ResConfig.Type.Wheat, ResConfig.Type.Bread, 2, grounds[0], grounds[1], grounds[3]);
        GameObject flowers = Building("FlowerField", BuildingConfig.Type.Flower, "花田", BuildingConfig.Tag.Mana, TechConfig.Type.Flower, 40, 20, ResConfig.Type.Null, ResConfig.Type.Flower, 1, grounds[0], grounds[1], grounds[4]);
        GameObject barrack = Building("KnifeBarrack", BuildingConfig.Type.Knife, "刀剑兵营", BuildingConfig.Tag.Unit, TechConfig.Type.KnifeMan, 50, 30, ResConfig.Type.Null, ResConfig.Type.Null, 0, grounds[0], grounds[3]);
        Building barrackBuilding = barrack.GetComponent<Building>();
        // Replaces the Tech second cost that Building sets with a Make cost of 10 and an upgrade
        // seed of 5.
        barrackBuilding.costType2 = ResConfig.BasicType.Make;
        barrackBuilding.buildCost2 = 10;
        barrackBuilding.upgradeCostSeed2 = 5;
        Barrack barrackPart = barrack.AddComponent<Barrack>();
        barrackPart.building = barrackBuilding;
        // The knife unit template has id 0, cd 2, man 0, atk 3 and def, mad and spd 1. The same
        // object is listed in UnitConfig below.
        barrackPart.unitGo = Unit("KnifeUnit", 0, "刀剑兵", UnitConfig.Type.Knife, 2, 0, 3, 1, 1, 1, "连斩", _prefabs).gameObject;
        barrackPart.techType = TechConfig.Type.KnifeSpeed;
        barrackPart.trainPointMax = 2;
        GameObject bridge = Building("Bridge", BuildingConfig.Type.Bridge, "桥梁", BuildingConfig.Tag.Special, TechConfig.Type.Bridge, 20, 10, ResConfig.Type.Null, ResConfig.Type.Null, 0, grounds[2]);
        // Towers are Buff-tagged buildings at no cost with a BuffBuilding part. This one targets a
        // building type, the next one a tag.
        GameObject typeTower = Tower("WheatTower", BuildingConfig.Type.Buff_Type, "丰收塔", 1, 1.5f);
        typeTower.GetComponent<BuffBuilding>().buildingType = BuildingConfig.Type.Wheat;
        GameObject tagTower = Tower("FoodTower", BuildingConfig.Type.Buff_Tag, "粮仓塔", 2, 2f);
        tagTower.GetComponent<BuffBuilding>().buildingTag = BuildingConfig.Tag.Food;
        buildingConfig.buildingList = new[] { farm, bakery, flowers, barrack, bridge, typeTower, tagTower };
        buildingConfig.buildingBg = new Sprite("buildingBg");
        buildingConfig.bridgeBg = new Sprite("bridgeBg");
        buildingConfig.tunnelBg = new Sprite("tunnelBg");
        buildingConfig.towerBg = new Sprite("towerBg");
        // Holds the same GameObject that the barrack trains from, so both refer to one template.
        Add<UnitConfig>("UnitConfig", configs).UnitList = new[] { barrackPart.unitGo };
        MapConfig mapConfig = Add<MapConfig>("MapConfig", configs);
        // Each map's tile set goes under _prefabs; the tower and building prefabs passed in are
        // copied onto tiles as relics.
        mapConfig.maps = new[] { Map1(mapConfig.transform, grounds, typeTower, flowers), Map2(mapConfig.transform, grounds, farm, tagTower) };
        TechConfig techConfig = Add<TechConfig>("TechConfig", configs);
        techConfig.techMul = 1;
        // The arguments are type, tag, name, buff text, starting level, buff multiplier and cost
        // seed. Only KnifeMan passes a buff seed, 10; the rest use 1.
        techConfig.techList = new[]
        {
            Tech(techConfig.transform, TechConfig.Type.Wheat, TechConfig.Tag.Food, "小麦产量", "×", 1, 0.2f, 2),
            Tech(techConfig.transform, TechConfig.Type.Bread, TechConfig.Tag.Make, "面包产量", "×", 1, 0.2f, 3),
            Tech(techConfig.transform, TechConfig.Type.Flower, TechConfig.Tag.Mana, "花田", "×", 0, 0.2f, 5),
            Tech(techConfig.transform, TechConfig.Type.KnifeMan, TechConfig.Tag.Unit, "刀剑兵人数", "", 1, 5, 3, 10),
            Tech(techConfig.transform, TechConfig.Type.KnifeSpeed, TechConfig.Tag.Unit, "刀剑兵训练", "×", 1, 0.5f, 3),
            Tech(techConfig.transform, TechConfig.Type.Bridge, TechConfig.Tag.Spec, "桥梁建造", "", 1, 0, 5)
        };

        // The managers come before the canvas, since BuildCanvas places the map content into
        // _mapManager.
        BuildManagers(Go("Managers", root.transform).transform);
        BuildCanvas(Go("Canvas", root.transform).transform);
        return root;
    }

    private static void BuildResConfig(Transform configs)
    {
        ResConfig resConfig = Add<ResConfig>("ResConfig", configs);
        // Basic resources come first; each Res below names one of these types as what it converts
        // to, with its seed.
        resConfig.basicResList = new[]
        {
            BasicRes(resConfig.transform, ResConfig.BasicType.Food, "食物"), BasicRes(resConfig.transform, ResConfig.BasicType.Make, "材料"),
            BasicRes(resConfig.transform, ResConfig.BasicType.Mana, "魔力"), BasicRes(resConfig.transform, ResConfig.BasicType.Tech, "科技点")
        };
        resConfig.resList = new[]
        {
            Res(resConfig.transform, ResConfig.Type.Wheat, "小麦", "食物", ResConfig.BasicType.Food, 2),
            Res(resConfig.transform, ResConfig.Type.Bread, "面包", "材料", ResConfig.BasicType.Make, 3),
            Res(resConfig.transform, ResConfig.Type.Flower, "花", "魔力", ResConfig.BasicType.Mana, 4)
        };
    }

    private static void BuildManagers(Transform managers)
    {
        Add<SaveManager>("SaveManager", managers);
        SoundManager sound = Add<SoundManager>("SoundManager", managers);
        // Both sources are children of the SoundManager object.
        sound.soundSource = Add<AudioSource>("soundSource", sound.transform);
        sound.musicSource = Add<AudioSource>("musicSource", sound.transform);
        sound.buttonClip = new AudioClip("button");
        sound.background = new AudioClip("background");
        Add<TimeSync>("TimeSync", managers);
        Add<AdsManager>("AdsManager", managers);
        Add<ResManager>("ResManager", managers);
        // Map1 places tiles at x and y from 0 to 3, four to a row.
        Add<TileManager>("TileManager", managers).width = 4;
        _mapManager = Add<MapManager>("MapManager", managers);
        // The slot count UnitCountMax is shared with the battle slots and the unit rows, so these
        // arrays line up by index.
        Add<UnitManager>("UnitManager", managers).myUnits = new Unit[UnitManager.UnitCountMax];
        Add<TechManager>("TechManager", managers);
        // The arrow image is a template under the inactive _prefabs holder.
        Add<LineManager>("LineManager", managers).arrow = Add<Image>("Arrow", _prefabs).gameObject;
        Add<OfflineRewardManager>("OfflineRewardManager", managers).rewardMul = 2;
        Add<OfflineTimeManager>("OfflineTimeManager", managers);
        Add<GameManager>("GameManager", managers);
    }

    private static void BuildCanvas(Transform canvas)
    {
        // SafeZoneTop is created first and SafeZoneBottom last, so they sit at the two ends of the
        // canvas's children. Both are also handed to the setting window.
        LayoutElement safeZoneTop = Add<LayoutElement>("SafeZoneTop", canvas);
        TopBar topBar = Add<TopBar>("TopBar", canvas);
        ScrollRect mapView = Add<ScrollRect>("MapView", canvas);
        mapView.gameObject.AddComponent<MapScale>().scrollRect = mapView;
        // Requires _mapManager, so BuildManagers must have run.
        _mapManager.mapContent = Go("Viewport", mapView.transform).transform;
        // The four window fields are skipped so Fill does not give them placeholder children. They
        // are set to the real windows at the end, once those exist.
        SideButtonBar sideBar = Fill(Add<SideButtonBar>("SideButtonBar", canvas), "techWindow", "resetWindow", "settingWindow", "helpWindow");
        Badge(sideBar.techButton, RedPoint.RedPointType.Tech);
        Badge(sideBar.resetButton, RedPoint.RedPointType.Reset);
        // The reset button carries two badges, one for each red-point type.
        Badge(sideBar.resetButton, RedPoint.RedPointType.MapChange);
        Badge(sideBar.helpButton, RedPoint.RedPointType.Help);
        // Needs its own Button, since it is not a widget field that Fill would create.
        OfflineRewardTest timeTravel = Add<OfflineRewardTest>("TimeTravelButton", canvas);
        timeTravel.gameObject.AddComponent<Button>();
        timeTravel.time = 36000;
        timeTravel.tech = "10";

        BuildMessageWindow(canvas);
        BuildBattleWindows(canvas);
        OfflineRewardWindow offline = Window<OfflineRewardWindow>("OfflineRewardWindow", canvas);
        // The text set after Fill replaces the empty Text it created; {1} is a format slot.
        offline.descText.text = "离开了 {1}，期间获得了：";

        ResListInfo resList = Window<ResListInfo>("ResListWindow", canvas);
        // Hidden after filling, so Program cannot find it until something activates it.
        resList.gameObject.SetActive(false);
        // The toggles all come from Fill, so they share resList as parent, which receives the
        // ToggleGroup.
        Tabs(resList.foodToggle, resList.makeToggle, resList.manaToggle, resList.unitToggle);
        // Turns the first tab on without calling listeners during the build.
        resList.foodToggle.SetIsOnWithoutNotify(true);
        ResRow(resList.foodList.transform, ResConfig.Type.Wheat, ResConfig.BasicType.Food, BuildingConfig.Type.Wheat);
        ResRow(resList.makeList.transform, ResConfig.Type.Bread, ResConfig.BasicType.Make, BuildingConfig.Type.Bread);
        ResRow(resList.manaList.transform, ResConfig.Type.Flower, ResConfig.BasicType.Mana, BuildingConfig.Type.Flower);
        for (int i = 0; i < UnitManager.UnitCountMax; i++)
        {
            // Each row records its slot index and gets a Button to tap.
            ResInfoUnit row = Fill(Add<ResInfoUnit>("UnitRow" + i, resList.unitList.transform));
            row.gameObject.AddComponent<Button>();
            row.unitNum = i;
        }

        BuildResetWindow(canvas);
        TechWindow techWindow = Add<TechWindow>("TechWindow", canvas);
        techWindow.gameObject.SetActive(false);
        // Each tab gets a toggle, a scroll view and a list inside that view. Set assigns them by
        // field name, so these names must exist as public fields on TechWindow.
        foreach (string tag in new[] { "food", "make", "mana", "unit", "spec" })
        {
            Set(techWindow, tag + "Toggle", Add<Toggle>(tag + "Toggle", techWindow.transform));
            GameObject scrollView = Go(tag + "ScrollView", techWindow.transform);
            Set(techWindow, tag + "ScrollView", scrollView);
            Set(techWindow, tag + "List", Go(tag + "List", scrollView.transform));
        }
        // Runs after Set, so only fields still empty get Fill's placeholder children.
        Fill(techWindow);
        Tabs(techWindow.foodToggle, techWindow.makeToggle, techWindow.manaToggle, techWindow.unitToggle, techWindow.specToggle);
        techWindow.foodToggle.SetIsOnWithoutNotify(true);

        SettingWindow setting = Add<SettingWindow>("SettingWindow", canvas);
        setting.safeZoneTop = safeZoneTop;
        setting.secondConfirmWindow = Go("secondConfirmWindow", setting.transform);
        setting.secondClearButton = Add<Button>("secondClearButton", setting.secondConfirmWindow.transform);
        setting.secondCancelButton = Add<Button>("secondCancelButton", setting.secondConfirmWindow.transform);
        // The buttons are created first and the confirm panel is then hidden with them inside.
        setting.secondConfirmWindow.SetActive(false);
        // Skips safeZoneBottom, which gets the real canvas element later. The call is chained
        // after Fill so that flexibleHeight, if it was left empty, already has its child.
        Fill(setting, "safeZoneBottom").flexibleHeight.value = 1;
        GameObject help = Go("HelpWindow", canvas);
        Add<Text>("helpText", help.transform).text = "点击地块购买土地，在土地上建造生产建筑，用兵营训练小队击败敌人，回溯换取科技点。";
        // The help window is a plain GameObject, so its close button hides it directly.
        Wire(Add<Button>("closeButton", help.transform), () => help.SetActive(false));
        help.SetActive(false);
        Window<HintWindow>("HintWindow", canvas);
        Window<UnitInfo>("UnitInfo", canvas);
        setting.safeZoneBottom = Add<LayoutElement>("SafeZoneBottom", canvas);

        // The window references are wired only now, after every window exists.
        topBar.ResListWindow = resList.gameObject;
        topBar.techWindow = techWindow.gameObject;
        sideBar.techWindow = techWindow.gameObject;
        sideBar.resetWindow = _resetWindow.gameObject;
        sideBar.settingWindow = setting.gameObject;
        sideBar.helpWindow = help;
        // Each stock text sits inside its own button, which opens the matching window. The variety
        // texts are added to that same button.
        topBar.foodStock = TopBarText(topBar, "foodButton", "foodStock", topBar.OpenFoodWindow);
        topBar.foodVariety = Add<Text>("foodVariety", topBar.foodStock.transform.parent);
        topBar.makeStock = TopBarText(topBar, "makeButton", "makeStock", topBar.OpenMakeWindow);
        topBar.makeVariety = Add<Text>("makeVariety", topBar.makeStock.transform.parent);
        topBar.manaStock = TopBarText(topBar, "manaButton", "manaStock", topBar.OpenManaWindow);
        topBar.manaVariety = Add<Text>("manaVariety", topBar.manaStock.transform.parent);
        topBar.techStock = TopBarText(topBar, "techButton", "techStock", topBar.OpenTechWindow);
        topBar.unitTeam = TopBarText(topBar, "unitButton", "unitTeam", topBar.OpenUnitWindow);
        topBar.unitMan = Add<Text>("unitMan", topBar.unitTeam.transform.parent);
    }

    private static void BuildMessageWindow(Transform canvas)
    {
        MessageWindow message = Add<MessageWindow>("MessageWindow", canvas);
        // The menu is filled first, and only its GameObject is kept.
        message.groundMenu = Fill(Add<GroundMenu>("groundMenu", message.transform)).gameObject;

        BuildMenu buildMenu = Add<BuildMenu>("buildMenu", message.transform);
        // buildButtonGo is skipped because it is set to the BuildButton template below.
        Fill(buildMenu, "buildButtonGo");
        Tabs(buildMenu.allToggle, buildMenu.foodToggle, buildMenu.makeToggle, buildMenu.manaToggle, buildMenu.unitToggle, buildMenu.specialToggle);
        buildMenu.allToggle.SetIsOnWithoutNotify(true);
        buildMenu.buildingContent = Go("buildingContent", buildMenu.transform).transform;
        // The template lives under _prefabs. Its nested areas are built by hand, since Fill would
        // only put flat children directly under the button.
        BuildButton buildButton = Add<BuildButton>("BuildButton", _prefabs);
        buildButton.gameObject.AddComponent<Button>();
        buildButton.cost2Area = Go("cost2Area", buildButton.transform);
        buildButton.cost2Text = Add<Text>("cost2Text", buildButton.cost2Area.transform);
        buildButton.cost2Icon = Add<Image>("cost2Icon", buildButton.cost2Area.transform);
        buildButton.inputArea = Go("inputArea", buildButton.transform);
        buildButton.inputIcon = Add<Image>("inputIcon", buildButton.inputArea.transform);
        buildButton.input2Area = Go("input2Area", buildButton.transform);
        buildButton.input2Icon = Add<Image>("input2Icon", buildButton.input2Area.transform);
        buildButton.timeText = Add<Text>("timeText", Go("timeArea", buildButton.transform).transform);
        buildButton.cover2 = Go("cover2", buildButton.transform);
        buildButton.groundInfo = Add<Text>("groundInfo", buildButton.cover2.transform);
        // buildingGo is left empty on the template, and the filled button becomes the menu's
        // template object.
        buildMenu.buildButtonGo = Fill(buildButton, "buildingGo").gameObject;
        message.buildMenu = buildMenu.gameObject;

        BuildingMenu buildingMenu = Add<BuildingMenu>("buildingMenu", message.transform);
        UpgradeMenu upgradeMenu = Add<UpgradeMenu>("upgradeMenu", buildingMenu.transform);
        UpgradeButton upgradeButton = Add<UpgradeButton>("upgradeButton", upgradeMenu.transform);
        upgradeButton.gameObject.AddComponent<Button>();
        upgradeButton.cost2Text = Add<Text>("cost2Text", upgradeButton.transform);
        // This icon is nested inside the cost text rather than directly under the button.
        upgradeButton.cost2Icon = Add<Image>("cost2Icon", upgradeButton.cost2Text.transform);
        upgradeButton.outputResArea = Go("outputResArea", upgradeButton.transform);
        upgradeButton.outputIcon = Add<Image>("outputIcon", upgradeButton.outputResArea.transform);
        upgradeButton.upgradeSpeed = Add<Text>("upgradeSpeed", upgradeButton.outputResArea.transform);
        // Filled before being assigned, and assigned before Fill runs on upgradeMenu, so Fill
        // keeps this button.
        upgradeMenu.mainButton = Fill(upgradeButton);
        // changeButton comes from Fill(upgradeMenu); the modeText label is then placed inside it.
        Add<Text>("modeText", Fill(upgradeMenu).changeButton.transform);
        buildingMenu.upgradeMenu = upgradeMenu;
        message.buildingMenu = Fill(buildingMenu).gameObject;
        Wire(Add<Button>("closeButton", message.transform), message.Close);
    }

    private static void BuildBattleWindows(Transform canvas)
    {
        BattleInfo info = Add<BattleInfo>("BattleInfo", canvas);
        // Each slot gets a filled UnitInfoMini and a Button, one slot per unit index.
        info.herosGos = Slots(info.transform, "hero", slot => Fill(slot.AddComponent<UnitInfoMini>()).gameObject.AddComponent<Button>());
        info.enemyGos = Slots(info.transform, "enemy", slot => Fill(slot.AddComponent<UnitInfoMini>()).gameObject.AddComponent<Button>());
        info.startBattleButton = Add<Button>("startBattleButton", info.transform);
        info.startButtonText = Add<Text>("startButtonText", info.startBattleButton.transform);
        Fill(info);

        BattleWindow battle = Add<BattleWindow>("BattleWindow", canvas);
        battle.battleManager = Fill(Add<BattleManager>("BattleManager", battle.transform));
        // The battle slots carry an image with frame and info children instead of a UnitInfoMini.
        UnityAction<GameObject> unitSlot = slot =>
        {
            slot.AddComponent<Image>();
            Add<Image>("frame", slot.transform);
            Add<Text>("info", slot.transform);
        };
        battle.herosGos = Slots(battle.transform, "hero", unitSlot);
        battle.enemyGos = Slots(battle.transform, "enemy", unitSlot);
        battle.loseGo = Add<Button>("loseGo", battle.transform).gameObject;
        Fill(battle);

        Window<BattleRewardManager>("BattleRewardWindow", canvas);
    }

    private static void BuildResetWindow(Transform canvas)
    {
        // Stored in _resetWindow for BuildCanvas, and hidden until opened.
        ResetWindow reset = _resetWindow = Add<ResetWindow>("ResetWindow", canvas);
        reset.gameObject.SetActive(false);
        reset.hintText = Add<Text>("hintText", Go("hintArea", reset.transform).transform);
        // {1} is a format slot.
        reset.hintText.text = "至少购买 {1} 块地砖才能回溯";
        reset.sumText = Add<Text>("sumText", Go("sumArea", reset.transform).transform);
        reset.resGrandTotalInfo = Fill(Add<ResGrandTotalInfo>("resGrandTotalInfo", reset.transform));
        reset.secondConfirm = Go("secondConfirm", reset.transform);
        reset.secondConfirmYes = Add<Button>("secondConfirmYes", reset.secondConfirm.transform);
        reset.secondConfirmNo = Add<Button>("secondConfirmNo", reset.secondConfirm.transform);
        reset.secondConfirmTech = Add<Text>("secondConfirmTech", reset.secondConfirm.transform);
        // Runs last, after the hand-built parts are set, so only the remaining empty fields get
        // children.
        Fill(reset);

        MapWindow mapWindow = Add<MapWindow>("MapWindow", canvas);
        mapWindow.content = Go("content", mapWindow.transform).transform;
        // The MapInfo template lives under _prefabs.
        mapWindow.stageGo = Fill(Add<MapInfo>("MapInfo", _prefabs)).gameObject;
        Fill(mapWindow);
    }

    private static Map Map1(Transform parent, GameObject[] g, GameObject tower, GameObject flowers)
    {
        // Map1 has multiple 1, needs 6 tiles, and has a tile cost seed of 10. Only the corner tile
        // at 0,0 starts bought.
        Map map = MapObject(parent, 1, "翠绿平原", "一片开阔的平原，适合耕种。", 1, 6, 10);
        Transform tiles = map.mapGo.transform;
        Tile(tiles, 0, 0, true, g[0]);
        Relic(Tile(tiles, 0, 1, false, g[0]), tower);
        Tile(tiles, 0, 2, false, g[0], g[1]);
        Tile(tiles, 0, 3, false, g[2]);
        Tile(tiles, 1, 0, false, g[0]);
        Relic(Tile(tiles, 1, 1, false, g[4]), flowers);
        Enemies(Tile(tiles, 1, 2, false, g[0]), false, 150, 80, 30, Enemy(1, "哥布林", UnitConfig.Type.Mobu, 5, 1, 1, 0.5f, "怒吼"),
            Enemy(2, "爆破鬼", UnitConfig.Type.Explode, 3, 2, 1, 0.4f, "自爆"));
        Tile(tiles, 1, 3, false, g[3]);
        Tile(tiles, 2, 0, false, g[0]);
        Enemies(Tile(tiles, 2, 1, false, g[0]), true, 500, 200, 100, Enemy(3, "魔王", UnitConfig.Type.Boss, 5, 3, 1.5f, 0.8f, "魔王之怒"));
        Tile(tiles, 2, 2, false, g[3], g[0]);
        Tile(tiles, 2, 3, false, g[0]);
        Enemies(Tile(tiles, 3, 0, false, g[1]), false, 100, 50, 20, Enemy(4, "哥布林", UnitConfig.Type.Mobu, 6, 1, 1, 0.5f, "怒吼"));
        Tile(tiles, 3, 1, false, g[2]);
        Tile(tiles, 3, 2, false, g[4]);
        Tile(tiles, 3, 3, false, g[0], g[4]);
        return map;
    }

    private static Map Map2(Transform parent, GameObject[] g, GameObject farm, GameObject tower)
    {
        // Map2 has multiple 2, needs 5 tiles, and has a tile cost seed of 50. It has only rows 0
        // to 2.
        Map map = MapObject(parent, 2, "幽暗森林", "茂密的森林深处，敌人更加强大。", 2, 5, 50);
        Transform tiles = map.mapGo.transform;
        Tile(tiles, 0, 0, true, g[0]);
        Relic(Tile(tiles, 0, 1, false, g[0]), tower);
        Tile(tiles, 0, 2, false, g[4]);
        Tile(tiles, 0, 3, false, g[0], g[1]);
        Tile(tiles, 1, 0, false, g[0]);
        Relic(Tile(tiles, 1, 1, false, g[0]), farm);
        Enemies(Tile(tiles, 1, 2, false, g[4]), false, 300, 150, 60, Enemy(1, "森林狼", UnitConfig.Type.Mobu, 8, 1.5f, 1, 0.6f, "狼嚎"));
        Tile(tiles, 1, 3, false, g[1]);
        Tile(tiles, 2, 0, false, g[2]);
        Tile(tiles, 2, 1, false, g[0]);
        Tile(tiles, 2, 2, false, g[3]);
        Enemies(Tile(tiles, 2, 3, false, g[0]), true, 1000, 500, 200, Enemy(2, "树妖王", UnitConfig.Type.Boss, 8, 2, 2, 0.8f, "森之怒"));
        return map;
    }

    private static Map MapObject(Transform parent, int id, string name, string desc, float multiple, int tileRequire, float costSeed)
    {
        Map map = Add<Map>("Map" + id, parent);
        map.id = id;
        map.mapName = name;
        map.desc = desc;
        map.multiple = multiple;
        map.tileRequire = tileRequire;
        map.tileCostSeed = costSeed;
        // These tile price parameters and the version are the same for every map.
        map.tilePriorNumber = 3;
        map.tilePriorMul = 1.2f;
        map.tileMiddleMul = 1.3f;
        map.tileLastNumber = 3;
        map.tileLastMul = 1.6f;
        map.version = 1;
        // The tile set shares the map object's name but lives under the inactive _prefabs holder,
        // so a path search for "Map1" finds only the config object.
        map.mapGo = Go("Map" + id, _prefabs);
        return map;
    }

    private static Tile Tile(Transform map, int x, int y, bool bought, params GameObject[] grounds)
    {
        Tile tile = Add<Tile>("Tile_" + x + "_" + y, map);
        // x is the row and y the column, 160 units apart. For example, Tile_1_2 sits at (320,
        // -160).
        tile.transform.localPosition = new Vector3(y * 160, -x * 160, 0);
        tile.gameObject.AddComponent<Button>();
        tile.gameObject.AddComponent<Image>();
        // The tile's allowed grounds are passed through to GroundRandom.
        tile.gameObject.AddComponent<GroundRandom>().groundList = grounds;
        tile.lvBar = Go("lvBar", tile.transform);
        tile.lvText = Add<Text>("lvText", tile.lvBar.transform);
        tile.isPurchased = bought;
        Fill(tile);
        // buffMark and upgradeMark come from Fill, so they must be fields Fill fills; both start
        // hidden.
        tile.buffMark.gameObject.SetActive(false);
        tile.upgradeMark.gameObject.SetActive(false);
        return tile;
    }

    private static void Relic(Tile tile, GameObject building)
    {
        if (building != null)
        {
            // Renames the copy to the prefab's name, replacing Unity's default clone name, so
            // relic paths read like the building's.
            UnityEngine.Object.Instantiate(building, tile.transform).name = building.name;
        }
    }

    private static void Enemies(Tile tile, bool boss, float food, float make, float mana, params Unit[] units)
    {
        EnemyGroup group = Add<EnemyGroup>("EnemyGroup", tile.transform);
        group.isBoss = boss;
        // Rewards are wrapped in SFloat.
        group.rewardFood = new SFloat(food);
        group.rewardMake = new SFloat(make);
        group.rewardMana = new SFloat(mana);
        for (int i = 0; i < units.Length; i++)
        {
            // Moves each unit from _prefabs into the group, keeping its local transform, and
            // stores it at the same index.
            units[i].transform.SetParent(group.transform, false);
            group.units[i] = units[i];
        }
    }

    private static Unit Enemy(int id, string name, UnitConfig.Type type, int man, float atk, float def, float spd, string skill)
    {
        // Enemies always have cd 3, and def is used for both def and mad.
        Unit unit = Unit("Enemy" + id, id, name, type, 3, man, atk, def, def, spd, skill, _prefabs);
        unit.maxMan = man;
        return unit;
    }

    private static Unit Unit(string objectName, int id, string name, UnitConfig.Type type, int cd, int man, float atk, float def, float mad, float spd, string skill, Transform parent)
    {
        Unit unit = Add<Unit>(objectName, parent);
        unit.id = id;
        unit.unitName = name;
        unit.spriteImage = new Sprite(objectName);
        unit.type = type;
        unit.desc = name + "小队";
        unit.skillName = skill;
        unit.skillDesc = skill + "：按兵种发动技能";
        unit.cd = cd;
        unit.man = man;
        // Every unit made here attacks with Physics.
        unit.atkType = UnitConfig.AtkType.Physics;
        unit.atkSeed = atk;
        unit.defSeed = def;
        unit.madSeed = mad;
        unit.spdSeed = spd;
        return unit;
    }

    private static GameObject Ground(GroundConfig.Type type, string name)
    {
        // The object and its sprite are both named after the enum value.
        Ground ground = Add<Ground>(type.ToString(), _prefabs);
        ground.type = type;
        ground.groundName = name;
        ground.spriteImage = new Sprite(type.ToString());
        return ground.gameObject;
    }

    private static GameObject Building(string objectName, BuildingConfig.Type type, string name, BuildingConfig.Tag tag, TechConfig.Type tech,
        float cost, float upgradeCost, ResConfig.Type input, ResConfig.Type output, float outputSeed, params GameObject[] field)
    {
        Building building = Add<Building>(objectName, _prefabs);
        building.type = type;
        building.buildingName = name;
        building.buildingTag = tag;
        building.techType = tech;
        building.lv = 1;
        building.spriteImage = new Sprite(objectName);
        // Turns the ground prefabs into their Ground components; towers pass none, which gives an
        // empty array.
        building.field = Array.ConvertAll(field, go => go.GetComponent<Ground>());
        // The first cost is always Food and the second Tech, with the upgrade cost growing by
        // 1.15; only the first build cost is set here.
        building.costType1 = ResConfig.BasicType.Food;
        building.costType2 = ResConfig.BasicType.Tech;
        building.buildCost1 = cost;
        building.upgradeCostSeed1 = upgradeCost;
        building.upgradeCostMul = 1.15f;
        building.inputType1 = input;
        building.outputType = output;
        building.outputSeed = outputSeed;
        return building.gameObject;
    }

    private static GameObject Tower(string objectName, BuildingConfig.Type type, string name, int distance, float value)
    {
        // Towers cost nothing, yield nothing and have no allowed grounds; the Wheat tech is passed
        // only to fill the parameter.
        GameObject tower = Building(objectName, type, name, BuildingConfig.Tag.Buff, TechConfig.Type.Wheat, 0, 0, ResConfig.Type.Null, ResConfig.Type.Null, 0);
        BuffBuilding buff = tower.AddComponent<BuffBuilding>();
        buff.buffDistance = distance;
        buff.valueFloat1 = value;
        return tower;
    }

    private static GameObject Tech(Transform parent, TechConfig.Type type, TechConfig.Tag tag, string name, string buffStr, int lv, float buffMul,
        float costSeed, float buffSeed = 1)
    {
        Tech tech = Add<Tech>("Tech" + type, parent);
        tech.type = type;
        tech.techTag = tag;
        tech.techName = name;
        // The "×" buff text selects the first description wording, and any other text the second.
        tech.desc = buffStr == "×" ? "提升" + name : "增加" + name;
        tech.buffStr = buffStr;
        tech.lv = lv;
        tech.buffMul = buffMul;
        tech.buffSeed = buffSeed;
        tech.costSeed = costSeed;
        tech.costMul = 2;
        tech.button = Add<Button>("button", tech.transform);
        tech.buttonCostText = Add<Text>("buttonCostText", tech.button.transform);
        tech.buttonUpgradeText = Add<Text>("buttonUpgradeText", tech.button.transform);
        tech.dataArea = Go("dataArea", tech.transform);
        tech.nowValueText = Add<Text>("nowValueText", tech.dataArea.transform);
        tech.nextValueText = Add<Text>("nextValueText", tech.dataArea.transform);
        // Filled after the hand-built button and data area, so only the remaining empty fields get
        // children.
        return Fill(tech).gameObject;
    }

    private static GameObject BasicRes(Transform parent, ResConfig.BasicType type, string name)
    {
        BasicRes res = Add<BasicRes>(type.ToString(), parent);
        res.type = type;
        res.basicResName = name;
        res.spriteImage = new Sprite(type.ToString());
        return res.gameObject;
    }

    private static GameObject Res(Transform parent, ResConfig.Type type, string name, string basicName, ResConfig.BasicType basicType, int seed)
    {
        Res res = Add<Res>(type.ToString(), parent);
        res.type = type;
        res.resName = name;
        res.desc = name + "可以转化为" + basicName;
        res.basicType = basicType;
        res.seed = seed;
        res.spriteImage = new Sprite(type.ToString());
        return res.gameObject;
    }

    private static void ResRow(Transform list, ResConfig.Type type, ResConfig.BasicType basicType, BuildingConfig.Type buildingType)
    {
        ResInfo row = Fill(Add<ResInfo>(type + "Row", list));
        row.type = type;
        row.basicType = basicType;
        row.buildingType = buildingType;
    }

    private static void Badge(Button button, RedPoint.RedPointType type)
    {
        RedPoint badge = Add<RedPoint>(type + "Badge", button.transform);
        badge.gameObject.AddComponent<Image>();
        badge.type = type;
    }

    private static Text TopBarText(TopBar topBar, string buttonName, string textName, UnityAction open)
    {
        Button button = Add<Button>(buttonName, topBar.transform);
        Wire(button, open);
        return Add<Text>(textName, button.transform);
    }

    /// <summary>
    /// A row of tabs: one ToggleGroup, on the toggles' parent.
    /// </summary>
    private static void Tabs(params Toggle[] toggles)
    {
        // The group goes on the first toggle's parent, so all the toggles must share that parent,
        // and the call needs at least one toggle.
        ToggleGroup group = toggles[0].transform.parent.gameObject.AddComponent<ToggleGroup>();
        foreach (Toggle toggle in toggles)
        {
            toggle.group = group;
        }
    }

    private static GameObject[] Slots(Transform parent, string name, UnityAction<GameObject> make)
    {
        GameObject[] slots = new GameObject[UnitManager.UnitCountMax];
        for (int i = 0; i < slots.Length; i++)
        {
            // The slots are named name0, name1 and so on up to UnitCountMax - 1.
            slots[i] = Go(name + i, parent);
            make(slots[i]);
        }
        return slots;
    }

    /// <summary>
    /// A window whose fields are all plain widgets.
    /// </summary>
    private static T Window<T>(string name, Transform canvas) where T : Component
    {
        return Fill(Add<T>(name, canvas));
    }

    /// <summary>
    /// Wires a button as Unity's inspector would.
    /// </summary>
    private static void Wire(Button button, UnityAction call)
    {
        button.onClick.AddListener(call);
    }

    private static GameObject Go(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the child's local position, rotation and scale unchanged by the
        // parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    private static void Set(Component component, string field, object value)
    {
        // Type.GetField returns null for an unknown name, so a misspelt field makes this throw.
        component.GetType().GetField(field).SetValue(component, value);
    }

    /// <summary>
    /// Gives each widget field of the component that is still empty (Text, Image, Button, Toggle,
    /// Slider, Scrollbar, GameObject) a child of its own, named after the field.
    /// </summary>
    private static T Fill<T>(T component, params string[] skip) where T : Component
    {
        // Only public instance fields declared on the component's own type are read; inherited
        // fields are left alone.
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            object value = field.GetValue(component);
            // A Unity object counts as set through its bool conversion, and anything else counts
            // as set when not null. Fields named in skip are never touched.
            if (Array.IndexOf(skip, field.Name) >= 0 || (value is UnityEngine.Object o ? o : value != null))
            {
                continue;
            }
            if (field.FieldType == typeof(GameObject))
            {
                // An empty GameObject field gets a bare child named after the field.
                field.SetValue(component, Go(field.Name, component.transform));
            }
            else if (typeof(Graphic).IsAssignableFrom(field.FieldType) || typeof(Selectable).IsAssignableFrom(field.FieldType))
            {
                // Text and Image fields, and Button, Toggle, Slider and Scrollbar fields, get a
                // child carrying a component of the field's exact type. Fields of any other type
                // are left as they are.
                field.SetValue(component, Go(field.Name, component.transform).AddComponent(field.FieldType));
            }
        }
        return component;
    }
}
