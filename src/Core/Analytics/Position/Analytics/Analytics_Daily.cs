/// <summary>
/// Plain data for the "daily" analytics event. AnalyticsManager.Send copies all five fields under
/// keys with the same names, and installDate travels as an unparsed string.
/// </summary>
public struct Analytics_Daily
{
    public int playerLevel;
    public string installDate;
    public int daysFromInstall;
    public int dailyIndex;
    public bool doubleRewardIsTaken;

    public Analytics_Daily(int playerLevel, string installDate, int daysFromInstall, int dailyIndex, bool doubleRewardIsTaken)
    {
        this.playerLevel = playerLevel;
        this.installDate = installDate;
        this.daysFromInstall = daysFromInstall;
        this.dailyIndex = dailyIndex;
        this.doubleRewardIsTaken = doubleRewardIsTaken;
    }
}
