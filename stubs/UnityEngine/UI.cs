// Stand-in for the Unity engine's UI and TextMeshPro (not the real engine): it draws nothing. Graphics
// keep their rectangles for the raycaster; buttons, sliders and dropdowns raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        // Layout here is immediate, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        // Holds the point when it lies within the rectangle centred on the transform.
        internal bool Contains(Vector2 point) =>
            transform is RectTransform rect && Math.Abs(point.x - rect.position.x) <= rect.sizeDelta.x / 2
            && Math.Abs(point.y - rect.position.y) <= rect.sizeDelta.y / 2;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Behaviour
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp01(value);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class GraphicRaycaster : Behaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Each enabled graphic below this object whose rectangle holds the pointer adds one
            // empty result. Unity's raycaster also checks raycastTarget, fills each result with
            // the hit object and sorts the results by depth.
            foreach (var graphic in GetComponentsInChildren<Graphic>())
                if (graphic.enabled && graphic.Contains(eventData.position))
                    resultAppendList.Add(new RaycastResult());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult { }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        [Serializable] public class OptionData { public string text; }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] int m_Value;

        public int value
        {
            get => m_Value;
            set
            {
                value = Math.Max(0, Math.Min(value, options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions() => options.Clear();

        public void AddOptions(List<string> options)
        {
            foreach (var text in options) this.options.Add(new OptionData { text = text });
        }
    }
}
