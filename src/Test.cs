/*
 * Component exposing a single public string field, testStr.
 */
using UnityEngine;

public class Test: MonoBehaviour
{

    public string testStr;
    
}
