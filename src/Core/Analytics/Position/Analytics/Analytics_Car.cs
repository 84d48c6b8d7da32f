/// <summary>
/// Plain data for the "car" analytics event. AnalyticsManager.Send copies each field under a key
/// with the same name.
/// </summary>
public struct Analytics_Car
{
    public int playerLevel;
    public string carName;
    public string source;
    public string rentType;
    public int value;

    public Analytics_Car(int playerLevel, string carName, string source, string rentType, int value)
    {
        this.playerLevel = playerLevel;
        this.carName = carName;
        this.source = source;
        this.rentType = rentType;
        this.value = value;
    }
}
