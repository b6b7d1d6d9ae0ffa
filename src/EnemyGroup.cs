using Manager;
using UnityEngine;
using Utils;

/// <summary>
/// The enemies on a tile: up to 8 squads (set by the prefab, empty slots null), the reward for
/// beating them, and whether they are dead. A boss's death clears the map.
/// </summary>
public class EnemyGroup : MonoBehaviour
{
    public Unit[] units = new Unit[8];
    public bool isDead;
    public bool isBoss;

    [Header("奖励")] public SFloat rewardFood;
    public SFloat rewardMake;
    public SFloat rewardMana;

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
    /// Hides a dead group; a living one keeps the visibility its tile gave it.
    /// </summary>
    public void UpdateUi()
    {
        if (isDead)
        {
            gameObject.SetActive(false);
        }
    }
}
