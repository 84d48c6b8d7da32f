/*
 * Colors a UI element's Image with a preset picked in the inspector. The presets are static fields
 * built from 0–255 channel values divided by 255. AddColor applies the preset that matches
 * buttonType once, on Start, and because of ExecuteInEditMode this also happens in the editor.
 */
using UnityEngine.UI;

using UnityEngine;

[ExecuteInEditMode]
public class ButtonColor : MonoBehaviour
{

    /// <summary>
    /// Alpha is 1 unless one is given; RedAlpha uses 0.7 and BlackAlpha uses 0.8.
    /// </summary>
    public static Color Green = new Color(3.0f / 255.0f, 200.0f / 255.0f, 31.0f / 255.0f);
    public static Color Red = new Color(238.0f / 255.0f, 1.0f / 255.0f, 1.0f / 255.0f);
    public static Color RedAlpha = new Color(238.0f / 255.0f, 1.0f / 255.0f, 1.0f / 255.0f, 0.7f);
    public static Color Yellow = new Color(255.0f / 255.0f, 152.0f / 255.0f, 30.0f / 255.0f);
    public static Color Blue = new Color(3.0f / 255.0f, 59.0f / 255.0f, 203.0f / 255.0f);
    public static Color Black = new Color(30.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f);
    public static Color BlackAlpha = new Color(30.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f, 0.8f);

    /// <summary>
    /// White is a light grey with 200 on each channel, and BlueAlphaCustom is grey 152 on each
    /// channel with alpha 114/255.
    /// </summary>
    public static Color White = new Color(200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f);
    public static Color Purple = new Color(132.0f / 255.0f, 0.0f / 255.0f, 255.0f / 255.0f);
    public static Color BlueAlphaCustom = new Color(152.0f / 255.0f, 152.0f / 255.0f, 152.0f / 255.0f,114.0f / 255.0f);
    

    /// <summary>
    /// Applied only when Start runs, so changing it afterwards doesn't recolor the Image.
    /// </summary>
    [SerializeField] public ButtonType buttonType;

    private Image img;

    private void Start()
    {
        AddColor();
    }

    private void AddColor()
    {
        if (img == null)
            img = GetComponent<Image>();

       // When this object has no Image, the Button's target graphic is used if it is an Image;
       // otherwise nothing gets colored.
       if(img == null)
        {
            Button btn = GetComponent<Button>();

            if(btn != null)
            {
                img = btn.targetGraphic as Image;
            }
        }

        if (img != null)
        {
            switch (buttonType)
            {
                case ButtonType.Blue:
                    img.color = Blue;
                    break;
                case ButtonType.Green:
                    img.color = Green;
                    break;
                case ButtonType.Red:
                    img.color = Red;
                    break;
                case ButtonType.Yellow:
                    img.color = Yellow;
                    break;
                case ButtonType.Balck:
                    img.color = Black;
                    break;
                case ButtonType.White:
                    img.color = White;
                    break;
                case ButtonType.RedAlpha:
                    img.color = RedAlpha;
                    break;
                case ButtonType.BlackAlpha:
                    img.color = BlackAlpha;
                    break;
                case ButtonType.BlueAlphaCustom:
                    img.color = BlueAlphaCustom;
                    break;
                case ButtonType.Purple:
                    img.color = Purple;
                    break;
            }
        }
    }

    /// <summary>
    /// Each value maps to the color field of the same name through the switch in AddColor, with
    /// Balck mapping to Black.
    /// </summary>
    public enum ButtonType
    {
        Green,
        Blue,
        Red,
        Yellow,
        Balck,
        White,
        RedAlpha,
        BlackAlpha,
        BlueAlphaCustom,
        Purple
    }
}
