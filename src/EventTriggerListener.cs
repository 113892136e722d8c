/*
 * Turns EventTrigger's pointer callbacks into five per-object delegate fields. Get finds or adds
 * the single listener on an object, and callers assign onClick and the others. Each override calls
 * its delegate with the listener's own GameObject and does nothing when the delegate is unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 事件监听：EventTriggerListener.Get(go).onClick = ...，指针事件调用对应的委托。
/// </summary>
public class EventTriggerListener : EventTrigger
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;
    public VoidDelegate onDown;
    public VoidDelegate onUp;
    public VoidDelegate onEnter;
    public VoidDelegate onExit;

    /// <summary>
    /// 取对象上的监听，没有就加一个
    /// </summary>
    public static EventTriggerListener Get(GameObject go)
    {
        // Reusing an existing component keeps one listener per object, so assigning a delegate
        // with = replaces any handler set earlier.
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null) onClick(gameObject);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null) onDown(gameObject);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null) onUp(gameObject);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null) onEnter(gameObject);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null) onExit(gameObject);
    }
}
