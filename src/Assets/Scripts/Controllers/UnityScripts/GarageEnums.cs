/// <summary>
/// Enums for the garage's state, start screen and customization kind.
/// </summary>
public enum GarageState
{
    MAIN,
    DONT_MAIN
}

public enum GarageStartState
{
    Main,
    Upgrade,
    Bet,
    Tournament
}

public enum CustomizeType
{
    COLORS,
    DISKS
}
