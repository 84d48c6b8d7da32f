/*
 * A Unity component that rewrites Firebase Realtime Database data by walking a DataSnapshot in
 * coroutines. Each snapshot child is a group keyed by its key, and each of its children is one
 * record deserialized with JsonConvert as TrackRecordComplete. The coroutines remove records or
 * fields, or compute leaderboard scores and write them back. They yield between records or groups
 * so the work spreads across frames. Every write is an async call whose task is not awaited, so a
 * failed remove or set is never seen here.
 */
using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DevFirebase : MonoBehaviour
{
	[Serializable]
	private class LeaderboardBot
	{
		public string Name;

		public int Score;

		public float carK;

		public int carId;
	}

	[Serializable]
	private class FakeLeaderboard
	{
		public int id;

		public LeaderboardBot[] bots;
	}

	private static DevFirebase Instance;

	/// <summary>
	/// Converts milliseconds left under a track's maximum time into points, so each 10 ms saved
	/// earns one point.
	/// </summary>
	private static float MSecToScoreValue = 0.1f;

	/// <summary>
	/// Marks the object to survive scene loads, publishes it as the static instance and sets the
	/// database URL used in the editor.
	/// </summary>
	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(this);
		Instance = this;
		FirebaseApp.DefaultInstance.SetEditorDatabaseUrl("https://example-project.firebaseio.example/");
	}

	private void Start()
	{
	}

	public static void DeleteTracksWithZeroTime()
	{
	}

	/// <summary>
	/// Yields once before starting, then yields again after each group.
	/// </summary>
	private static IEnumerator deleteTracksWithZeroTimeCor(DataSnapshot snapshot)
	{
		yield return null;
		int i = 0;
		int badRecords = 0;
		foreach (DataSnapshot child in snapshot.Children)
		{
			foreach (DataSnapshot singleRecord in child.Children)
			{
				TrackRecordComplete recordComplete = JsonConvert.DeserializeObject<TrackRecordComplete>(singleRecord.GetRawJsonValue());
				string key = singleRecord.Key;
				// Only keys containing "_1" whose totalTime is zero qualify, and each match is
				// removed under both "/trackRecords" and "/trackRecordsData" at the same group and
				// key.
				if (key.Contains("_1") && recordComplete.totalTime == 0)
				{
					badRecords++;
					UnityEngine.Debug.Log("remove key=" + child.Key + "/" + key);
					FirebaseDatabase.DefaultInstance.RootReference.Child("/trackRecords").Child(child.Key).Child(key)
						.RemoveValueAsync();
					FirebaseDatabase.DefaultInstance.RootReference.Child("/trackRecordsData").Child(child.Key)
						.Child(key)
						.RemoveValueAsync();
				}
			}
			i++;
			yield return null;
		}
		UnityEngine.Debug.Log("Finish");
	}

	public static void MigrateTrackRecords()
	{
	}

	/// <summary>
	/// Deletes only the compressedTrackRecord field from records that have one, leaving the rest of
	/// each record in place.
	/// </summary>
	private static IEnumerator migrateTrackRecordsData(DataSnapshot snapshot)
	{
		int i = 0;
		int j = 0;
		foreach (DataSnapshot child in snapshot.Children)
		{
			foreach (DataSnapshot singleRecord in child.Children)
			{
				TrackRecordComplete recordComplete = JsonConvert.DeserializeObject<TrackRecordComplete>(singleRecord.GetRawJsonValue());
				string key = singleRecord.Key;
				if (recordComplete.compressedTrackRecord != null)
				{
					UnityEngine.Debug.Log("key=" + child.Key + "/" + key + " lengh=" + recordComplete.compressedTrackRecord.Length);
					j++;
					FirebaseDatabase.DefaultInstance.RootReference.Child("/trackRecords").Child(child.Key).Child(key)
						.Child("compressedTrackRecord")
						.RemoveValueAsync();
				}
				yield return null;
			}
			// The group counter is logged before it is incremented, so the first group reports 0.
			UnityEngine.Debug.Log("end up with " + i + " (" + j + ") row of " + snapshot.ChildrenCount);
			i++;
			yield return null;
		}
	}

	/// <summary>
	/// Scores each record as drift (Freestyle) or time, and writes a per-track entry for it. Keeps
	/// the best drift and best time per group and writes them after the group's records are done.
	/// </summary>
	private static IEnumerator migrate(DataSnapshot snapshot)
	{
		int i = 0;
		foreach (DataSnapshot child in snapshot.Children)
		{
			// Both bests start at score 0 with an empty name, so a record must score above zero to
			// replace them.
			LeaderboardScoreData maxDrift = new LeaderboardScoreData(string.Empty, 0, 1, 1f);
			LeaderboardScoreData maxTime = new LeaderboardScoreData(string.Empty, 0, 1, 1f);
			foreach (DataSnapshot singleRecord in child.Children)
			{
				TrackRecordComplete recordComplete = JsonConvert.DeserializeObject<TrackRecordComplete>(singleRecord.GetRawJsonValue());
				// Called by hand right after deserialization, before any of the record's fields
				// are read.
				recordComplete.OnAfterDeserialize();
				if (recordComplete.mode == TrackMode.Freestyle)
				{
					int driftScore = totalDriftScore(recordComplete.trackRecord);
					if (driftScore > maxDrift.Score)
					{
						maxDrift.Score = driftScore;
						maxDrift.CarId = recordComplete.carId;
						maxDrift.CarRating = recordComplete.carStars;
						maxDrift.Username = recordComplete.playerName;
					}
					LeaderboardScoreData driftTrackScore = new LeaderboardScoreData(recordComplete.playerName, driftScore, recordComplete.carId, recordComplete.carStars);
					// Per-track paths are "_0_" or "_1_" plus the track id. Several records for
					// one track in one group write the same path, so the last one processed
					// remains.
					string driftTrackPath = "_" + 0 + "_" + recordComplete.trackId;
					FirebaseDatabase.DefaultInstance.RootReference.Child("/leaderboard").Child(child.Key).Child(driftTrackPath)
						.SetRawJsonValueAsync(JsonConvert.SerializeObject(driftTrackScore));
					UnityEngine.Debug.Log("Drift score=" + driftScore);
				}
				else
				{
					Times trackMaxTime = GameData.Instance.GameDataBase.GetTraceById(recordComplete.trackId).MaxTime;
					int totalMSec = recordComplete.totalTime;
					// With a max of 2:00.000 and a run of 95000 ms, GetTimeScore gives 2500, and
					// carStars 1.5 makes it 3750. A run slower than the max scores negative.
					int timeScore = Mathf.CeilToInt(GetTimeScore(trackMaxTime, totalMSec) * recordComplete.carStars);
					if (timeScore > maxTime.Score)
					{
						maxTime.Score = timeScore;
						maxTime.CarId = recordComplete.carId;
						maxTime.CarRating = recordComplete.carStars;
						maxTime.Username = recordComplete.playerName;
					}
					LeaderboardScoreData timeTrackScore = new LeaderboardScoreData(recordComplete.playerName, timeScore, recordComplete.carId, recordComplete.carStars);
					string timeTrackPath = "_" + 1 + "_" + recordComplete.trackId;
					FirebaseDatabase.DefaultInstance.RootReference.Child("/leaderboard").Child(child.Key).Child(timeTrackPath)
						.SetRawJsonValueAsync(JsonConvert.SerializeObject(timeTrackScore));
					UnityEngine.Debug.Log("Time score=" + timeScore);
				}
				yield return null;
			}
			// The group best goes to "_0" for drift and "_1" for time.
			if (!string.IsNullOrEmpty(maxDrift.Username) && maxDrift.Score > 0)
			{
				string driftPath = "_" + 0;
				FirebaseDatabase.DefaultInstance.RootReference.Child("/leaderboard").Child(child.Key).Child(driftPath)
					.SetRawJsonValueAsync(JsonConvert.SerializeObject(maxDrift));
			}
			if (!string.IsNullOrEmpty(maxTime.Username) && maxTime.Score > 0)
			{
				string timePath = "_" + 1;
				FirebaseDatabase.DefaultInstance.RootReference.Child("/leaderboard").Child(child.Key).Child(timePath)
					.SetRawJsonValueAsync(JsonConvert.SerializeObject(maxTime));
			}
			UnityEngine.Debug.Log("end up with " + i + " row of " + snapshot.ChildrenCount);
			i++;
			yield return new WaitForSeconds(0.1f);
		}
	}

	private static int TotalMSec(int Min, int Sec, int mSec)
	{
		return (60 * Min + Sec) * 1000 + mSec;
	}

	private static int GetTimeScore(Times MaxTime, int myMSec)
	{
		int maxMSec = TotalMSec(MaxTime.minutes, MaxTime.seconds, MaxTime.mSeconds);
		int mSecLeft = maxMSec - myMSec;
		return (int)(mSecLeft * MSecToScoreValue);
	}

	/// <summary>
	/// Sums every value in driftScore. A null record gives 0.
	/// </summary>
	private static int totalDriftScore(TrackRecord trackRecord)
	{
		int total = 0;
		if (trackRecord != null)
		{
			foreach (KeyValuePair<int, int> item in trackRecord.driftScore)
			{
				total += item.Value;
			}
			return total;
		}
		return total;
	}
}
