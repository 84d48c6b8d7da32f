/*
 * Checks DatabaseGateway against data first written through GetRef. It covers loads of a whole
 * path, loads filtered by a key and value, the server list, and the change events that Watch and
 * WatchRoom attach and UnWatch and UnWatchRoom remove. The loads are started inside Engine.Send,
 * and Until waits for all four callbacks. Each watcher appends a tagged string to one list, so the
 * final assertion checks both which events fired and their order.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using Xunit;

public class DatabaseGatewayTests : GameTest
{
    [Fact]
    public void GatewayLoadsAndValuesSetUnderWatchedPathsReachTheWatchers()
    {
        DatabaseGateway.Init("https://drift.example.firebaseio.com");
        DatabaseGateway.GetRef("players").SetRawJsonValueAsync("{\"p1\":{\"level\":3},\"p2\":{\"level\":5}}");
        DatabaseGateway.GetRef("servers/eu/data/rooms/3").SetRawJsonValueAsync("{\"state\":1,\"users\":{\"p1\":true}}");
        DataSnapshot all = null, filtered = null, byLevel = null;
        Dictionary<string, object> servers = null;
        UnityEngine.Engine.Send(() =>
        {
            DatabaseGateway.Load("players", s => all = s);
            DatabaseGateway.Load("players", new KeyValuePair<string, double>("p2", 5), s => filtered = s);
            DatabaseGateway.Load("players", new KeyValuePair<string, double>("level", 5), s => byLevel = s);
            DatabaseGateway.LoadServers(s => servers = s);
        });
        Until(() => all != null && filtered != null && byLevel != null && servers != null);
        Assert.Equal(2, all.ChildrenCount);
        // Filtering with ("p2", 5) gives a null value even though a child named p2 exists, while
        // ("level", 5) keeps only p2, whose level is 5. The pair is therefore compared against a
        // field of each child, not against the child's name.
        Assert.Null(filtered.Value);
        Assert.Equal(new[] { "p2" }, byLevel.Children.Select(c => c.Key));
        Assert.True(servers.ContainsKey("eu"));

        var seen = new List<string>();
        System.EventHandler<ValueChangedEventArgs> level = (o, e) => seen.Add("level " + e.Snapshot.Value);
        System.EventHandler<ValueChangedEventArgs> state = (o, e) => seen.Add("state " + e.Snapshot.Value);
        System.EventHandler<ValueChangedEventArgs> users = (o, e) => seen.Add("users " + e.Snapshot.ChildrenCount);
        DatabaseGateway.Watch("players/p1", "level", level);
        // The users handler records the child count, which goes from 1 to 2 when p2 is added under
        // users.
        DatabaseGateway.WatchRoom("eu", 3, state, users);
        DatabaseGateway.GetRef("players/p1/level").SetValueAsync(4);
        DatabaseGateway.GetRef("servers/eu/data/rooms/3/state").SetValueAsync(2);
        DatabaseGateway.GetRef("servers/eu/data/rooms/3/users/p2").SetValueAsync(true);
        DatabaseGateway.UnWatch("players/p1", "level", level);
        DatabaseGateway.UnWatchRoom("eu", 3, state, users);
        DatabaseGateway.GetRef("players/p1/level").SetValueAsync(6);
        DatabaseGateway.GetRef("servers/eu/data/rooms/3/state").SetValueAsync(0);

        // Each watcher reports the current value when attached (level 3, state 1, users 1) and
        // then each change (level 4, state 2, users 2). The writes made after unwatching (level 6,
        // state 0) add nothing.
        Assert.Equal(new[] { "level 3", "state 1", "users 1", "level 4", "state 2", "users 2" }, seen);
    }
}
