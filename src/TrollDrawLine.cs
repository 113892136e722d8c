/*
 * Draws a closed circle around the object's local origin with a LineRenderer, reusing one already
 * on the object. It redraws only when radius differs from the last drawn value or no renderer is
 * cached yet.
 */
using UnityEngine;

/// <summary>
/// 用 LineRenderer 在物体周围画半径为 radius 的圆（轨道线，本地坐标，水平面内）；radius 改变时重画。
/// </summary>
public class TrollDrawLine : MonoBehaviour
{
    public float radius;

    private const int SEGMENTS = 60;

    private LineRenderer line;
    private float drawnRadius = -1f;

    void Update()
    {
        if (line == null || radius != drawnRadius)
        {
            DrawCircle();
        }
    }

    private void DrawCircle()
    {
        line = GetComponent<LineRenderer>();
        if (line == null)
        {
            line = gameObject.AddComponent<LineRenderer>();
        }

        line.useWorldSpace = false;
        // 首尾相同，闭合成圆
        line.positionCount = SEGMENTS + 1;
        for (int i = 0; i <= SEGMENTS; i++)
        {
            // i runs up to SEGMENTS, so the last point at 2π repeats the first. With 60 segments,
            // each step is 6 degrees.
            float angle = 2f * Mathf.PI * i / SEGMENTS;
            line.SetPosition(i, new Vector3(radius * Mathf.Cos(angle), 0f, radius * Mathf.Sin(angle)));
        }
        drawnRadius = radius;
    }
}
