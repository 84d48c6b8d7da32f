/*
 * Upgrade state of one track: its id, upgrade level, and best place, where a best place of 0 opens
 * the next upgrade.
 */
using System;

[Serializable]
public class TrackUpgrade
{
    public int id;
    public int level;
    public int bestPlace;
}
