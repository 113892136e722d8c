/*
 * Awake stores the latest instance in the static Instance, so upperDistance is reached through
 * CameraView.Instance, which is null before any Awake.
 */
using UnityEngine;

/// <summary>
/// 地球相机的观察范围：记录相机到物体的距离上限（GameManager.FitToScreenSize 写入）。
/// </summary>
public class CameraView : MonoBehaviour
{
    private static CameraView _Instance;

    /// <summary>
    /// 相机到观察物体的最远距离
    /// </summary>
    public float upperDistance;

    public static CameraView Instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
    }
}
