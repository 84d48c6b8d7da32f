// Stand-in for the Unity engine (UnityEngine.UI): plain UI components that hold their values; Button.onClick really invokes its listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        private Material _material;
        public Material material { get => _material ?? (_material = new Material { name = "Default UI Material" }); set => _material = value; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        private Sprite overridden;
        private float fill = 1f;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => overridden != null ? overridden : sprite; set => overridden = value; }
        public float alphaHitTestMinimumThreshold { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        private float val, min, max = 1f;
        public RectTransform handleRect { get; set; }
        public float minValue { get => min; set { min = value; this.value = val; } }
        public float maxValue { get => max; set { max = value; this.value = val; } }
        /// <summary>
        /// Setting value only clamps it; Unity's Slider also fires onValueChanged and moves the
        /// handle.
        /// </summary>
        public float value { get => val; set => val = Mathf.Clamp(value, min, max); }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        /// <summary>
        /// Normalized positions are only stored; Unity's ScrollRect moves content to match them.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
    }

    public class HorizontalLayoutGroup : UIBehaviour { }

    public class GraphicRaycaster : UIBehaviour { }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }
}
