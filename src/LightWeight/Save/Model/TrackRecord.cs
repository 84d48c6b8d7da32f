/*
 * Holds a recorded lap: car and player metadata plus per-frame input, score, position and rotation
 * data. Before serialization the frame data is turned into a GZIP-compressed JSON string and
 * removed, and after deserialization it is unpacked back, so both methods must be called around
 * every save and load. The position helpers map a physics frame to the sample one step ahead,
 * using InputScaner's sampling step.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TrackRecordComplete {
    public int trackId;

    public string playerId;
    public string playerName;

    public int mode;

    public int playerLevel;

    public int totalTime;
    public int totalScore;

    public int carId;
    public int carLevel;
    public float carStars;
    public float carMass;
    public float carMaxSpeed;
    public int colorIndex;
    public int[] diskAndColorIndex;

    public string compressedTrackRecord;
    
    public TrackRecord trackRecord;
		
    public TrackRecordComplete() {
        trackRecord = new TrackRecord();
    }

    /// <summary>
    /// Sums the per-frame drift scores, giving zero when trackRecord is null.
    /// </summary>
    public int TotalScore() {
        int totalScore = 0;
        if (trackRecord != null)
            foreach (var v in trackRecord.driftScore) {
                totalScore += v.Value;
            }

        return totalScore;
    }

    public void OnAfterDeserialize()
    {
        if (!string.IsNullOrEmpty(compressedTrackRecord))
        {
            try
            {
                // Any exception is swallowed. The check below then drops records that lack any of
                // the input, rotation or position collections.
                compressedTrackRecord = GZIP.Unzip(compressedTrackRecord);
                trackRecord = JsonConvert.DeserializeObject<TrackRecord>(compressedTrackRecord);
                compressedTrackRecord = null;
            }
            catch (System.Exception)
            {
                
            }
            if (trackRecord != null && (trackRecord.BrakeInput == null ||
                                        trackRecord.GasInput == null ||
                                        trackRecord.HandBrakeInput == null ||
                                        trackRecord.HorRotation == null ||
                                        trackRecord.positions == null ||
                                        trackRecord.rotationsY == null))
                trackRecord = null;
        }
    }

    public void OnBeforeSerialize()
    {
        if (trackRecord != null)
        {
            compressedTrackRecord = JsonConvert.SerializeObject(trackRecord);
            compressedTrackRecord = GZIP.Zip(compressedTrackRecord);
            // Cleared so that the serializer writes only the compressed string.
            trackRecord = null;
        }
    }
    
}

[System.Serializable]
public class TrackRecord {
    public Dictionary<int, float> HorRotation;
    public Dictionary<int, bool> GasInput;
    public Dictionary<int, bool> BrakeInput;
    public Dictionary<int, bool> HandBrakeInput;
    public Dictionary<int, int> driftScore;
    public List<SerializableVector2> positions;
    public List<float> rotationsY;

    public TrackRecord() {
        
    }

    /// <summary>
    /// Example: frame 12 gives 12/5 = 2 and returns sample 3. Past the end it clamps to the last
    /// sample.
    /// </summary>
    public Vector3 getNextPosition(int frame) {
        int framesCount = frame / InputScaner.recordPositionEachNFrame;
        if (framesCount < 0)
            return positions[0];

        if (framesCount + 1 >= positions.Count)
            return positions[positions.Count - 1];
		
        return positions[framesCount + 1];
    }

    public float getNextRotation(int frame) {
        int framesCount = frame / InputScaner.recordPositionEachNFrame;
        // Out-of-range frames fall back to the first rotation, not the last.
        if (framesCount + 1 < rotationsY.Count && framesCount >= 0)
            return rotationsY[framesCount + 1];
        else
            return rotationsY[0];
    }

    /// <summary>
    /// True while a sample exists one step ahead of the frame.
    /// </summary>
    public bool hasPosition(int frame) {
        int framesCount = frame / InputScaner.recordPositionEachNFrame;
        return framesCount + 1 < positions.Count;
    }
}
