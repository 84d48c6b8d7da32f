/*
 * Decides which bank lot gets the first-purchase bonus: the first lot, in inspector order, whose
 * product has no "taken" key in PlayerPrefs. update runs on Awake and again when the app resumes,
 * and IsDoubleBonus answers the same question for a given product ID through the static Instance.
 */
using UnityEngine;

public class FirstPurchaseBonus : MonoBehaviour
{
    static FirstPurchaseBonus Instance;

    [SerializeField] InitializeInAppPrice[] lots;

    private void Awake()
    {
        Instance = this;

        update();
    }

    private void OnApplicationPause(bool pause)
    {
        if(!pause)
        {
            update();

            foreach(InitializeInAppPrice lot in lots)
            {
                lot.updateTranslations();
            }
        }
    }

    /// <summary>
    /// Lots before the first untaken one get false, the first untaken one gets true and the loop
    /// stops, so later lots keep their previous flag. If every lot is taken, all of them get false.
    /// </summary>
    private void update()
    {
        foreach (InitializeInAppPrice lot in lots)
        {
            if (!isTaken(lot.ProductID))
            {
                lot.FirstPurchaseBonus = true;
                return;
            }
            else
            {
                lot.FirstPurchaseBonus = false;
            }
        }
    }

    static bool isTaken(string lotId)
    {
        return PlayerPrefs.HasKey("bank_lot_taken_" + lotId);
    }

    /// <summary>
    /// Returns true only for the first untaken lot: with lots A (taken), B and C it gives true for
    /// B and false for A and C. It also returns false when no instance exists.
    /// </summary>
    public static bool IsDoubleBonus(string lotId)
    {
        if (Instance != null)
        {
            foreach (InitializeInAppPrice lot in Instance.lots)
            {
                if (!isTaken(lot.ProductID))
                {
                    if (lotId == lot.ProductID)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        return false;
    }
}
