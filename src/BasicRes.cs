using Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     主资源种类
/// </summary>
public class BasicRes : MonoBehaviour
{
    /// <summary>
    /// Sprite and name are read by other UI through ResConfig.basicResDict.
    /// </summary>
    public Sprite spriteImage;
    public string basicResName;


    public ResConfig.BasicType type;

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
