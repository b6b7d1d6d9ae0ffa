using Manager;
using UnityEngine;
using Utils;

/// <summary>
/// The enemies on a tile: up to 8 squads (its children, empty slots null), the reward for beating
/// them, and whether they are dead. A boss's death clears the map.
/// </summary>
public class EnemyGroup : MonoBehaviour
{
    public Unit[] units = new Unit[8];
    public bool isDead;
    public bool isBoss;

    [Header("奖励")] public SFloat rewardFood;
    public SFloat rewardMake;
    public SFloat rewardMana;

    private void Awake()
    {
        // Fills the slots from the direct children unless the prefab already set them.
        foreach (var unit in units)
        {
            if (unit)
            {
                return;
            }
        }

        int order = 0;
        foreach (Transform child in transform)
        {
            Unit unit = child.GetComponent<Unit>();
            if (unit && order < units.Length)
            {
                units[order++] = unit;
            }
        }
    }

    public void Dead()
    {
        isDead = true;
        gameObject.SetActive(false);
        if (isBoss)
        {
            MapManager.Instance.MapClear();
        }
    }

    /// <summary>
    /// Shown while alive, hidden when dead.
    /// </summary>
    public void UpdateUi()
    {
        gameObject.SetActive(!isDead);
    }
}
