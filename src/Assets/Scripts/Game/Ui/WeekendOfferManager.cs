/*
 * Shows a weekend offer banner and refreshes its countdown in every LateUpdate once Show has set
 * the offer; when no time is left the object deactivates itself, which also stops LateUpdate from
 * running.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeekendOfferManager : MonoBehaviour
{
    [SerializeField]
    private Text description;
    [SerializeField]
    private Text timer;

    private WeekendOffer offer;

    public void Show(WeekendOffer offer)
    {
        this.offer = offer;
        gameObject.SetActive(true);
        description.text = Localizator.Get("weekend_offer_description");
        updateTimeUI();
    }

    private void LateUpdate()
    {
        if (offer != null)
            updateTimeUI();
    }

    private void updateTimeUI()
    {
        double timeLeft = offer.GetRemainingTime().TotalSeconds;
        if (timeLeft > 0)
        {
            // Hours are not wrapped at 24: 93784 seconds gives 26 hours, 3 minutes and 4 seconds.
            timer.text = string.Format(Localizator.Get("offer_time"), (int)(timeLeft / 60 / 60),
                (int)((timeLeft / 60) % 60), (int)(timeLeft % 60));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
