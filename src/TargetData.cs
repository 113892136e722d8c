using UnityEngine;

public class TargetData : MonoBehaviour
{
    /// <summary>
    /// Map position in degrees; longitude first, then latitude.
    /// </summary>
    [Header("经度")]
    public float longitude;
    [Header("纬度")]
    public float latitude;
    
    // Start is called before the first frame update
    void Start()
    {

    }
}
