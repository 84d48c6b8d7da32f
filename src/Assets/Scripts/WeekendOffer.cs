/*
 * A serializable weekend offer with week id, rewards and remainingTime. endTime is excluded from
 * JSON and must be set in code.
 */
using Newtonsoft.Json;
using System;

[Serializable]
    public class WeekendOffer
    {
        public int weekId;
        public Reward[] rewards;
        public double remainingTime;
        [JsonIgnore]
        public DateTime endTime;

        /// <summary>
        /// Uses local time. The result turns negative after endTime, and is hugely negative while
        /// endTime is still its default value.
        /// </summary>
        public TimeSpan GetRemainingTime()
        {
            return this.endTime - DateTime.Now;
        }
    }
