/*
 * Asks the player whether they enjoy the game, then lets them pick one to five stars. Yes reveals
 * the stars, and picking a star enables Rate. No, Close and any rating below five store Rated 0
 * and Delay 10 and destroy the panel. A five-star rating opens the store page, then stores Rated 1
 * and Delay 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class AssessmentPanel : MonoBehaviour
{
    public Button[] Star;
    public GameObject StarsPanel;
    public Sprite HideStar;
    public Sprite ActiveStar;
    public SoftMaskScript Mask;

    public int RateIndex;
    public Text HeaderText;
    public Button Yes, No, Rate, Close;

    void OnEnable()
    {
        // Once Rated is 1, the panel removes itself on every enable.
        if (PlayerPrefs.GetInt("Rated") == 1)
        {
            Destroy(gameObject);
            return;
        }

        StarsPanel.SetActive(false);
        Close.gameObject.SetActive(false);
        Rate.gameObject.SetActive(false);
        HeaderText.text = Localizator.Get("rate_funthisgame");
        Yes.onClick.AddListener(() =>
        {
            StarsPanel.SetActive(true);
            Yes.gameObject.SetActive(false);
            No.gameObject.SetActive(false);
            Close.gameObject.SetActive(true);
            Rate.gameObject.SetActive(true);
            HeaderText.text = Localizator.Get("rate_ratethisgame");
        });
        No.onClick.AddListener(() =>
        {
            Destroy(gameObject);
            PlayerPrefs.SetInt("Rated", 0);
            PlayerPrefs.SetInt("Delay", 10);
        });
        Close.onClick.AddListener(() =>
        {
            No.onClick.Invoke();
            PlayerPrefs.SetInt("Rated", 0);
            PlayerPrefs.SetInt("Delay", 10);
        });
        Rate.onClick.AddListener(() =>
        {
            OnClick_Rate();
        });
        Rate.interactable = false;
        for (int i = 0; i < Star.Length; i++)
        {
            // The copy gives each lambda its own value; capturing i itself would make every star
            // report Star.Length + 1.
            var index = i;
            Star[i].onClick.AddListener(() => { RateStar(index + 1); });
        }
        StartCoroutine(ActiveMask());
    }

    /// <summary>
    /// The mask's first target is disabled before the mask is turned on one frame later, then
    /// re-enabled half a second after that.
    /// </summary>
    private IEnumerator ActiveMask()
    {
        Mask.target[0].enabled = false;
        yield return null;
        Mask.enabled = true;
        yield return new WaitForSeconds(0.5f);
        Mask.target[0].enabled = true;
    }
    /// <summary>
    /// index counts stars, not array slots: RateStar(3) lights Star[0] to Star[2] and dims the
    /// rest.
    /// </summary>
    private void RateStar(int index)
    {
        for (int i = 0; i < Star.Length; i++)
        {
            if (i < index)
            {
                Star[i].image.sprite = ActiveStar;
            }
            else
            {
                Star[i].image.sprite = HideStar;
            }
        }
        RateIndex = index;
        Rate.interactable = true;
    }

    private void OnClick_Rate()
    {
        // Only a five-star rating stores Rated 1, which makes later OnEnable calls destroy the
        // panel at once.
        if (RateIndex == 5)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.racinggame");

            PlayerPrefs.SetInt("Rated", 1);
            PlayerPrefs.SetInt("Delay", 0);
            Destroy(gameObject);
        }
        else
        {
            PlayerPrefs.SetInt("Rated", 0);
            PlayerPrefs.SetInt("Delay", 10);
            No.onClick.Invoke();
        }
    }
}
