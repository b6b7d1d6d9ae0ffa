/*
 * Reacts to tile clicks and tile updates by choosing the panel for the selected tile. If the tile
 * has a living enemy group, the window closes itself and, when the tile can be bought, passes the
 * group to BattleInfo. Otherwise it shows the ground menu for an unpurchased tile, the build menu
 * for a purchased empty tile, or the building menu for a tile with a building. ShowWindow hides
 * all three panels before enabling one, so only one is visible at a time.
 */
using UnityEngine;
using Manager;
using UnityEngine.Events;

public class MessageWindow : MonoBehaviour
{
    //单例模式
    public static MessageWindow Instance;

    public Tile currentTile = null; //当前选择的地块

    public GameObject groundMenu;   //空地菜单

    public GameObject buildMenu;   //建造菜单

    public GameObject buildingMenu; //建筑菜单
    
    #region 生命周期函数
    // Start is called before the first frame update
    void Start()
    {
        // OnUpdated redraws from currentTile and ignores the tile passed in, so an update to any
        // tile refreshes the panel for the selected one.
        Tile.OnClicked += ShowMessageWindow;
        Tile.OnUpdated += tile =>
        {
            UpdateMessageWindow();
        };
        GameManager.OnRestarted += Close;
        
        buildMenu.SetActive(false);
        buildingMenu.SetActive(false);

        Close();
        
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
       
    }
    
    #endregion

    #region 函数

    public void Close()
    {
        gameObject.SetActive(false);
    }

    void ShowMessageWindow(Tile tempTile)     //展示信息框
    {
        currentTile = tempTile;
        
        // The ground menu receives the tile on every click, even when a different panel ends up
        // shown.
        groundMenu.GetComponent<GroundMenu>().SetTile(currentTile);

        UpdateMessageWindow();
    }

    private void UpdateMessageWindow()
    {
        //展示选项
        if (currentTile.enemyGroup != null && !currentTile.enemyGroup.isDead)
        {
            Close();
            
            if (TileManager.Instance.IsItCanBuy(currentTile))
            {
                BattleInfo.Instance.SetEnemyGroup(currentTile.enemyGroup);
            }
        }
        else
        {
            gameObject.SetActive(true);
            
            if (!currentTile.isPurchased)           //空地菜单
                ShowWindow(groundMenu);
            
            else if (currentTile.building == null) //建造菜单
                ShowBuildMenu();
            
            else      //建筑菜单
            {
                ShowWindow(buildingMenu);  //打开建筑菜单
                buildingMenu.GetComponent<BuildingMenu>().SetBuilding(currentTile.building);  //设置显示建筑信息
            }
        }
    }

    void ShowWindow(GameObject window)   //展示对应的操作栏
    {
        groundMenu.gameObject.SetActive(false);
        buildMenu.SetActive(false);
        buildingMenu.SetActive(false);
        window.SetActive(true);
    }

    public void ShowBuildMenu()   //打开建造菜单
    {
        ShowWindow(buildMenu); //打开
        buildMenu.GetComponent<BuildMenu>().Init(); //把所有的建筑拿出来显示
        buildMenu.GetComponent<BuildMenu>().SetGround(currentTile.ground);  //把土地类型存在建造菜单脚本中
    }
    
    #endregion
}
