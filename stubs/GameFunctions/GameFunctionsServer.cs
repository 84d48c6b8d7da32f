// Stand-in for the game's cloud functions at game-functions.example: a small in-memory game server answering FirebaseController's requests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class GameFunctionsServer
{
    class TournamentPlayer
    {
        public string playerId, Username;
        public int Score, CarId, league = 1, season = -1;
        public float CarRating;
    }

    const int LeaguePoints = 100, WinPoints = 10;
    const long FirstSeasonStart = 1767571200;
    static readonly List<JObject> records = new List<JObject>();
    static readonly Dictionary<string, TournamentPlayer> players = new Dictionary<string, TournamentPlayer>();
    // The server's clock: the machine's, unless a test sets a time here (Reset puts the machine's back).
    public static DateTimeOffset? Now;

    public static void Register()
    {
        WWW.RegisterHost("game-functions.example", Handle);
    }

    public static void Reset()
    {
        records.Clear();
        players.Clear();
        Now = null;
    }

    public static string Handle(string url, Dictionary<string, string> form)
    {
        Uri uri = new Uri(url);
        Dictionary<string, string> q = form == null ? new Dictionary<string, string>() : new Dictionary<string, string>(form);
        foreach (string pair in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=', 2);
            q[kv[0]] = Uri.UnescapeDataString(kv.Length > 1 ? kv[1] : "");
        }
        switch (uri.AbsolutePath.Trim('/'))
        {
            case "getLocalData":
                return "eyJhbGciOiJub25lIn0." + Convert.ToBase64String(Encoding.UTF8.GetBytes(new JObject { ["uid"] = q["uid"] }.ToString(Formatting.None))).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".";
            case "saveTrackRecord":
                JObject record = JObject.Parse(q["mainJson"]);
                record["playerId"] = q["playerId"];
                record["compressedTrackRecord"] = q["trackRecord"];
                records.RemoveAll(r => Same(r, record, "playerId") && Same(r, record, "trackId") && Same(r, record, "mode"));
                records.Add(record);
                return "{\"status\":\"ok\"}";
            case "getTrackRecord":
            case "getGoldTrackRecord":
                double stars = double.Parse(q["carStars"], CultureInfo.InvariantCulture);
                return Pick(q["playerId"], r => (int)r["trackId"] == int.Parse(q["trackId"]) && (int)r["mode"] == int.Parse(q["mode"]), r => Math.Abs((double)r["carStars"] - stars));
            case "getTournamentRecord":
                return Pick(q["playerId"], r => (int)r["mode"] == 0, r => 0);
            case "completeTournamentTrack":
                TournamentPlayer player = Player(q["playerId"]);
                int added = q["winFlag"] == "1" ? WinPoints : 0;
                player.Score += added;
                player.league = Math.Min(10, 1 + player.Score / LeaguePoints);
                player.Username = q["playerName"];
                player.CarId = int.Parse(q["carId"]);
                player.CarRating = float.Parse(q["carStars"], CultureInfo.InvariantCulture);
                return Data(player, added);
            case "getTournamentData":
                return Data(players.ContainsKey(q["playerId"]) ? Player(q["playerId"]) : new TournamentPlayer(), 0);
            case "getTournamentLeaderboard":
                JObject board = new JObject(), counters = new JObject(), rewards = new JObject();
                for (int league = 1; league <= 10; league++)
                {
                    board["league" + league] = JArray.FromObject(players.Values.Where(p => p.league == league && p.season == Season()).OrderBy(p => p.Score)
                        .Select(p => new { p.Username, p.Score, p.CarId, p.CarRating, p.playerId }));
                    counters["l" + league] = players.Values.Count(p => p.league >= league && p.season == Season());
                }
                string[] rewardKeys = { "league1", "league2", "league3", "league4", "league5", "league6", "league7", "league8", "league9", "league10", "top50", "top10", "top1" };
                for (int i = 0; i < rewardKeys.Length; i++)
                    rewards[rewardKeys[i]] = new JArray(Reward(0, 1000 * (i + 1)));
                board["counters"] = counters;
                board["rewards"] = rewards;
                return board.ToString(Formatting.None);
            case "getWeekendOffer":
                // Served from Friday 00:00 UTC to Monday 00:00 UTC; on other days with no time left.
                DateTimeOffset end = WeekStart().AddDays(7);
                return new JObject
                {
                    ["weekId"] = WeekStart().ToUnixTimeSeconds() / 604800,
                    ["rewards"] = new JArray(Reward(1, 100)),
                    ["remainingTime"] = UtcNow() >= WeekStart().AddDays(4) ? (end - UtcNow()).TotalMilliseconds : 0
                }.ToString(Formatting.None);
        }
        throw new Exception("404 Not Found");
    }

    static bool Same(JObject a, JObject b, string field)
    {
        return JToken.DeepEquals(a[field], b[field]);
    }

    // Another player's matching record first (the nearest, then the latest); with none, the caller's own latest, so a lone player races their own ghost.
    static string Pick(string playerId, Func<JObject, bool> match, Func<JObject, double> distance)
    {
        JObject found = records.Where(r => (string)r["playerId"] != playerId && match(r)).Reverse().OrderBy(distance).FirstOrDefault() ?? records.LastOrDefault(match);
        return found == null ? "" : found.ToString(Formatting.None);
    }

    static TournamentPlayer Player(string playerId)
    {
        if (!players.TryGetValue(playerId, out TournamentPlayer player))
            players[playerId] = player = new TournamentPlayer { playerId = playerId };
        if (player.season != Season())
        {
            player.season = Season();
            player.Score = 0;
            player.league = 1;
        }
        return player;
    }

    static DateTimeOffset UtcNow()
    {
        return Now ?? DateTimeOffset.UtcNow;
    }

    static DateTimeOffset WeekStart()
    {
        DateTimeOffset today = new DateTimeOffset(UtcNow().UtcDateTime.Date, TimeSpan.Zero);
        return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
    }

    // A season is a week from Monday 00:00 UTC, numbered from the first one; points start again each season.
    static int Season()
    {
        return (int)((WeekStart().ToUnixTimeSeconds() - FirstSeasonStart) / 604800);
    }

    static string Data(TournamentPlayer player, int added)
    {
        return JsonConvert.SerializeObject(new
        {
            status = "ok",
            score = player.Score,
            bottomScoreBorder = (player.league - 1) * LeaguePoints,
            topScoreBorder = player.league * LeaguePoints,
            player.league,
            startTournamentTime = WeekStart().ToUnixTimeSeconds(),
            currentSeason = Season(),
            addedScore = added
        });
    }

    static JObject Reward(int subIndex, int value)
    {
        return new JObject { ["Type"] = "Money", ["SubIndex"] = subIndex, ["Value"] = value };
    }
}
