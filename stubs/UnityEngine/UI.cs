// Stand-in for Unity's UI (UnityEngine.UI, and Canvas in UnityEngine): Image, RawImage, Text, Button, Toggle, ToggleGroup, Scrollbar; state kept, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour { }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }

        public void SetNativeSize()
        {
            // Takes the sprite's pixel rect as the size with no pixels-per-unit scaling, unlike
            // Unity, which divides by the sprite's pixels per unit against the canvas's reference;
            // it also throws if the transform is not a RectTransform.
            if (sprite != null) ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable { get; set; } = true;
        public virtual bool IsInteractable() => interactable;

        // Only visual states in Unity; nothing is drawn here.
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// The event data is ignored, so any pointer button clicks, unlike Unity, whose Button and
        /// Toggle react only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        ToggleGroup toggleGroup;
        [NonSerialized] ToggleGroup registeredIn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group { get => toggleGroup; set => SetGroup(value, true); }

        // Setting it by code fires onValueChanged too, as in Unity.
        public bool isOn { get => on; set => Set(value, true); }

        internal void Set(bool value, bool sendCallback)
        {
            if (on == value) return;
            on = value;
            if (toggleGroup != null && toggleGroup.isActiveAndEnabled && IsActive()
                && (on || (!toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff)))
            {
                on = true;
                toggleGroup.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged.Invoke(on);
        }

        void SetGroup(ToggleGroup newGroup, bool notify)
        {
            registeredIn?.UnregisterToggle(this);
            registeredIn = null;
            toggleGroup = newGroup;
            if (newGroup == null || !IsActive()) return;
            newGroup.RegisterToggle(this);
            registeredIn = newGroup;
            if (notify && on) newGroup.NotifyToggleOn(this, true);
        }

        void OnEnable() => SetGroup(toggleGroup, false);
        void OnDisable() { registeredIn?.UnregisterToggle(this); registeredIn = null; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

        public bool AnyTogglesOn()
        {
            foreach (Toggle t in toggles) if (t.isOn) return true;
            return false;
        }

        // One turned on: the others of the group go off.
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle t in toggles.ToArray())
                if (t != toggle) t.Set(false, sendCallback);
        }
    }

    public class Scrollbar : Selectable
    {
        float v;
        public float value { get => v; set => v = Mathf.Clamp01(value); }
    }
}
