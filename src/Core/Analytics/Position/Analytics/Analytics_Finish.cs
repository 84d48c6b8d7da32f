/// <summary>
/// Plain data for the "finish" event. AnalyticsManager.Send copies it under keys named like the
/// fields. The constructor takes mode before trackId, while the fields declare trackId first, so
/// callers must pass arguments in constructor order: carName, carStars, mode, trackId, score, and
/// the rest.
/// </summary>
public struct Analytics_Finish
{
    public string carName;
    public float carStars;
    public int trackId;
    public string mode;
    public int score;
    public int exp;
    public int money;
    public int playerLevel;
    public bool doubleRewardIsTaken;
    public int time;
    
    public Analytics_Finish(
        string carName,
        float carStars,
        string mode,
        int trackId,
        int score,
        int exp,
        int money,
        int playerLevel,
        bool doubleRewardIsTaken,
        int time)
    {
        this.carName = carName;
        this.carStars = carStars;
        this.mode = mode;
        this.trackId = trackId;
        this.score = score;
        this.exp = exp;
        this.money = money;
        this.playerLevel = playerLevel;
        this.doubleRewardIsTaken = doubleRewardIsTaken;
        this.time = time;
    }
}
