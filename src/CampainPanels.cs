/*
 * Serializable field bundles for the campaign quest UI, shown and filled in the Unity inspector;
 * Scheme holds only a Vector2 array.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CupsPanel
{
    public Image cupsImage;
    public Text cupsText;
}

[Serializable]
public class ImageForQuest
{
    public Sprite DefaultImage;
    public Sprite ActiveOverImage;
}

[Serializable]
public class QuestPanel
{
    public GameObject Panel;
    public RectTransform[] dummy;
}

[Serializable]
public class QuestPopUp
{
    public GameObject Background;
    public Text NameQuest;
    public Text TextTrace;
    public Text Briefing;
    public Image ImageMap;
    public Image ImageTrace;
    public Slider RewardSlider;
    /// <summary>
    /// Cups, taken markers and each reward array start as three empty slots, though serialized data
    /// can give them other lengths.
    /// </summary>
    public CupsPanel[] Cups = new CupsPanel[3];
    public GameObject[] Takens = new GameObject[3];
    public Image[] RewardImage = new Image[3];
    public RawImage[] RewardRawImage = new RawImage[3];
    public Text[] RewardText = new Text[3];
    public Text[] RewardExpText = new Text[3];
    public Button Ok;
    public Button Back;
}

[Serializable]
public struct Scheme
{
    public Vector2[] dummy;
}
