/*
 * Holds the tuning values of a buff building as set in the inspector: its distance, a float
 * factor, and a target building type or tag. On Start it caches the type of the Building on the
 * same object. A missing Building logs an error and leaves the cached type at its default.
 */
using Config;
using UnityEngine;

/// <summary>
///     （这是一个管理强化的类）
///     特殊建筑，用于强化资源
///     参数暂定格式 5项
/// </summary>
public class BuffBuilding : MonoBehaviour
{
    [Header("影响距离")]
    [Header("【通用配置】")]
    [Tooltip("适用于【强化建筑】、【强化资源】")]
    public int buffDistance;

    [Header("参数1(float)")]
    [Tooltip("例如强化的倍率")]
    public float valueFloat1;

    [Header("指定建筑")]
    [Header("【强化指定建筑】")]
    public BuildingConfig.Type buildingType;

    [Header("建筑分组")]
    [Header("【强化建筑分组】")]
    public BuildingConfig.Tag buildingTag;

    private Building _building;
    private BuildingConfig.Type _type;

    // Start is called before the first frame update
    private void Start()
    {
        _building = GetComponent<Building>();
        if (_building == null)
        {
            Debug.LogError("特殊建筑没有绑定建筑脚本，对象prefab：" + name);
            return;
        }

        _type = _building.type;
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public float GetBuff(BuildingConfig.Type type)
    {
        if (type != _type)
        {
            return -1f;
        }

        return 0f;
    }

    public void SetBuff(Building building)
    {
    }
}
