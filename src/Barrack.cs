/*
 * Links a barrack building to the unit it trains: it accumulates training points scaled by a tech
 * multiplier, reports the combined training-rate factor from tech and building buffs, and keeps
 * the unit in step with the building. Start subscribes to the static building-update and
 * tech-upgrade events and filters each to this barrack's own building or tech. That way the unit's
 * level and its maximum size are refreshed when those change.
 */
using Config;
using Manager;
using UnityEngine;

/// <summary>
///     军营
/// </summary>
public class Barrack : MonoBehaviour
{
    public Building building;
    public GameObject unitGo;
    public TechConfig.Type techType;
    public Unit unit;
    public float trainPoint;
    public float trainPointMax;

    // Start is called before the first frame update
    private void Start()
    {
        Building.OnUpdated += tmpBuilding =>
        {
            if (tmpBuilding == building)
            {
                UpdateSelf();
            }
        };
        Tech.OnUpgraded += type =>
        {
            if (type == building.techType)
            {
                UpdateUnitMaxMan();
            }
        };
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    ///     增加训练值，指定训练兵种，最终积攒满一定值后生成一个兵
    /// </summary>
    /// <param name="value"></param>
    public void AddTrainPoint(float value)
    {
        // Only a tech whose buffStr is the multiply sign scales the value; e.g. value 2 with a
        // buff of 1.5 at the current level adds 3. Building buffs are not applied here, only in
        // GetTrainPointPer.
        var tech = TechManager.Instance.techDict[techType];
        if (tech.buffStr == "×")
        {
            value *= tech.GetBuff(tech.lv);
        }

        trainPoint += value;
    }

    public float GetTrainPointPer()
    {
        var result = 1f;
        var tech = TechManager.Instance.techDict[techType];
        if (tech.buffStr == "×")
        {
            result *= tech.GetBuff(tech.lv);
        }

        // Product of every tag buff's and type buff's valueFloat1; null or empty lists leave it at
        // 1. E.g. tech 1.2, one tag buff 1.5 and one type buff 2 give 1.2 × 3 = 3.6.
        var resultArea = 1f;
        if (building.buildingTagBuff != null && building.buildingTagBuff.Count > 0)
        {
            foreach (var item in building.buildingTagBuff)
            {
                resultArea *= item.BuffBuilding.valueFloat1;
            }
        }

        if (building.buildingTypeBuff != null && building.buildingTypeBuff.Count > 0)
        {
            foreach (var item in building.buildingTypeBuff)
            {
                resultArea *= item.BuffBuilding.valueFloat1;
            }
        }

        result *= resultArea;
        return result;
    }

    public void ResetTrainPoint()
    {
        trainPoint = 0f;
    }

    public void UpdateSelf()
    {
        unit.lv = building.lv;
        unit.UpdateStatus();
        UnitManager.Instance.SortUnits();
    }

    public void UpdateUnitMaxMan()
    {
        // Reads building.techType, while the train-point methods read the barrack's own techType
        // field. Only the one listed buffStr case sets maxMan, truncating the buff to int; any
        // other buffStr leaves maxMan unchanged.
        var tech = TechManager.Instance.techDict[building.techType];
        switch (tech.buffStr)
        {
            case "":
                unit.maxMan = (int)tech.GetBuff(tech.lv);
                break;
        }
    }
}
