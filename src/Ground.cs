using Config;
using Manager;
using UnityEngine;
using Utils;

/// <summary>
/// Ground kind of a tile (on each ground prefab) and the food that buying a tile costs.
/// </summary>
public class Ground : MonoBehaviour
{
    public GroundConfig.Type type;
    public string groundName;
    public Sprite spriteImage;

    /// <summary>
    /// Map.tileCostSeed, grown once for each tile already bought: by tilePriorMul for the first
    /// tilePriorNumber tiles, by tileLastMul for the map's last tileLastNumber tiles, by
    /// tileMiddleMul between.
    /// </summary>
    public SFloat GetBuyCost()
    {
        Map map = MapManager.Instance.GetCurrentMap();
        int total = TileManager.Instance.tileList.Length;
        SFloat cost = new SFloat(map.tileCostSeed);
        int bought = TileManager.Instance.CountPurchased();
        for (int i = 0; i < bought; i++)
        {
            if (i < map.tilePriorNumber)
                cost *= map.tilePriorMul;
            else if (i >= total - map.tileLastNumber)
                cost *= map.tileLastMul;
            else
                cost *= map.tileMiddleMul;
        }

        return cost;
    }
}
