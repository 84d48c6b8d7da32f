namespace Farm.Code
{
    /// <summary>
    /// FarmQuest sets Available on init and Unavailable on completion.
    /// </summary>
    public enum StateQuest
    {
        Unavailable,
        Available,
        InProgress,
        Complete
    }
}
