/*
 * Records the player's car during a race and replays a stored record as an opponent car. Awake
 * picks the write and read flags by game type. Initialize must then be given the player car to
 * fill the shared static RecordWriting, and Start spawns the opponent from the static
 * RecordReading when reading is on. Each FixedUpdate stores steering, sampled positions and
 * rotations keyed by a shared FrameCount; WriteInput and WriteScore add events at that same frame,
 * and Read feeds stored events back to the bot. EventSave stops recording and sends the record
 * locally or remotely.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class InputScaner : MonoBehaviour {
	public enum SaveType { Local, Remote };
	public bool isReading { get; private set; }

	public bool isWriting { get; private set; }

	public SaveType recordType { get; private set; }

	/// <summary>
	/// Static so that WriteScore and the save path reach the current record; each initializeFields
	/// call replaces it.
	/// </summary>
	public static TrackRecordComplete RecordWriting;
	/// <summary>
	/// Record replayed as the opponent. It must be set before Start, otherwise EventRead turns
	/// reading off.
	/// </summary>
	public static TrackRecordComplete RecordReading = null;
	/// <summary>
	/// Positions and Y rotations are sampled once every this many physics frames, and TrackRecord
	/// uses the same step to map a frame to a sample index.
	/// </summary>
	public const int recordPositionEachNFrame = 5;

	public static InputScaner Instance;

	public static int Type;

	private bool isFinished;

	public Transform CarMain;
	public Transform CarBot;

	RCC_CarControllerV3 CarControllerMain;
	RCC_CarControllerV3 CarControllerBot;
	/// <summary>
	/// Physics frame counter used as the key for every recorded event; it advances while writing or
	/// reading.
	/// </summary>
	public int FrameCount;
	public int LastFrame;

	/// <summary>
	/// Target that the bot eases toward, refreshed every recordPositionEachNFrame frames in Read.
	/// </summary>
	private Vector3 syncToPosition;
	private float syncToRotation;
	void Awake() {
		Instance = this;
		// Game types not listed leave both flags false, which makes Start disable the component.
		switch (Regulation.Instance.GetTypeGame()) {
			case TypeGame.DRIFT:
			case TypeGame.TIME:
			case TypeGame.TRAINING_DRIFT:
			case TypeGame.TRAINING_TIME:
				isWriting = true;
				isReading = false;
				recordType = SaveType.Remote;
				Debug.Log("Set record type to Local (Remote)");
				break;
			case TypeGame.BET_TIME:
			case TypeGame.BET_DRIFT:
			case TypeGame.BET_TIME_GOLD:
			case TypeGame.BET_DRIFT_GOLD:
			case TypeGame.LEAGUE:
				isWriting = true;
				isReading = true;
				recordType = SaveType.Remote;
				Debug.Log("Set record type to Remote");
				break;
		}
	}

	void Start() {
		if (isReading) {
			EventRead();
		}

		// Disabling stops FixedUpdate, so no frames are counted or recorded.
		if (!isWriting && !isReading) {
			enabled = false;
		}
	}

	private void OnDestroy() {
	}

	/// <summary>
	/// Allocates every collection the writers touch; WritePosition, WriteInput and WriteScore would
	/// hit null collections if this had not run.
	/// </summary>
	void initializeFields() {
		RecordWriting = new TrackRecordComplete();
		RecordWriting.trackId = Singleton<GameManager>.Instance.CurrentTraceId;
		RecordWriting.playerLevel = ProfileData.Instance.PlayerData.PlayerLevel;
		RecordWriting.playerName = ProfileData.Instance.PlayerData.PlayerName;
		// Game types outside these cases keep mode at its default 0, the same value as drift.
		switch (Regulation.Instance.GetTypeGame()) {
			case TypeGame.TIME:
			case TypeGame.BET_TIME:
			case TypeGame.BET_TIME_GOLD:
				RecordWriting.mode = 1;
				break;
			case TypeGame.DRIFT:
			case TypeGame.BET_DRIFT:
			case TypeGame.BET_DRIFT_GOLD:
				RecordWriting.mode = 0;
				break;
		}

		RecordWriting.carStars = ProfileData.CurrentCar.Stars;
		RecordWriting.carId = ProfileData.CurrentCar.carId;
		RecordWriting.carLevel = GameData.Instance.GameDataBase.GetCarLevelById(RecordWriting.carId);
		RecordWriting.trackRecord.positions = new List<SerializableVector2>();
		RecordWriting.trackRecord.rotationsY = new List<float>();
		// CarMain must already be assigned, as Initialize does, before this lookup.
		CarControllerMain = CarMain.GetComponent<RCC_CarControllerV3>();
		RecordWriting.carMass = CarControllerMain.Mass;
		RecordWriting.carMaxSpeed = CarControllerMain.maxspeed;
		RecordWriting.colorIndex = ProfileData.CurrentCar.ColorBodyIndex;
		RecordWriting.diskAndColorIndex = ProfileData.CurrentCar.DiskAndColorIndex;
		RecordWriting.trackRecord.HorRotation = new Dictionary<int, float>();
		RecordWriting.trackRecord.GasInput = new Dictionary<int, bool>();
		RecordWriting.trackRecord.BrakeInput = new Dictionary<int, bool>();
		RecordWriting.trackRecord.HandBrakeInput = new Dictionary<int, bool>();
		RecordWriting.trackRecord.driftScore = new Dictionary<int, int>();
	}

	public void Initialize(Transform Car) {
		Debug.Log("Initialize Input Scaner");
		CarMain = Car;
		OpponentCamera.SetPlayerTarget(Car);
		MiniMap.SetTarget(Car);
		initializeFields();
	}

	void FixedUpdate() {
		if (isWriting && CarMain != null) {
			// Only frames with steering are stored, and Read treats a missing frame as zero steer.
			if (CarControllerMain._steerInput != 0f)
				WriteRotation();
			// Example: frames 0, 5 and 10 each add one sample, so the sample index equals
			// FrameCount / 5 when recording runs from frame 0 without pauses.
			if (FrameCount % recordPositionEachNFrame == 0)
				WritePosition();
		}

		if (isReading && !isFinished) {
			Read();
			// The position error shrinks by 5% per physics step toward a target one sample ahead,
			// smoothing the gaps between sparse samples; heading eases 10% per step.
			CarControllerBot.transform.position = Vector3.Lerp(CarControllerBot.transform.position, syncToPosition, 0.05f);
			Vector3 newRotation = CarControllerBot.transform.eulerAngles;
			newRotation.y = syncToRotation;
			CarControllerBot.transform.rotation = Quaternion.Lerp(CarControllerBot.transform.rotation, Quaternion.Euler(newRotation), 0.1f);

		}

		// Counting continues while reading even after writing stops, which keeps playback frames
		// aligned with the recorded keys.
		if (isWriting || isReading)
			FrameCount++;
	}

	/// <summary>
	/// Names other than Gas, Brake and HandBrake are ignored. A second call in the same frame
	/// overwrites the first, so only the last state per frame is kept.
	/// </summary>
	public void WriteInput(string inputName, bool inputTrigger) {
		Dictionary<int, bool> dictionary = null;

		switch (inputName) {
			case "Gas":
				dictionary = RecordWriting.trackRecord.GasInput;
				break;
			case "Brake":
				dictionary = RecordWriting.trackRecord.BrakeInput;
				break;
			case "HandBrake":
				dictionary = RecordWriting.trackRecord.HandBrakeInput;
				break;
		}

		if (dictionary != null) {
			if (!dictionary.ContainsKey(FrameCount)) {
				dictionary.Add(FrameCount, inputTrigger);
			}
			else {
				dictionary[FrameCount] = inputTrigger;
			}
		}
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated key, so at most one score may be reported per physics
	/// frame. initializeFields must have run first.
	/// </summary>
	public static void WriteScore(int score) {
		if (Instance != null && Instance.isWriting)
			RecordWriting.trackRecord.driftScore.Add(Instance.FrameCount, score);
	}

	/// <summary>
	/// Height is zeroed and only x and z survive, because the value converts to a two-component
	/// vector. The list index matches rotationsY for the same sample.
	/// </summary>
	void WritePosition() {
		Vector3 position = CarControllerMain.transform.position;
		position.x = (float) Math.Round(position.x, 3);
		position.y = 0;
		position.z = (float) Math.Round(position.z, 3);
		//using round to save bytes
		RecordWriting.trackRecord.positions.Add(position);

		RecordWriting.trackRecord.rotationsY.Add(CarControllerMain.transform.eulerAngles.y);
	}

	public void WriteRotation() {
		RecordWriting.trackRecord.HorRotation.Add(FrameCount, CarControllerMain.steerInput);
	}

	/// <summary>
	/// This is a toggle, so calling it twice resumes recording.
	/// </summary>
	public void EventWrite() {
		isWriting = !isWriting;
	}

	/// <summary>
	/// Writing stops first so that no further frames are appended while or after the record is
	/// sent.
	/// </summary>
	public void EventSave() {
		Debug.Log("Save record");
		if (isWriting)
			EventWrite();

		switch (recordType) {
			case SaveType.Local:
				// The local path calls OnBeforeSerialize, which leaves RecordWriting.trackRecord
				// null, so nothing may be written into this record afterwards.
				SaveTrackDataLocaly(RecordWriting);
				break;
			case SaveType.Remote:
				FirebaseController.SaveTrackDataPost(RecordWriting);
				break;
		}
	}

	/// <summary>
	/// Builds the opponent from RecordReading. It spawns the recorded car model, applies its speed,
	/// mass, colour and disk, and places it at the first sample.
	/// </summary>
	public void EventRead() {
		if (RecordReading == null) {
			Debug.Log("There is no Local record for that game");
			isReading = false;
			return;
		}

		Debug.Log("Event read");

		int carId = RecordReading.carId;
		Automobile car = GameData.Instance.GameDataBase.GetCarById(carId);

		GameObject loadedCar = Singleton<GameManager>.Instance.LoadedCar(car.NameId, carId);
		CarBot = Instantiate(loadedCar).transform;
		OpponentCamera.InstantiateCamera();
		OpponentCamera.SetOpponentTarget(CarBot);

		Regulation.Instance.AddCar(CarBot.GetComponent<Rigidbody>());
		CarBot.GetComponent<SideInspector>().mode = SideInspector.Mode.Opponent;

		CarControllerBot = CarBot.GetComponent<RCC_CarControllerV3>();

		CarControllerBot.AIController = true;
		CarControllerBot.maxspeed = RecordReading.carMaxSpeed;
		CarControllerBot.Mass = RecordReading.carMass;
		Car botCar = CarControllerBot.GetComponent<Car>();
		botCar.SetColorByIndex(RecordReading.colorIndex, true);
		botCar.SetDisk(RecordReading.diskAndColorIndex[0]);

		// FrameCount is shared with writing, so recording and playback both count from zero here.
		FrameCount = 0;

		isReading = true;
		// The converted sample has y 0; only tracks 11 and 12 override it.
		Vector3 position = RecordReading.trackRecord.positions[0];
		if (Singleton<GameManager>.Instance.CurrentTraceId == 11 || Singleton<GameManager>.Instance.CurrentTraceId == 12) {
			Debug.Log("Set to 60 for " + CarControllerBot.gameObject.name);
			position.y = 60;
		}
		Debug.Log(position);
		CarControllerBot.transform.position = position;
		Vector3 rotation = CarControllerBot.transform.eulerAngles;
		rotation.y = RecordReading.trackRecord.rotationsY[0];
		CarControllerBot.transform.eulerAngles = rotation;

		CarBot.gameObject.SetLayer(12, true);
		botCar.moveShadowToRCCLayer();
		MiniMap.SetOpponent(CarControllerBot.transform);
		Debug.Log("OpponentScore length = " + RecordReading.trackRecord.driftScore.Count);


		Debug.Log("opponent position: " + CarControllerBot.transform.position);
	}

	/// <summary>
	/// Steering falls back to zero on frames with no entry. Gas, brake and handbrake keep their
	/// last value, because only the frames where they were written exist as keys.
	/// </summary>
	void Read() {
		if (RecordReading.trackRecord.HorRotation.ContainsKey(FrameCount))
			CarControllerBot.steerInput = RecordReading.trackRecord.HorRotation[FrameCount];
		else
			CarControllerBot.steerInput = 0f;

		if (RecordReading.trackRecord.GasInput.ContainsKey(FrameCount))
			CarControllerBot.gasInput = RecordReading.trackRecord.GasInput[FrameCount] ? 1 : 0;

		if (RecordReading.trackRecord.BrakeInput.ContainsKey(FrameCount))
			CarControllerBot.brakeInput = RecordReading.trackRecord.BrakeInput[FrameCount] ? 1 : 0;

		if (RecordReading.trackRecord.HandBrakeInput.ContainsKey(FrameCount))
			CarControllerBot.handbrakeInput = RecordReading.trackRecord.HandBrakeInput[FrameCount] ? 1 : 0;

		if (RecordReading.trackRecord.driftScore.ContainsKey(FrameCount))
			ScoreCounter.SetOpponentDriftScore(RecordReading.trackRecord.driftScore[FrameCount]);

		// Example: at frame 10 with three samples, hasPosition computes 10/5 + 1 = 3, which is not
		// below 3. The bot then stops with the handbrake on, and playback ends for good.
		if (FrameCount % recordPositionEachNFrame == 0) {
			if (!RecordReading.trackRecord.hasPosition(FrameCount)) {
				CarControllerBot.steerInput = 0f;
				CarControllerBot.gasInput = 0f;
				CarControllerBot.brakeInput = 0f;
				CarControllerBot.handbrakeInput = 1f;
				isFinished = true;
				return;
			}

			syncToPosition = RecordReading.trackRecord.getNextPosition(FrameCount);
			// Recorded samples carry no height, so the bot keeps its own y.
			syncToPosition.y = CarControllerBot.transform.position.y;
			syncToRotation = RecordReading.trackRecord.getNextRotation(FrameCount);
		}
	}

	void SaveTrackDataLocaly(TrackRecordComplete record) {
		Debug.Log("Try to save record");
		try {
			record.OnBeforeSerialize();
			string json = JsonConvert.SerializeObject(record);
			// The file name is the track id and play type; for example, track 3 in play type 2
			// gives 3_2.json. The reader builds the same name from CurrentTraceId.
			string savePath = Path.Combine(Application.persistentDataPath, string.Format("{0}_{1}.json", record.trackId, (int) Singleton<GameManager>.Instance.GetTypePlay()));
			Debug.Log("Record path: " + savePath);
			File.WriteAllText(savePath, json);
		}
		catch (Exception ex) {
			Debug.LogError("Save track localy exception: " + ex.Message);
		}
	}

	/// <summary>
	/// Clears RecordReading first, so a missing or unreadable file leaves it null and EventRead
	/// then turns reading off.
	/// </summary>
	void TryToReadTrackDataLocaly() {
		Debug.Log("Try to read local record");
		RecordReading = null;
		try {
			string savePath = Path.Combine(Application.persistentDataPath, string.Format("{0}_{1}.json", Singleton<GameManager>.Instance.CurrentTraceId, (int) Singleton<GameManager>.Instance.GetTypePlay()));
			Debug.Log("file path: " + savePath);
			if (File.Exists(savePath)) {
				string json = File.ReadAllText(savePath);
				TrackRecordComplete record = JsonUtility.FromJson<TrackRecordComplete>(json);
				// Unpacks compressedTrackRecord into trackRecord.
				record.OnAfterDeserialize();
				RecordReading = record;
			}
		}
		catch (Exception ex) {
			Debug.LogError("Read track localy exception: " + ex.Message);
		}
	}
}
