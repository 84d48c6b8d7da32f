/*
 * A non-interactive Slider that shows or hides end-cap "ear" images and an optional signed sub-bar
 * on every LateUpdate. ExecuteInEditMode makes this also run in the editor. Awake turns
 * interaction off after the base setup. The main ears are switched on when value leaves 0 and off
 * when it returns to 0. IsActiveEars remembers the last state, so SetActive is called only on a
 * change. When SubSlider is set, the size of SubValue becomes the width of both sub-bars. Blue
 * shows for zero or positive values and red for negative ones, and the four sub ears follow
 * SubValue being nonzero in the same way.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CustomSlider : Slider
{

    public bool IsActiveEars;
    public Image L_fillEar;
    public Image R_fillEar;

    public bool SubSlider;

    [ConditionalHide("SubSlider", false)]
    public RectTransform subSliderBlue;
    [ConditionalHide("SubSlider", false)]
    public RectTransform subSliderRed;
    public float SubValue;
    public float SubValueMin;
    public float SubValueMax;
    public Image Sub_L_fillEar;
    public Image Sub_R_fillEar;
    public Image Sub_L_fillEarRed;
    public Image Sub_R_fillEarRed;
    public Text BlueTextValue;
    public Text RedTextValue;


    public bool IsActiveSubEars;

    protected override void Awake()
    {
        base.Awake();

        this.interactable = false;
    }

    void LateUpdate () {

        if (!IsActiveEars)
        {
            if (value == 0)
            {
                
            }
            else
            {
                IsActiveEars = true;
                L_fillEar.gameObject.SetActive(IsActiveEars);
                R_fillEar.gameObject.SetActive(IsActiveEars);
            }
        }
        else
        {
            if (value == 0)
            {
                IsActiveEars = false;

                L_fillEar.gameObject.SetActive(IsActiveEars);
                R_fillEar.gameObject.SetActive(IsActiveEars);
            }
        }

        if (SubSlider)
        {
            // Both rects get the same width and keep the blue bar's height. For SubValue −25, the
            // width is 25 and only the red bar is shown.
            subSliderBlue.sizeDelta = subSliderRed.sizeDelta = new Vector2(Mathf.Abs(SubValue), subSliderBlue.sizeDelta.y);
	    
            if (SubValue < 0)
            {
                subSliderBlue.gameObject.SetActive(false);
                subSliderRed.gameObject.SetActive(true);
            }
            else
            {
                subSliderBlue.gameObject.SetActive(true);
                subSliderRed.gameObject.SetActive(false);
            }

            if (!IsActiveSubEars)
            {
                if (SubValue == 0)
                {
                
                }
                else
                {
                    IsActiveSubEars = true;
                    Sub_L_fillEar.gameObject.SetActive(IsActiveSubEars);
                    Sub_L_fillEarRed.gameObject.SetActive(IsActiveSubEars);
                    Sub_R_fillEar.gameObject.SetActive(IsActiveSubEars);
                    Sub_R_fillEarRed.gameObject.SetActive(IsActiveSubEars);
                }
            }
            else
            {
                if (SubValue == 0)
                {
                    IsActiveSubEars = false;

                    Sub_L_fillEar.gameObject.SetActive(IsActiveSubEars);
                    Sub_L_fillEarRed.gameObject.SetActive(IsActiveSubEars);
                    Sub_R_fillEar.gameObject.SetActive(IsActiveSubEars);
                    Sub_R_fillEarRed.gameObject.SetActive(IsActiveSubEars);
                }
            }
        }
	}
}
