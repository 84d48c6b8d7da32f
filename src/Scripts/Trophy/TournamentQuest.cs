/*
 * Serializable data for one quest: text, rewards, condition, access price and time.
 */
using System;

[Serializable]
public class TournamentQuest
{
    public string Briefing;
    public Reward[] Reward;
    public Condition Condition;
    public Price PriceOfAccess;
    public long TimeToAccess;
}
