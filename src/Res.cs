using Config;
using Utils;
using UnityEngine;

/// <summary>
/// 物资挂件
/// </summary>
public class Res : MonoBehaviour
{
    //图像
    public Sprite spriteImage;

    //名字
    public string resName;

    //描述
    public string desc;

    //类型
    public ResConfig.Type type;

    //基础物资类型
    public ResConfig.BasicType basicType;

    //种子
    public int seed;

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
