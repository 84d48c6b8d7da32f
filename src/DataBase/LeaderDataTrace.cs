/*
 * Pairs a leaderboard entry with a trace id; PlayerData.GetLeaderDataByTraceId searches a list of
 * these.
 */
using System;

[Serializable]
public class LeaderDataTrace
{
	public int traceId;
	public LeaderData leaderData;

	public LeaderDataTrace(int traceId, LeaderData leaderData)
	{
		this.traceId = traceId;
		this.leaderData = leaderData;
	}
}
