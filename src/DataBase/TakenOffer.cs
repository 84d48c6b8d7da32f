/*
 * Serializable record of an offer given to the player: its id, start time in ticks, and whether it
 * was taken.
 */
using System;

[Serializable]
public class TakenOffer
{
	public int id;
	public long dateTicks;
	public bool taken;
}
