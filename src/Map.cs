/*
 * Holds one map's inspector configuration and saves only its version number through SaveGamePro.
 * SetSaveKey must run before Save or Load, since both log and return early while the key is still
 * empty. Load reads the stored version and logs it next to the inspector value without changing
 * any field.
 */
using UnityEngine;
using BayatGames.SaveGamePro;

public class Map : MonoBehaviour
{
    [Header("地图ID")]
    public int id;

    [Header("地图名")]
    public string mapName;

    [Header("地图描述")]
    public string desc;

    [Header("地图GameObject")]
    public GameObject mapGo;

    [Header("地图倍率（重生获得科技点加成）")]
    public float multiple;

    [Header("重生最低需求地砖")]
    public int tileRequire;

    [Header("地砖CostSeed")]
    public float tileCostSeed;

    [Header("地砖普通的CostMul")]
    public float tileMiddleMul;

    [Header("地砖前x格")]
    public int tilePriorNumber;

    [Header("地砖前x格的Mul")]
    public float tilePriorMul;

    [Header("地砖后y格")]
    public int tileLastNumber;

    [Header("地砖后y格的Mul")]
    public float tileLastMul;

    [Header("版本号")] 
    public int version;


    private string _savekey = "";

    const string VersionSaveKey = "/version";
    
    #region 生命周期函数

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    #endregion

    #region 函数

    public void SetSaveKey(string savekey)
    {
        // Example: prefix "Slot1" with id 3 gives "Slot1Map3", so the version is stored under
        // "Slot1Map3/version".
        _savekey = savekey + "Map" + id;
    }

    public void Save()
    {
        if (_savekey == "")
        {
            Debug.Log("savekey未设置");
            return;
        }

        SaveGame.Save(_savekey + VersionSaveKey, version);
    }

    public void Load()
    {
        if (_savekey == "")
        {
            Debug.Log("savekey未设置");
            return;
        }
        
        if (!SaveGame.Exists(_savekey + VersionSaveKey))
        {
            Debug.LogWarning(_savekey + "/version" + "不存在");
            return;
        }

        // The inspector version is passed as the fallback, and the loaded value is only used in
        // the log below.
        int currentVersion = SaveGame.Load(_savekey + VersionSaveKey, version);
        Debug.Log("地图" + mapName + "（ID:" + id + "）当前版本为：" + version + ", 存档版本为：" + currentVersion);
        
        
    }

    #endregion
}
