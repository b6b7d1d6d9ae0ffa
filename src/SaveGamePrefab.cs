/*
 * Component that holds one prefab reference set in the inspector.
 */
using UnityEngine;

public class SaveGamePrefab : MonoBehaviour
{

    [SerializeField]
    protected GameObject prefab;

}
