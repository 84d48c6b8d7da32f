/*
 * Chooses which of three promotion widgets to show (the timed-offer button, the weekend offer or
 * the no-ads button) by keeping a static, shuffled queue of offer kinds and showing one entry per
 * refresh. updateItems hides all widgets, adds or removes queue entries based on current player
 * and offer data, and shuffles only when the queue is rebuilt. showCurrent then shows the entry at
 * the rotating index and skips entries that cannot be shown. getTimeOffer both finds the current
 * timed offer and records a start time for offers that become eligible. The queue and index are
 * static, so they persist when the scene object is recreated, and UpdateQueue forces a rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OffersButtonsController : MonoBehaviour
{
    private static OffersButtonsController Instance = null;

    /// <summary>
    /// In showCurrent, RandomSpecial1 to 4 map to special offer ids 1 to 4.
    /// </summary>
    private enum OfferType
    {
        FirstDays,
        Weekend,
        RandomSpecial1,
        RandomSpecial2,
        RandomSpecial3,
        RandomSpecial4,
        NoADS,
    }

    public static WeekendOffer WeekendOfferData = null;

    [SerializeField]
    private OfferButton offerButton;
    [SerializeField]
    private WeekendOfferManager weekendOffer;
    [SerializeField]
    private Button NoADS;

    /// <summary>
    /// Null until the first updateItems; it survives instance changes because it is static.
    /// </summary>
    private static List<OfferType> items = null;

    /// <summary>
    /// Advanced after every shown or skipped entry and used modulo the queue length, so successive
    /// refreshes rotate through the queue.
    /// </summary>
    private static int currentItem = 0;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        updateItems(false);
    }

    private static void updateItems(bool hard = false)
    {
        // All three widgets are hidden first, so only the one chosen by showCurrent ends up
        // visible.
        if (Instance != null)
        {
            Instance.NoADS.gameObject.SetActive(false);
            Instance.weekendOffer.gameObject.SetActive(false);
            Instance.offerButton.gameObject.SetActive(false);
        }
        // During the tutorial everything stays hidden and the queue is left untouched.
        if (Singleton<GameManager>.Instance.IsActiveTutorial)
        {
            return;
        }

        Offer firstDaysOffer = getTimeOffer();

        bool needNew = false;

        // A hard update or the first call discards the queue, restarts the index at zero and marks
        // the queue for shuffling.
        if (items == null || hard)
        {
            currentItem = 0;
            items = new List<OfferType>();
            needNew = true;
        }

        if (firstDaysOffer != null && !items.Contains(OfferType.FirstDays))
        {
            items.Add(OfferType.FirstDays);
        }

        if (firstDaysOffer == null)
        {
            items.Remove(OfferType.FirstDays);
        }


        // Weekend is queued only when weekend data exists and the player has not bought that
        // week's offer; it is dropped once its remaining time reaches zero.
        if (WeekendOfferData != null && !items.Contains(OfferType.Weekend) && !ProfileData.Instance.PlayerData.WeekendOfferPurchased(WeekendOfferData.weekId))
        {
            items.Add(OfferType.Weekend);
        }

        if (WeekendOfferData == null || WeekendOfferData.remainingTime <= 0)
        {
            items.Remove(OfferType.Weekend);
        }

        // The fallback group of no-ads plus four special offers is added only when no first-days
        // or weekend entry is queued, and only once, because NoADS then stays in the list.
        // Example: with no timed offer and no weekend data, a fresh queue holds these five entries
        // in shuffled order.
        if (!items.Contains(OfferType.FirstDays) && !items.Contains(OfferType.Weekend) && !items.Contains(OfferType.NoADS))
        {
            items.Add(OfferType.NoADS);
            items.Add(OfferType.RandomSpecial1);
            items.Add(OfferType.RandomSpecial2);
            items.Add(OfferType.RandomSpecial3);
            items.Add(OfferType.RandomSpecial4);
        }

        // Shuffling only on rebuild keeps the order stable between soft updates, so the rotating
        // index walks a fixed sequence.
        if (needNew)
        {
            OfferType[] shuffled = items.ToArray();
            Utils.reshuffle(shuffled);
            items = new List<OfferType>(shuffled);
        }

        if(Instance != null)
            Instance.showCurrent();
    }

    public static void UpdateQueue()
    {
        updateItems(true);
    }

    private void showCurrent(int iteration = 0)
    {
        Debug.Log("show current = " + currentItem + " iteration = " + iteration);
        // Bounds the skipping recursion: each skip increments iteration, so with five entries at
        // most six attempts run before it gives up with every widget hidden.
        if (iteration < items.Count + 1)
        {
            Debug.Log("show current 1");

            if (items != null && items.Count > 0)
            {
                OfferType type = items[currentItem % items.Count];
                Debug.Log("show curr: " + type.ToString());
                switch (type)
                {
                    case OfferType.FirstDays:
                        {
                            Offer offer = getTimeOffer();
                            if (offer == null)
                            {
                                offerButton.Hide();
                                currentItem++;
                                // A first-days entry with no current timed offer is skipped by
                                // moving to the next entry.
                                showCurrent(iteration += 1);
                                return;
                            }
                            else
                            {
                                offerButton.Show(offer);
                            }
                        }

                        break;
                    case OfferType.Weekend:
                        // An expired weekend entry is not skipped; nothing is shown for this
                        // refresh.
                        if (WeekendOfferData != null && WeekendOfferData.remainingTime > 0)
                        {
                            weekendOffer.Show(WeekendOfferData);
                        }
                        break;
                    case OfferType.NoADS:
                        if (!ProfileData.Instance.GetIsNoADS())
                        {
                            NoADS.gameObject.SetActive(true);
                        }
                        else
                        {
                            currentItem++;
                            showCurrent(iteration += 1);
                            return;
                        }
                        break;

                    case OfferType.RandomSpecial1:

                        SpecialOffer specOff1 = GameData.Instance.GameDataBase.GetSpecialOffer(1);
                        Offer offer1 = GameData.Instance.GameDataBase.GetOffer(specOff1.RelatedOffer);
                        // A special offer is skipped when its own product or the product of its
                        // related offer has already been purchased.
                        if (specOff1.Price.IsGpProductAlreadyPurchased() || (offer1 != null && offer1.Price.IsGpProductAlreadyPurchased()))
                        {
                            Debug.Log("Disable spec offer 1");
                            specOff1 = null;
                            offerButton.Hide();
                            currentItem++;
                            showCurrent(iteration += 1);
                            return;
                        }
                        else
                        {
                            offerButton.Show(specOff1);
                        }

                        break;
                    case OfferType.RandomSpecial2:

                        SpecialOffer specOff2 = GameData.Instance.GameDataBase.GetSpecialOffer(2);
                        Offer offer2 = GameData.Instance.GameDataBase.GetOffer(specOff2.RelatedOffer); 
                        if (specOff2.Price.IsGpProductAlreadyPurchased() || (offer2 != null && offer2.Price.IsGpProductAlreadyPurchased()))
                        {
                            Debug.Log("Disable spec offer 2");
                            specOff2 = null;
                            offerButton.Hide();
                            currentItem++;
                            showCurrent(iteration += 1);
                            return;
                        }
                        else
                        {
                            offerButton.Show(specOff2);
                        }

                        break;
                    case OfferType.RandomSpecial3:

                        SpecialOffer specOff3 = GameData.Instance.GameDataBase.GetSpecialOffer(3);
                        Offer offer3 = GameData.Instance.GameDataBase.GetOffer(specOff3.RelatedOffer);
                        if (specOff3.Price.IsGpProductAlreadyPurchased() || (offer3 != null && offer3.Price.IsGpProductAlreadyPurchased()))
                        {
                            Debug.Log("Disable spec offer 3");
                            specOff3 = null;
                            offerButton.Hide();
                            currentItem++;
                            showCurrent(iteration += 1);
                            return;
                        }
                        else
                        {
                            offerButton.Show(specOff3);
                        }

                        break;
                    case OfferType.RandomSpecial4:

                        SpecialOffer specOff4 = GameData.Instance.GameDataBase.GetSpecialOffer(4);
                        Offer offer4 = GameData.Instance.GameDataBase.GetOffer(specOff4.RelatedOffer);
                        if (specOff4.Price.IsGpProductAlreadyPurchased() || (offer4 != null && offer4.Price.IsGpProductAlreadyPurchased()))
                        {
                            Debug.Log("Disable spec offer 4");
                            specOff4 = null;
                            offerButton.Hide();
                            currentItem++;
                            showCurrent(iteration += 1);
                            return;
                        }
                        else
                        {
                            offerButton.Show(specOff4);
                        }

                        break;
                }
                // Moves past the entry just shown, so the next refresh shows the following one.
                currentItem++;
            }
        }

    }

    private static Offer getTimeOffer()
    {
        Offer resultOffer = null;
        List<Offer> activeOffers = new List<Offer>();

        DateTime installDate = ProfileData.Instance.PlayerData.GetInstallDate();


        if (!Singleton<GameManager>.Instance.IsActiveTutorial)
        {
            // Each unpurchased offer is checked against the player's stored record for it.
            for (int i = 0; i < GameData.Instance.GameDataBase.Offers.Length; i++)
            {
                var currentOffer = GameData.Instance.GameDataBase.Offers[i];

                if (currentOffer.Price.IsGpProductAlreadyPurchased())
                {
                    continue;
                }

                TakenOffer offer = ProfileData.Instance.PlayerData.GetOfferData(currentOffer.Id);
                if (offer == null)
                {
                    // The first time an offer is eligible (player level reached and IsActive for
                    // the install date), a record is written with a start time of the install date
                    // plus SecWait, and the offer counts as active.
                    if (ProfileData.Instance.PlayerData.PlayerLevel >= currentOffer.PlayerLevel)
                    {
                        if (currentOffer.IsActive(installDate))
                        {
                            ProfileData.Instance.PlayerData.AddOfferData(currentOffer.Id, installDate.AddSeconds(currentOffer.SecWait));
                            activeOffers.Add(currentOffer);
                        }
                    }
                }
                else if (!offer.taken)
                {
                    DateTime activateTime = new DateTime(offer.dateTicks, DateTimeKind.Utc);
                    if (currentOffer.IsActive(installDate))
                    {
                        TimeSpan diff = DateTime.UtcNow - activateTime;

                        // A recorded, untaken offer stays active while fewer than SecDuration
                        // seconds have passed since its stored start; for example, SecWait 3600
                        // and SecDuration 86400 keep it active until 25 hours after install.
                        if (diff.TotalSeconds < currentOffer.SecDuration)
                        {
                            activeOffers.Add(currentOffer);
                        }
                    }
                }
            }
        }
        if (activeOffers.Count > 0)
        {
            // When several offers are active one is picked at random, so separate calls can return
            // different offers.
            resultOffer = activeOffers[UnityEngine.Random.Range(0, activeOffers.Count)];
        }

        if (resultOffer != null && resultOffer.Price.IsGpProductAlreadyPurchased())
        {
            resultOffer = null;
        }
        return resultOffer;
    }

}
