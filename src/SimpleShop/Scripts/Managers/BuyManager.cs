/*
 * Maps a price's money type to a sprite through the static Instance set in Awake.
 * GetButtonPriceIcon returns button icons and GetPriceIcon returns plain price icons, and the
 * Detail type uses DetailIcon in both.
 */
using UnityEngine;
using MyClassLib;

public class BuyManager : MonoBehaviour
{
    public static BuyManager Instance;

    public Sprite InGameMoney;
    public Sprite PriceMoney;
    public Sprite DetailIcon;
    public Sprite ButtonMoneyIcon;
    public Sprite ButtonPriceIcon;

    private void Awake()
    {
        Instance = this;
    }

    public static Sprite GetButtonPriceIcon(Price price)
    {
        if (Instance != null)
        {
            switch (price.MoneyType)
            {
                case MoneyType.Gold:
                    return Instance.ButtonPriceIcon;

                case MoneyType.InGame:
                    return Instance.ButtonMoneyIcon;

                case MoneyType.Detail:
                    return Instance.DetailIcon;
            }
        }

        // Reached when no instance exists yet or the money type is none of the three cases, so
        // callers must handle null.
        return null;
    }

    public static Sprite GetPriceIcon(Price price)
    {
        if (Instance != null)
        {
            switch (price.MoneyType)
            {
                case MoneyType.Gold:
                    return Instance.PriceMoney;

                case MoneyType.InGame:
                    return Instance.InGameMoney;

                case MoneyType.Detail:
                    return Instance.DetailIcon;
            }
        }

        return null;
    }
}
