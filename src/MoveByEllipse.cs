using UnityEngine;

/// <summary>
/// 让物体绕椭圆运动（航空模式的飞机），椭圆中心是物体开始时的位置（本地坐标，水平面内）。
/// </summary>
public class MoveByEllipse : MonoBehaviour
{
    /// <summary>
    /// 长半轴（x 方向）
    /// </summary>
    public float a = 0.2f;
    /// <summary>
    /// 短半轴（z 方向）
    /// </summary>
    public float b = 0.1f;
    /// <summary>
    /// 角速度（弧度/秒）
    /// </summary>
    public float speed = 0.5f;

    private Vector3 center;
    private float angle;

    void Start()
    {
        center = transform.localPosition;
        angle = 0f;
    }

    void Update()
    {
        angle += speed * Time.deltaTime;
        transform.localPosition = center + new Vector3(a * Mathf.Cos(angle), 0f, b * Mathf.Sin(angle));
    }
}
