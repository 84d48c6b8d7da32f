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

	private static float MSecToScoreValue = 0.1f;

	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(this);
		Instance = this;
		FirebaseApp defaultInstance = FirebaseApp.DefaultInstance;
		defaultInstance.SetEditorDatabaseUrl("https://example-project.firebaseio.example/");
	}

	private void Start()
	{
	}

	public static void DeleteTracksWithZeroTime()
	{
	}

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
			UnityEngine.Debug.Log("end up with " + i + " (" + j + ") row of " + snapshot.ChildrenCount);
			i++;
			yield return null;
		}
	}

	private static IEnumerator migrate(DataSnapshot snapshot)
	{
		int i = 0;
		foreach (DataSnapshot child in snapshot.Children)
		{
			LeaderboardScoreData maxDrift = new LeaderboardScoreData(string.Empty, 0, 1, 1f);
			LeaderboardScoreData maxTime = new LeaderboardScoreData(string.Empty, 0, 1, 1f);
			foreach (DataSnapshot singleRecord in child.Children)
			{
				TrackRecordComplete recordComplete = JsonConvert.DeserializeObject<TrackRecordComplete>(singleRecord.GetRawJsonValue());
				recordComplete.OnAfterDeserialize();
				if (recordComplete.mode == TrackMode.Freestyle)
				{
					int num = totalDriftScore(recordComplete.trackRecord);
					if (num > maxDrift.Score)
					{
						maxDrift.Score = num;
						maxDrift.CarId = recordComplete.carId;
						maxDrift.CarRating = recordComplete.carStars;
						maxDrift.Username = recordComplete.playerName;
					}
					LeaderboardScoreData leaderboardScoreData = new LeaderboardScoreData(recordComplete.playerName, num, recordComplete.carId, recordComplete.carStars);
					string childPath = "_" + 0 + "_" + recordComplete.trackId;
					FirebaseDatabase.DefaultInstance.RootReference.Child("/leaderboard").Child(child.Key).Child(childPath)
						.SetRawJsonValueAsync(JsonConvert.SerializeObject(leaderboardScoreData));
					UnityEngine.Debug.Log("Drift score=" + num);
				}
				else
				{
					Times maxTime2 = GameData.Instance.GameDataBase.GetTraceById(recordComplete.trackId).MaxTime;
					int totalSec = recordComplete.totalTime;
					int num2 = Mathf.CeilToInt(GetTimeScore(maxTime2, totalSec) * recordComplete.carStars);
					if (num2 > maxTime.Score)
					{
						maxTime.Score = num2;
						maxTime.CarId = recordComplete.carId;
						maxTime.CarRating = recordComplete.carStars;
						maxTime.Username = recordComplete.playerName;
					}
					LeaderboardScoreData leaderboardScoreData2 = new LeaderboardScoreData(recordComplete.playerName, num2, recordComplete.carId, recordComplete.carStars);
					string childPath2 = "_" + 1 + "_" + recordComplete.trackId;
					FirebaseDatabase.DefaultInstance.RootReference.Child("/leaderboard").Child(child.Key).Child(childPath2)
						.SetRawJsonValueAsync(JsonConvert.SerializeObject(leaderboardScoreData2));
					UnityEngine.Debug.Log("Time score=" + num2);
				}
				yield return null;
			}
			if (!string.IsNullOrEmpty(maxDrift.Username) && maxDrift.Score > 0)
			{
				string childPath3 = "_" + 0;
				FirebaseDatabase.DefaultInstance.RootReference.Child("/leaderboard").Child(child.Key).Child(childPath3)
					.SetRawJsonValueAsync(JsonConvert.SerializeObject(maxDrift));
			}
			if (!string.IsNullOrEmpty(maxTime.Username) && maxTime.Score > 0)
			{
				string childPath4 = "_" + 1;
				FirebaseDatabase.DefaultInstance.RootReference.Child("/leaderboard").Child(child.Key).Child(childPath4)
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
		int num = TotalMSec(MaxTime.minutes, MaxTime.seconds, MaxTime.mSeconds);
		int num2 = num - myMSec;
		return (int)((float)num2 * MSecToScoreValue);
	}

	private static int totalDriftScore(TrackRecord trackRecord)
	{
		int num = 0;
		if (trackRecord != null)
		{
			foreach (KeyValuePair<int, int> item in trackRecord.driftScore)
			{
				num += item.Value;
			}
			return num;
		}
		return num;
	}
}
