using System;
using System.Collections.Generic;

/// <summary>
/// The game's data entities that the views reach by name (using static GameEntity).
/// </summary>
public static class GameEntity
{
    /// <summary>
    /// A group of missions (daily, weekly...) that all expire at the same time; Name is its key.
    /// </summary>
    public class MissionCategory
    {
        public string Name;
        public string Title;
        public DateTime ExpireAt;
        public Dictionary<int, Mission> Missions = new();

        public string GetCategoryName()
        {
            return Title;
        }

        /// <summary>
        /// Milliseconds left until the category expires, never below zero.
        /// </summary>
        public long GetRemainTime()
        {
            return Math.Max(0L, (long)(ExpireAt - DateTime.Now).TotalMilliseconds);
        }
    }
}
