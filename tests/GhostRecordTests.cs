/*
 * Checks the ghost record round trip through the database. One player saves a record, and another
 * player fetches it by track, mode, car stars and car. The unpacked inputs must then match what
 * was sent. A record holding only part of its data is dropped when it is unpacked.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class GhostRecordTests : GameTest
{
    [Fact]
    public void GhostRecordSavedByOnePlayerIsFetchedAndUnzippedForAnother()
    {
        Host.Game.Start();
        Until(() => FirebaseController.Authorized);
        string owner = FirebaseController.PlayerID;
        var record = new TrackRecordComplete { trackId = 2, mode = 1, totalTime = 61000, carId = 1, carStars = 2.5f };
        record.trackRecord = new TrackRecord
        {
            HorRotation = new Dictionary<int, float> { { 0, 0.5f }, { 3, -0.25f } },
            GasInput = new Dictionary<int, bool> { { 0, true } },
            BrakeInput = new Dictionary<int, bool> { { 7, true } },
            HandBrakeInput = new Dictionary<int, bool>(),
            driftScore = new Dictionary<int, int> { { 10, 120 }, { 20, 80 } },
            positions = new List<SerializableVector2> { new Vector3(1.5f, 0f, -2f), new Vector3(2f, 0f, -1f) },
            rotationsY = new List<float> { 90f, 91.5f }
        };
        // The JSON is taken before saving so it can be compared with the fetched record after
        // unpacking.
        string sent = JsonConvert.SerializeObject(record.trackRecord);
        FirebaseController.SaveTrackDataPost(record);
        Engine.Run(0.5f);

        FirebaseController.AuthToken("another-player");
        Until(() => FirebaseController.PlayerID == "another-player");
        bool? ok = null;
        TrackRecordComplete ghost = null;
        // The arguments match the saved record's track 2, mode 1, stars 2.5 and car 1. The
        // callback sets ok, which ends the wait below.
        FirebaseController.GetTrackRecord(2, 1, 2.5f, 1, (status, r) => { ok = status; ghost = r; });
        Until(() => ok != null);

        Assert.True(ok);
        Assert.Equal(owner, ghost.playerId);
        // The fetched record arrives packed, and OnAfterDeserialize rebuilds trackRecord before
        // the comparison.
        ghost.OnAfterDeserialize();
        Assert.Equal(sent, JsonConvert.SerializeObject(ghost.trackRecord));
        // The total is the sum of driftScore: 120 + 80 = 200.
        Assert.Equal(200, ghost.TotalScore());
    }

    [Fact]
    public void IncompleteGhostRecordIsDropped()
    {
        var record = new TrackRecordComplete();
        record.trackRecord.driftScore = new Dictionary<int, int> { { 1, 5 } };
        // After packing and unpacking, a record with only drift scores set is left with a null
        // trackRecord.
        record.OnBeforeSerialize();
        record.OnAfterDeserialize();
        Assert.Null(record.trackRecord);
    }
}
