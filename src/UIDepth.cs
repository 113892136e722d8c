/*
 * SetOrder gives the object its own Canvas with overrideSorting on, so sortingOrder alone decides
 * its draw order among canvases.
 */
using UnityEngine;

/// <summary>
/// 调整 UI 对象的层级：在对象上用自己的 Canvas 覆盖排序。
/// </summary>
public class UIDepth : MonoBehaviour
{
    public void SetOrder(int order)
    {
        Canvas canvas = GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = gameObject.AddComponent<Canvas>();
        }
        canvas.overrideSorting = true;
        canvas.sortingOrder = order;
    }
}
