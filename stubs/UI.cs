// Stand-in for the engine's UI (UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI): events
// with listeners, buttons pressed and clicked through pointer events that the host hands in, texts,
// images, sliders, canvases and a horizontal layout group that lays out its children each frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public int listenerCount { get { return listeners.Count; } }

        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg)
        {
            foreach (UnityAction<T0> a in listeners.ToArray()) a(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// The rect is always centred on sizeDelta, as for a middle pivot; Unity derives it from
        /// anchors and pivot too.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        bool pointerDown;

        /// <summary>True between pointer down and up while the control is interactable and active.</summary>
        protected bool IsPressed() { return pointerDown && interactable && isActiveAndEnabled; }

        /// <summary>
        /// The event data is ignored, so any button presses; Unity reacts only to the left one.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData e) { if (interactable && isActiveAndEnabled) pointerDown = true; }
        public virtual void OnPointerUp(PointerEventData e) { pointerDown = false; }
        public virtual void OnPointerClick(PointerEventData e) { }

        void OnDisable() { pointerDown = false; }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Unlike Unity, neither a parent CanvasGroup's interactable flag nor the pointer button
        /// can stop the click.
        /// </summary>
        public override void OnPointerClick(PointerEventData e)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1f;
        float _value;

        /// <summary>Clamped to the range; listeners hear of a change.</summary>
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
        public float spacing;

        /// <summary>Places the active children left to right from padding.left by their widths.</summary>
        internal void Layout()
        {
            // Only x positions come from the left padding and widths; Unity also applies
            // alignment, other paddings and child sizes.
            float x = padding.left;
            foreach (Transform child in transform.children.ToArray())
            {
                if (!child.gameObject.activeSelf) continue;
                float w = child is RectTransform r ? r.sizeDelta.x : 0f;
                child.localPosition = new Vector3(x + w / 2, child.localPosition.y, child.localPosition.z);
                x += w + spacing;
            }
        }
    }
}
