using UnityEngine;

/// <summary>
/// On each tile: the ground prefabs it may start with.
/// </summary>
public class GroundRandom : MonoBehaviour
{
    public GameObject[] groundList;

    /// <summary>
    /// Instantiates one of groundList, at random, as this tile's child and returns its Ground.
    /// </summary>
    public Ground RandomGroundList()
    {
        GameObject go = Instantiate(groundList[Random.Range(0, groundList.Length)], transform);
        return go.GetComponent<Ground>();
    }
}
