/// <summary>
/// Plain data for the "level" event: player level, install date as a string, and days since
/// install.
/// </summary>
public struct Analytics_Level
{
    public int playerLevel;
    public string installDate;
    public int daysFromInstall;

    public Analytics_Level(int playerLevel, string installDate, int daysFromInstall)
    {
        this.playerLevel = playerLevel;
        this.installDate = installDate;
        this.daysFromInstall = daysFromInstall;
    }
}
