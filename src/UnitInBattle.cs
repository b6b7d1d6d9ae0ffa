using UnityEngine;

/// <summary>
/// Component with no fields and empty Start and Update.
/// </summary>
public class UnitInBattle : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
