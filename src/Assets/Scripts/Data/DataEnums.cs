/// <summary>
/// Shared enums for currencies, money sources, rent states and the gift, chest, card and detail
/// kinds; ChestType.Usual has the same value as General, so the two compare equal.
/// </summary>
public enum MoneyType
{
    InGame,
    Gold,
    InApp,
    Detail
}

public enum MoneySource
{
    Unknown,
    Purchase,
    Rent,
    Race,
    Daily,
    DailyDouble,
    LevelUp,
    SkipUpgrade,
    Track,
    Custom,
    AdvBonusGarage
}

public enum RentType
{
    NONE,
    RENT,
    FULL
}

public enum GiftType
{
    Money,
    Car,
    Exp,
    Track,
    CarUpgrade,
    Unlockcar,
    Fuel,
    Premium,
    Detail,
    Chest,
    NoAds
}

public enum ChestType
{
    General,
    Premium,
    Usual = General
}

public enum CardType
{
    Blue,
    Cyan,
    Green,
    Orange,
    Violet
}

public enum TypeDetail
{
    Motor,
    Suspension,
    Wheels,
    Turbo,
    Mass
}
