/*
 * Holds tournament data deserialized from JSON: score arrays for ten leagues, counters and reward
 * tables. GetLeagueRewards maps numbers 1 to 10 to league rewards and 11, 12 and 13 to top50,
 * top10 and top1. The top1, top10, top50 and league10_bottom properties each return a slice
 * counted back from the end of league10, whose last entry is what top1 returns. The caches are
 * marked JsonIgnore. The three cached slices are built on first read and not rebuilt, so they keep
 * old entries if league10 changes later.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

[Serializable]
    public class TournamentLeaderboards
    {
    public T_LeaderboardScoreData[] league1;
        public T_LeaderboardScoreData[] league2;
        public T_LeaderboardScoreData[] league3;
        public T_LeaderboardScoreData[] league4;
        public T_LeaderboardScoreData[] league5;
        public T_LeaderboardScoreData[] league6;
        public T_LeaderboardScoreData[] league7;
        public T_LeaderboardScoreData[] league8;
        public T_LeaderboardScoreData[] league9;
        public T_LeaderboardScoreData[] league10;
        public TournamentCounters counters;
        public TournamentRewards rewards;
        [JsonIgnore]
        private T_LeaderboardScoreData[] league10_bottomCached;
        [JsonIgnore]
        private T_LeaderboardScoreData[] top50Cached;
        [JsonIgnore]
        private T_LeaderboardScoreData[] top10Cached;

        /// <summary>
        /// rewards must be set. Any league number outside 1 to 13, such as 0 or 14, returns null.
        /// </summary>
        public Reward[] GetLeagueRewards(int league)
        {
            switch (league)
            {
                case 1:
                    return this.rewards.league1;
                case 2:
                    return this.rewards.league2;
                case 3:
                    return this.rewards.league3;
                case 4:
                    return this.rewards.league4;
                case 5:
                    return this.rewards.league5;
                case 6:
                    return this.rewards.league6;
                case 7:
                    return this.rewards.league7;
                case 8:
                    return this.rewards.league8;
                case 9:
                    return this.rewards.league9;
                case 10:
                    return this.rewards.league10;
                case 11:
                    return this.rewards.top50;
                case 12:
                    return this.rewards.top10;
                case 13:
                    return this.rewards.top1;
            }
            return null;
        }

        [JsonIgnore]
        public T_LeaderboardScoreData[] top1
        {
            get
            {
                // A new one-element array is built on each read, holding the last entry of
                // league10. The property returns null when league10 is null or empty.
                if (this.league10 != null && this.league10.Length > 0)
                    return new T_LeaderboardScoreData[1]{ this.league10[this.league10.Length - 1] };
                return null;
            }
        }

        [JsonIgnore]
        public T_LeaderboardScoreData[] top10
        {
            get
            {
                if (this.top10Cached != null)
                    return this.top10Cached;
                // When league10 is null or empty the cache stays null and is checked again on the
                // next read. A length of 1 caches an empty array.
                if (this.league10 != null && this.league10.Length > 0)
                {
                    // The length is league10.Length minus 1, limited to 0 to 9. With 20 entries,
                    // indices 10 to 18 are copied in their original order, so the top1 entry is
                    // left out.
                    this.top10Cached = new T_LeaderboardScoreData[this.league10.Length - 1 < 9 ? Mathf.Clamp(this.league10.Length - 1, 0, 9) : 9];
                    for (int index = 0; index < this.top10Cached.Length; ++index)
                        this.top10Cached[this.top10Cached.Length - 1 - index] = this.league10[this.league10.Length - 2 - index];
                }
                return this.top10Cached;
            }
        }

        [JsonIgnore]
        public T_LeaderboardScoreData[] top50
        {
            get
            {
                if (this.top50Cached != null)
                    return this.top50Cached;
                if (this.league10 != null && this.league10.Length > 0)
                {
                    // The length is league10.Length minus 11, limited to 0 to 10. With 30 entries
                    // this copies indices 10 to 19, the ten entries just below top10's range.
                    this.top50Cached = new T_LeaderboardScoreData[this.league10.Length - 11 < 10 ? Mathf.Clamp(this.league10.Length - 11, 0, 10) : 10];
                    for (int index = 0; index < this.top50Cached.Length; ++index)
                        this.top50Cached[this.top50Cached.Length - 1 - index] = this.league10[this.league10.Length - 11 - index];
                }
                return this.top50Cached;
            }
        }

        [JsonIgnore]
        public T_LeaderboardScoreData[] league10_bottom
        {
            get
            {
                if (this.league10_bottomCached != null)
                    return this.league10_bottomCached;
                if (this.league10 != null && this.league10.Length > 0)
                {
                    // The length is league10.Length minus 50, limited to 0 to 10. With 65 entries
                    // this copies indices 6 to 15, and with 55 entries indices 1 to 5.
                    this.league10_bottomCached = new T_LeaderboardScoreData[this.league10.Length - 50 < 10 ? Mathf.Clamp(this.league10.Length - 50, 0, 10) : 10];
                    for (int index = 0; index < this.league10_bottomCached.Length; ++index)
                        this.league10_bottomCached[this.league10_bottomCached.Length - 1 - index] = this.league10[this.league10.Length - 50 - index];
                }
                return this.league10_bottomCached;
            }
        }

    /// <summary>
    /// One integer per league, matched to JSON fields l1 to l10.
    /// </summary>
    [Serializable]
        public class TournamentCounters
        {
            public int l1;
            public int l2;
            public int l3;
            public int l4;
            public int l5;
            public int l6;
            public int l7;
            public int l8;
            public int l9;
            public int l10;
        }

    /// <summary>
    /// Reward arrays per league plus the three top groups, selected by GetLeagueRewards.
    /// </summary>
    [Serializable]
        public class TournamentRewards
        {
            public Reward[] league1;
            public Reward[] league2;
            public Reward[] league3;
            public Reward[] league4;
            public Reward[] league5;
            public Reward[] league6;
            public Reward[] league7;
            public Reward[] league8;
            public Reward[] league9;
            public Reward[] league10;
            public Reward[] top50;
            public Reward[] top10;
            public Reward[] top1;
        }
    }
