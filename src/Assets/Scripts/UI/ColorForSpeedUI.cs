/*
 * Tints the attached Image each frame from the current car's speed, with the car looked up once in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorForSpeedUI : MonoBehaviour
{
    float value { get { return transform.parent.GetComponent<RectTransform>().sizeDelta.x; } }
    float MaxHValue, MinHValue = 0.7f;

    RCC_CarControllerV3 _controller;

    void Start()
    {
        _controller = GameManager.Instance.CurrentCar.GetComponent<RCC_CarControllerV3>();
    }

    void ColorSpeed()
    {
        // Hue is 0.7 minus speed * 0.006 and falls to 0 from a speed of about 117; for example,
        // speed 50 gives hue 0.4.
        GetComponent<Image>().color =
            Color.HSVToRGB(_controller.speed * 0.006f < MinHValue ? MinHValue - _controller.speed * 0.006f : 0, 1, 1);
    }

    void Update()
    {
        ColorSpeed();
    }
}
