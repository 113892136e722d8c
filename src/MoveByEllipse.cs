using UnityEngine;

/// <summary>
/// 让物体绕椭圆运动（航空模式的飞机），从开始时的位置出发（本地坐标，水平面内，中心在其 -x 方向 a 处）。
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
        center = transform.localPosition - new Vector3(a, 0f, 0f);
        angle = 0f;
    }

    void Update()
    {
        angle += speed * Time.deltaTime;
        transform.localPosition = center + new Vector3(a * Mathf.Cos(angle), 0f, b * Mathf.Sin(angle));
    }
}
