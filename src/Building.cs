using System.Collections.Generic;
using Config;
using Manager;
using UnityEngine;
using UnityEngine.Events;
using Utils;

/// <summary>
/// A building on a tile (or a relic in the map prefab): its prefab data, its level, what it costs
/// and what it makes. ResManager fills inputValue1/2 and TileManager the buff lists.
/// </summary>
public class Building : MonoBehaviour
{
    public static UnityAction<Building> OnUpdated;

    [Header("建筑类型")] public BuildingConfig.Type type;
    [Header("建筑名")] public string buildingName;
    [Header("建筑分组")] public BuildingConfig.Tag buildingTag;
    [Header("解锁科技")] public TechConfig.Type techType;
    [Header("等级")] public int lv;
    [Header("建筑图像")] public Sprite spriteImage;
    [Header("可建造的地形")] public Ground[] field;

    /// <summary>
    /// A costType2 of Tech with zero costs means there is no second cost.
    /// </summary>
    [Header("代价类型")] public ResConfig.BasicType costType1;
    public ResConfig.BasicType costType2;
    [Header("建造代价")] public float buildCost1;
    public float buildCost2;
    [Header("升级代价：种子 × 倍率^等级")] public float upgradeCostSeed1;
    public float upgradeCostSeed2;
    public float upgradeCostMul;

    [Header("输入与产出（Null为无）")] public ResConfig.Type inputType1;
    public ResConfig.Type inputType2;
    public ResConfig.Type outputType;
    [Header("每级产量")] public float outputSeed;

    [HideInInspector] public SFloat inputValue1 = new SFloat();
    [HideInInspector] public SFloat inputValue2 = new SFloat();

    /// <summary>
    /// Buff buildings acting on this one, by type and by tag.
    /// </summary>
    [HideInInspector] public List<Building> buildingTypeBuff = new List<Building>();
    [HideInInspector] public List<Building> buildingTagBuff = new List<Building>();

    /// <summary>
    /// Its own BuffBuilding component, or null.
    /// </summary>
    public BuffBuilding BuffBuilding => GetComponent<BuffBuilding>();

    public SFloat GetBuildCost1()
    {
        return new SFloat(buildCost1);
    }

    public SFloat GetBuildCost2()
    {
        return new SFloat(buildCost2);
    }

    public SFloat GetUpgradeCost1(int fromLv, int toLv)
    {
        return GetUpgradeCost(upgradeCostSeed1, fromLv, toLv);
    }

    public SFloat GetUpgradeCost2(int fromLv, int toLv)
    {
        return GetUpgradeCost(upgradeCostSeed2, fromLv, toLv);
    }

    /// <summary>
    /// Sum of the prices of levels fromLv … toLv - 1; level l costs seed × upgradeCostMul^l.
    /// </summary>
    private SFloat GetUpgradeCost(float seed, int fromLv, int toLv)
    {
        SFloat price = new SFloat(seed);
        for (int i = 0; i < fromLv; i++)
            price *= upgradeCostMul;

        SFloat sum = new SFloat();
        for (int i = fromLv; i < toLv; i++)
        {
            sum += price;
            price *= upgradeCostMul;
        }

        return sum;
    }

    public bool CanUpgrade(int n)
    {
        return ResManager.IsEnough(costType1, GetUpgradeCost1(lv, lv + n))
               && (costType2 == ResConfig.BasicType.Tech
                   || ResManager.IsEnough(costType2, GetUpgradeCost2(lv, lv + n)));
    }

    public void SetLv(int tmpLv)
    {
        lv = tmpLv;
        OnUpdated?.Invoke(this);
    }

    /// <summary>
    /// Output per second at tmpLv, also the most input a consumer takes: outputSeed per level,
    /// × 1.5 at each milestone of BuildingConfig.GetNextBuffLv reached (10, 25, 50, 75, 100, 150 …).
    /// Zero without an output type, which keeps it out of ResManager's routing.
    /// </summary>
    public SFloat GetOutputMax(int tmpLv)
    {
        if (outputType == ResConfig.Type.Null)
        {
            return new SFloat();
        }

        SFloat value = new SFloat(outputSeed * tmpLv);
        for (int m = BuildingConfig.GetNextBuffLv(0); m <= tmpLv; m = BuildingConfig.GetNextBuffLv(m))
        {
            value *= 1.5f;
        }

        return value;
    }

    /// <summary>
    /// What it gives now: a producer its maximum, a consumer no more than its smaller input; then
    /// × its tech's "×" buff and × each buff building acting on it.
    /// </summary>
    public SFloat GetOutputValue()
    {
        SFloat value = GetOutputMax(lv);
        if (inputType1 != ResConfig.Type.Null)
        {
            SFloat input = inputValue1;
            if (inputType2 != ResConfig.Type.Null && SFloat.CompareTo(inputValue2, input) < 0)
            {
                input = inputValue2;
            }

            if (SFloat.CompareTo(input, value) < 0)
            {
                value = input;
            }
        }

        var tech = TechManager.Instance.techDict[techType];
        if (tech.buffStr == "×")
        {
            value *= tech.GetBuff(tech.lv);
        }

        foreach (var item in buildingTypeBuff)
        {
            value *= item.BuffBuilding.valueFloat1;
        }

        foreach (var item in buildingTagBuff)
        {
            value *= item.BuffBuilding.valueFloat1;
        }

        return value;
    }

    /// <summary>
    /// A consumer whose input (either of two) is below GetOutputMax(lv).
    /// </summary>
    public bool IsNeedInput()
    {
        if (inputType1 == ResConfig.Type.Null)
        {
            return false;
        }

        SFloat max = GetOutputMax(lv);
        return SFloat.CompareTo(inputValue1, max) < 0
               || (inputType2 != ResConfig.Type.Null && SFloat.CompareTo(inputValue2, max) < 0);
    }
}
