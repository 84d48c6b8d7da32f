/*
 * Tracks whether a car is owned, rented for a number of finished tracks, or unavailable, and
 * refreshes the garage counters and arrows after each change.
 */
using UnityEngine;

[System.Serializable]
public class RentData {
    public RentType RentType;
    public int CurrentIndexRent;
    public int MaxIndexRent;

    public RentData(RentType type, int value = 0) {
        UpdateRentData(type, value);
    }

    public bool IsPurchased {
        get {
            return RentType == RentType.FULL ? true : false;
        }
    }

    /// <summary>
    /// Always resets the used count. RENT adds value to the existing allowance, NONE clears it, and
    /// FULL keeps it unchanged.
    /// </summary>
    public void UpdateRentData(RentType type, int value = 0) {
        CurrentIndexRent = 0;
        switch (type) {
            case RentType.RENT:
                MaxIndexRent += value;
                break;
            case RentType.NONE:
                MaxIndexRent = 0;
                break;
        }
        RentType = type;
        UIPanelController.UpdateGarageCounters();
        UIPanelController.UpdateArrows();
    }

    /// <summary>
    /// For example, a RENT with value 3 ends on the third call, when the count reaches 3 and the
    /// state becomes NONE.
    /// </summary>
    public void ProceedRent() {

        if (RentType == RentType.RENT) {
            CurrentIndexRent++;
            if (CurrentIndexRent == MaxIndexRent) {
                UpdateRentData(RentType.NONE);
            }
        }
    }

    /// <summary>
    /// True for an owned car, or for one with rides still left on its allowance.
    /// </summary>
    public bool IsEnabled {
        get {
            if (!IsPurchased && (MaxIndexRent <= 0 || CurrentIndexRent >= MaxIndexRent)) {
                return false;
            }
            return true;
        }
    }
}

public class ColorData {
    public bool ISPurchased;
}
