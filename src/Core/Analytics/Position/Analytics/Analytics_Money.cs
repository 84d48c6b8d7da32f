/// <summary>
/// Plain data for the "money" event. AnalyticsManager.Send copies moneyType, moneyCount,
/// playerLevel and source under keys with the same names.
/// </summary>
public struct Analytics_Money
{
    public string moneyType;
    public int moneyCount;
    public int playerLevel;
    public string source;

    public Analytics_Money(string moneyType, int moneyCount, int playerLevel, string source)
    {
        this.moneyType = moneyType;
        this.moneyCount = moneyCount;
        this.playerLevel = playerLevel;
        this.source = source;
    }
}
