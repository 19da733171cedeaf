// Stand-in for the Unity engine (5.x API): the UI components these scripts use, with no drawing and
// no real layout. Each shows in EngineHost.Dump what a player would see of it.
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour, EngineHost.IShows
    {
        public Color color = Color.white;
        public virtual string Shows() { return color.a < 0.999f ? " alpha=" + EngineHost.F(color.a) : ""; }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public override string Shows()
        {
            return (sprite != null ? " sprite=" + sprite.name : "") + (fillAmount < 1f ? " fill=" + EngineHost.F(fillAmount) : "") + base.Shows();
        }
    }

    public class Text : MaskableGraphic
    {
        string value = "";
        public virtual string text { get { return value; } set { this.value = value ?? ""; } }
        public override string Shows() { return " text=\"" + value.Replace("\n", "\\n") + "\"" + base.Shows(); }
    }

    public class Selectable : Behaviour, EngineHost.IShows
    {
        public bool interactable = true;
        public virtual string Shows() { return interactable ? "" : " interactable=false"; }
        /// <summary>Gives the element the focus: nothing to do with no event system.</summary>
        public void Select() { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public float minValue = 0f;
        public float maxValue = 1f;
        float current;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
        public override string Shows() { return " value=" + EngineHost.F(current) + base.Shows(); }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        string current = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public string text
        {
            get { return current; }
            set
            {
                string v = value ?? "";
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
        public override string Shows() { return " input=\"" + current.Replace("\n", "\\n") + "\"" + base.Shows(); }
    }

    public class ScrollRect : Behaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 position = new Vector2(0, 1);
        public Vector2 normalizedPosition
        {
            get { return position; }
            // Only stores the value and raises the event; Unity's ScrollRect also moves the
            // content to match.
            private set { if (value == position) return; position = value; onValueChanged.Invoke(value); }
        }
        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }
    }

    public class ContentSizeFitter : Behaviour, EngineHost.ITicking
    {
        public enum FitMode { Unconstrained, PreferredSize }
        public FitMode verticalFit;

        /// <summary>With a vertical fit, the height becomes the sum of the active children's, each fitted first if it has a fitter on
        /// (children destroyed this frame no longer count, as at the engine's layout time).</summary>
        public void SetLayoutVertical()
        {
            if (verticalFit == FitMode.Unconstrained) return;
            float height = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || EngineHost.Destroying(child.gameObject)) continue;
                ContentSizeFitter inner = child.GetComponent<ContentSizeFitter>();
                if (inner != null && inner.enabled) inner.SetLayoutVertical();
                height += ((RectTransform)child).sizeDelta.y;
            }
            RectTransform rt = (RectTransform)transform;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
        }

        /// <summary>
        /// Refits on every tick while enabled; Unity refits only when a layout rebuild follows a
        /// change marked dirty.
        /// </summary>
        void EngineHost.ITicking.Tick(float dt) { if (enabled) SetLayoutVertical(); }
        public bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace TMPro
{
    /// <summary>
    /// Derives from UI.Text here, so it gets Text's text and Shows. In TextMeshPro, TMP_Text
    /// derives from MaskableGraphic, not Text.
    /// </summary>
    public class TMP_Text : UnityEngine.UI.Text { }
    public class TextMeshProUGUI : TMP_Text { }
}
