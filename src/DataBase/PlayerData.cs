/*
 * Serializable save record for one player: currencies, level and experience, fuel, chests, owned
 * cars and their parts, offers, track upgrades, best results and progress flags. Many mutating
 * methods save at once through JsonManager.Serialize. Money and experience changes also stamp
 * LastActionTime and raise onDataUpdated, and fuel changes raise OnChangeFuelCount. Limits come
 * from GameData.Instance.GameDataBase (level table, fuel maximum, track upgrade lists), so that
 * data must be loaded before these methods run. Cars, best results and part counts use the string
 * key built by GetCarKey.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DataBase
{
	[Serializable]
	public class PlayerData
	{
		public long version;
		
		/// <summary>
		/// Raw stored name, which may be null or empty; read it through PlayerName.
		/// </summary>
		public string _PlayerName;
		public int PlayerLevel;
		public int PlayerExp;
		public int PlayerSilver;
		public int PlayerGold;
		public int FuelCount;
		/// <summary>
		/// DateTime ticks of the last fuel restore, written by RestoreFuel, AddFuel and SpendFuel.
		/// </summary>
		public long LastFuelRestore;
		public long PremiumEndTime;
		/// <summary>
		/// UTC ticks set by dataHasBeenUpdated on each money or experience change.
		/// </summary>
		public long LastActionTime;
		public int TimeWarningsCount;
		
		public int IdCurrentCar;
		public List<LeaderDataTrace> TraceLeaderData;
		public List<int> purchasedTraces;
		public List<TakenOffer> takenOffers;
		
		public int classicChestsNumber;
		public int premiumChestsNumber;
		public List<TrackUpgrade> tracksUpgrades;
		
		// Account Info
		public long PlayerNextUnixTime;
		public int PlayerDayCounter;
		public bool[] DailyRewardGetted;
		public bool[] CompletedQuests;
		public int IsTutorialComplete;
		/// <summary>
		/// GetCarById, IsCarPurchased and GetCarsNumber read the string-keyed CarsFixed, not this
		/// int-keyed dictionary.
		/// </summary>
		public Dictionary<int, CarData> Cars = new Dictionary<int, CarData>();
		public Dictionary<string,bool> UnlockedCars;
		public CampainProgress CarrerProgress;
        /// <summary>
        /// Created on first use by TryToAddBestResult or GetBestResult.
        /// </summary>
        public Dictionary<string, CarGameResults> BestResults;
        /// <summary>
        /// Part count per car key; created on first use by AddCarDetails.
        /// </summary>
        public Dictionary<string, int> CarDetails;
        public List<int> purchasedWeekendOffers;
        
       
        /// <summary>
        /// Runtime flag set by LevelUp; the NonSerialized attribute keeps it out of serialized
        /// data.
        /// </summary>
        [NonSerialized]
		public bool levelRewardFlag;

		/// <summary>
		/// UTC ticks read by GetInstallDate.
		/// </summary>
		public long installDate;
		public long NextQuestTime;
		public long NextChainTime;
		/// <summary>
		/// Keyed by GetCarKey strings; GetCarById returns null for any id missing here.
		/// </summary>
		public Dictionary<string, CarData> CarsFixed = new Dictionary<string, CarData>();
        public bool[] IsSeasonQuestComplete;
        public bool IsNoAds;


		
		public TournamentQuestData QuestData; 
		
		/// <summary>
		/// Returns "Player" when the stored name is null or empty.
		/// </summary>
		public string PlayerName
		{
			get
			{
				if (string.IsNullOrEmpty(_PlayerName))
					return "Player";
				else
					return _PlayerName;
			}
			set
			{
				_PlayerName = value;
			}
		}
		
		/// <summary>
		/// data base version will be changed
		/// </summary>
		public event Action onDataUpdated;
		
		/// <summary>
		/// Called from AddExp and AddMoney after they save.
		/// </summary>
		void dataHasBeenUpdated()
		{
			LastActionTime = DateTime.UtcNow.Ticks;
			if(onDataUpdated!=null) 
				onDataUpdated();
		}

		/// <summary>
		/// A null list counts as no offer purchased.
		/// </summary>
		public bool WeekendOfferPurchased(int id)
        {
            return purchasedWeekendOffers != null && purchasedWeekendOffers.Contains(id);
        }

        /// <summary>
        /// Adds the id even if it is already present; TriggerWeekendOffer checks
        /// WeekendOfferPurchased before calling this.
        /// </summary>
        public void PurchaseWeekendOffer(int id)
        {
	        if (purchasedWeekendOffers == null) purchasedWeekendOffers = new List<int>();
	        purchasedWeekendOffers.Add(id);
	        
	        JsonManager.Serialize();
        }

		public event Action<int> OnChangeFuelCount; 


		/// <summary>
		/// For example, id 5 gives "car_5".
		/// </summary>
		public static string GetCarKey(int id)
		{
			return "car_" + id;
		}

		
		public void TriggerWeekendOffer()
		{
			Debug.Log("Trigger weekend offer");
			if (OffersButtonsController.WeekendOfferData != null &&
			    !WeekendOfferPurchased(OffersButtonsController.WeekendOfferData.weekId))
			{
				// The purchase is recorded and saved before the rewards are granted, so each
				// weekId pays out once.
				PurchaseWeekendOffer(OffersButtonsController.WeekendOfferData.weekId);
				foreach (var reward in OffersButtonsController.WeekendOfferData.rewards)
					reward.TakeReward(MoneySource.Unknown);
			}
		}


		public CarData GetCarById(int id)
		{
			var name = GetCarKey(id);
			if (CarsFixed.ContainsKey(name))
			{
				return CarsFixed[name];
			}
			return null;
		}
		
		public LeaderDataTrace GetLeaderDataByTraceId(int traceId)
		{
			foreach (LeaderDataTrace leaderDataTrace in TraceLeaderData)
				if (leaderDataTrace.traceId == traceId)
					return leaderDataTrace;
			return null;
		}
			


		/// <summary>
		/// Повышение уровня опыта
		/// </summary>
		public void LevelUp()
		{
			// Levels is indexed by the new level number, so that entry must exist; AddExp only
			// calls this while PlayerLevel + 1 is below Levels.Count.
			PlayerLevel++;
			var rewards = GameData.Instance.GameDataBase.Levels[PlayerLevel].Reward;
			foreach (var reward in rewards)
				reward.TakeReward(MoneySource.LevelUp);
			
			levelRewardFlag = true; //используется для открытия попапа награды за уровень в главном меню

			SendAnalyticsLevelEvent();
		}

		public void SendAnalyticsLevelEvent()
		{
			var analytics = new Analytics_Level
			{
				playerLevel = this.PlayerLevel,
				installDate = GetInstallDate().ToShortDateString(),
				daysFromInstall = GetDaysFromInstall()
			};
			AnalyticsManager.Send(analytics);
		}
		
		public DateTime GetInstallDate()
		{
			return new DateTime(installDate, DateTimeKind.Utc);
		}
		
		public int GetDaysFromInstall()
		{
			// Counts the install day as day 1: 36 hours after install gives (int)1.5 + 1 = 2.
			return (int)(DateTime.UtcNow - GetInstallDate()).TotalDays + 1;
		}


        /// <summary>
        /// Прибавление опыта
        /// </summary>
        /// <param name="exp"></param>
        public void AddExp(int exp)
		{
			// At the last level no experience is added, but the data is still saved and
			// onDataUpdated still fires.
			if (PlayerLevel + 1 < GameData.Instance.GameDataBase.Levels.Count)
			{
				PlayerExp += exp;
				// ExpToLevel on the next level entry is the cost from the current level. Example:
				// level 1 with 80 exp, costs 100 and 150, adding 200 gives 280, then level 2 with
				// 180, then level 3 with 30.
				while (PlayerLevel + 1 < GameData.Instance.GameDataBase.Levels.Count && PlayerExp >= GameData.Instance.GameDataBase.Levels[PlayerLevel + 1].ExpToLevel)
				{
					PlayerExp -= GameData.Instance.GameDataBase.Levels[PlayerLevel + 1].ExpToLevel;
					LevelUp();
				}
			}
			
			JsonManager.Serialize();
			dataHasBeenUpdated();
		}


		/// <summary>
		/// Прибавление денег
		/// </summary>
		/// <param name="amount"></param>
		/// <param name="type"></param>
		public void AddMoney(int amount, MoneyType type, MoneySource source = MoneySource.Unknown)
		{
			// Other money types leave both balances unchanged but are still saved, notified and
			// sent to analytics.
			switch (type)
			{
				case MoneyType.Gold:
					PlayerGold = PlayerGold + amount;
					break;
				case MoneyType.InGame:
					PlayerSilver = PlayerSilver + amount;
					break;
			}
			
			JsonManager.Serialize();
			dataHasBeenUpdated();
			
			// When called from SpendMoney, amount is negative here.
			var analytics = new Analytics_Money
			{
				playerLevel = this.PlayerLevel,
				moneyCount = amount,
				moneyType = type.ToString(),
				source = source.ToString()
			};
			AnalyticsManager.Send(analytics);
		}

		
		/// <summary>
		/// Траты денег
		/// </summary>
		/// <param name="amount"></param>
		/// <param name="type"></param>
		public bool SpendMoney(int amount, MoneyType type, MoneySource source = MoneySource.Unknown)
		{
			// Returns false with no change and no sound when the balance is short; the buy sound
			// plays only after a successful charge.
			if (!CheckMoney(amount, type))
				return false;
			AddMoney(-amount, type, source);
			
			if (SoundSystem.Instance != null)
			{
				SoundSystem.Instance.AddClipAndPlay(SoundsEnum.BUY);
			}

			return true;
		}

		public bool SpendMoney(Price price, MoneySource source = MoneySource.Unknown)
		{
			if (!CheckMoney(price))
				return false;
			// Detail prices take parts of car MoneySubIndex through SpendDetails and send no money
			// analytics.
			if(price.MoneyType == MoneyType.Detail)
				SpendDetails(price.MoneySubIndex, price.PriceCount);
			else 
				AddMoney(-price.PriceCount, price.MoneyType, source);
			
			if (SoundSystem.Instance != null)
			{
				SoundSystem.Instance.AddClipAndPlay(SoundsEnum.BUY);
			}

			return true;
		}

		
		/// <summary>
		/// Проверка наличия денег
		/// </summary>
		/// <param name="amount"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public bool CheckMoney(Price price)
		{
			// With DebugPurchase on, every price passes, and the later subtraction can take a
			// balance below zero.
			if (GameManager.Instance.DebugPurchase)
				return true;
			
			switch (price.MoneyType)
			{
				case MoneyType.Gold:
					if (PlayerGold >= price.PriceCount)
						return true;
					return false;
				case MoneyType.InGame:
					if (PlayerSilver >= price.PriceCount)
						return true;
					return false;
				case MoneyType.Detail:
					if (GetDetailByCar(price.MoneySubIndex) >= price.PriceCount)
						return true;
					return false;
			}

			return false;
		}

		public bool CheckMoney(int amount, MoneyType type)
		{
			return CheckMoney(new Price { PriceCount = amount, MoneyType = type });
		}


		public TakenOffer GetOfferData(int id)
		{
			if (takenOffers == null)
				return null;
			
			foreach (var takenOffer in takenOffers)
			{
				if (takenOffer.id == id)
					return takenOffer;
			}

			return null;
		}
			
		/// <summary>
		/// An id already present keeps its first start time, and nothing is saved in that case.
		/// </summary>
		public void AddOfferData(int id, DateTime start)
		{
			if (takenOffers == null)
				takenOffers = new List<TakenOffer>();

			if (GetOfferData(id) != null)
				return;
			
			TakenOffer data = new TakenOffer();
			data.id = id;
			data.dateTicks = start.Ticks;
			takenOffers.Add(data);
			
			JsonManager.Serialize();
		}

		/// <summary>
		/// Only marks offers already added through AddOfferData; unknown ids are ignored and not
		/// saved.
		/// </summary>
		public void TakeOffer(int id)
		{
			if (takenOffers == null)
				takenOffers = new List<TakenOffer>();
			
			TakenOffer data = GetOfferData(id);
			if (data == null)
				return;
			
			data.taken = true;
			
			JsonManager.Serialize();
		}

		/// <summary>
		/// Not saved here; only the field and the rent info UI are updated.
		/// </summary>
		public void SetCurrentCarID(int id)
		{
			IdCurrentCar = id;
			RentInfoUI.UpdateInfo();
		}
		
		/// <summary>
		/// Counts CarsFixed entries whose RentType is not NONE.
		/// </summary>
		public int GetCarsNumber()
		{
			var number = 0;
			foreach (var pair in CarsFixed)
			{
				var car = pair.Value;
				if (car.RentType != RentType.NONE)
				{
					number++;
				}
			}

			return number;
		}
		
		/// <summary>
		/// пытается добавить гоночные очки
		/// </summary>
		/// <param name="gameResult"></param>
		/// <returns></returns>
		public bool TryToAddBestResult(GameResult gameResult)
		{
			// Returns true, and saves, only when the mode's score beats the stored one. Example:
			// bestDrift 1000 and a drift score of 1200 stores 1200 and returns true, while 900
			// returns false. For both time and drift modes, a higher score counts as better.
			if (BestResults == null)
				BestResults = new Dictionary<string, CarGameResults>();

			var name = GetCarKey(gameResult.carId);
			CarGameResults carGameResults = null;
			if (!BestResults.ContainsKey(name))
			{
				carGameResults = new CarGameResults(gameResult.carId, 0, 0, 0);
				BestResults.Add(name, carGameResults);
			}
			else
				carGameResults = BestResults[name];

			// A better combo is stored in memory even when the method returns false, and it is
			// saved by the next Serialize call.
			if (carGameResults.bestCombo < gameResult.combo)
				carGameResults.bestCombo = gameResult.combo;
			
			// Modes other than the six listed change only the combo and return false.
			switch (gameResult.mode)
			{
				case TypeGame.DRIFT:
				case TypeGame.BET_DRIFT:
				case TypeGame.BET_DRIFT_GOLD:
					if (carGameResults.bestDrift < gameResult.score)
					{
						carGameResults.bestDrift = gameResult.score;
						JsonManager.Serialize();
						return true;
					}
					break;
				case TypeGame.TIME:
				case TypeGame.BET_TIME:
				case TypeGame.BET_TIME_GOLD:
					if (carGameResults.bestTime < gameResult.score)
					{
						carGameResults.bestTime = gameResult.score;
						JsonManager.Serialize();
						return true;
					}
					break;
			}
			
			return false;
		}
		
		public CarGameResults GetBestResult(int carId)
		{
			// Creates an empty dictionary when none exists and returns null for that call.
			if (BestResults == null)
			{
				BestResults = new Dictionary<string, CarGameResults>();
				return null;
			}
			
			var name = GetCarKey(carId);
			if (BestResults.ContainsKey(name))
				return BestResults[name];
			return null;
		}


		public bool IsCarPurchased(int carId)
		{
			var car = GetCarById(carId);
			if (car == null)
				return false;
			return car.RentType != RentType.NONE;
		}


		/// <summary>
		/// Обновление количества топлива
		/// </summary>
		/// <param name="count"></param>
		public void RestoreFuel(int count, DateTime lastRestore)
		{
			// Adds fuel up to FuelData.MaxCount: fuel 8 plus 5 with a maximum of 10 gives 10.
			// LastFuelRestore takes the given time even when the cap cuts the addition.
			FuelCount = Mathf.Min(FuelCount + count, GameData.Instance.GameDataBase.FuelData.MaxCount);
			LastFuelRestore = lastRestore.Ticks;
			
			if (OnChangeFuelCount != null)
			{
				OnChangeFuelCount(FuelCount);
			}
			
			JsonManager.Serialize();
		}


		/// <summary>
		/// Увеличение количества топлива
		/// </summary>
		/// <param name="count"></param>
		public void AddFuel(int count, DateTime lastRestore)
		{
			// Same steps as RestoreFuel, including the cap and the overwrite of LastFuelRestore.
			FuelCount = Mathf.Min(FuelCount + count, GameData.Instance.GameDataBase.FuelData.MaxCount);
			LastFuelRestore = lastRestore.Ticks;
			
			if (OnChangeFuelCount != null)
			{
				OnChangeFuelCount(FuelCount);
			}
			
			JsonManager.Serialize();
		}


		/// <summary>
		/// Трата топлива
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
		public bool SpendFuel(int number)
		{
			// Fails with no change when fuel is short. The restore timer restarts only when
			// spending drops fuel from the maximum or above to below it: with a maximum of 10,
			// spending 1 from 10 stamps UTC now, while spending 1 from 7 leaves the timer
			// unchanged.
			if (FuelCount >= number)
			{
				if (FuelCount >= GameData.Instance.GameDataBase.FuelData.MaxCount
				    && FuelCount - number < GameData.Instance.GameDataBase.FuelData.MaxCount)
					LastFuelRestore = DateTime.UtcNow.Ticks;

				FuelCount -= number;
				if (OnChangeFuelCount != null)
				{
					OnChangeFuelCount(FuelCount);
				}
				
				JsonManager.Serialize();

				return true;
			}

			return false;
		}

		
		/// <summary>
		/// Builds the list once, with one entry per trace in GameDataBase.Traces at level 0 and
		/// bestPlace equal to the opponent count of that trace's first upgrade. Each trace
		/// therefore needs at least one upgrade, and traces added after the list exists get no
		/// entry.
		/// </summary>
		void checkForTrackUpgrades()
		{
			if (tracksUpgrades == null)
			{
				tracksUpgrades = new List<TrackUpgrade>();
				
				foreach (Trace trace in GameData.Instance.GameDataBase.Traces)
					tracksUpgrades.Add(new TrackUpgrade()
					{
						id = trace.Id,
						level = 0,
						bestPlace = trace.Upgrades[0].ProfilesOpponents.Length
					});
			}
		}

		/// <summary>
		/// Unknown track ids report level 0.
		/// </summary>
		public int getTrackLevel(int trackId)
		{
			checkForTrackUpgrades();
			
			foreach (TrackUpgrade trackUpgrade in tracksUpgrades)
			{
				if (trackUpgrade.id == trackId)
					return trackUpgrade.level;
			}

			return 0;
		}
		
		public bool isTrackUpgradable(int trackId)
		{
			var currentTrace = GameData.Instance.GameDataBase.GetTraceById(trackId);
				
			var level = getTrackLevel(trackId);

			// True while an upgrade exists past the current level: with 3 upgrades, level 1 gives
			// 3 > 2 (true) and level 2 gives false.
			return currentTrace.Upgrades.Length > level + 1;
		}
		
		/// <summary>
		/// The upgrade counts as opened once OpenTrackUpgrade has brought bestPlace down to 0;
		/// unknown ids give false.
		/// </summary>
		public bool isTrackUpgradeOpened(int trackId)
		{
			checkForTrackUpgrades();
			
			foreach (TrackUpgrade trackUpgrade in tracksUpgrades)
			{
				if (trackUpgrade.id == trackId)
					return trackUpgrade.bestPlace == 0;
			}

			return false;
		}
		
		public int getTrackBestResult(int trackId)
		{
			checkForTrackUpgrades();
			
			foreach (TrackUpgrade trackUpgrade in tracksUpgrades)
			{
				if (trackUpgrade.id == trackId)
					return trackUpgrade.bestPlace;
			}

			// For an id with no entry, the result is the list size minus one rather than a place
			// from that track.
			return tracksUpgrades.Count - 1;
		}
		
		
		public Price getTrackUpgradePrice(int trackId)
		{
			var currentTrace = GameData.Instance.GameDataBase.GetTraceById(trackId);
			var level = getTrackLevel(trackId);

			if (currentTrace.Upgrades.Length > level+1)
			{
				return currentTrace.Upgrades[level+1].Price;
			}
			return null;
		}

		
		/// <summary>
		/// Fails for an unknown id, at the top level, or when SpendMoney cannot charge the next
		/// upgrade's price.
		/// </summary>
		public bool upgradeTrack(int trackId)
		{
			checkForTrackUpgrades();
			
			foreach (TrackUpgrade trackUpgrade in tracksUpgrades)
			{
				if (trackUpgrade.id == trackId)
				{
					var trackLevel = trackUpgrade.level;
					var currTrack = GameData.Instance.GameDataBase.GetTraceById(trackId);
					if (isTrackUpgradable(trackId))
					{
						var price = currTrack.Upgrades[trackLevel + 1].Price;
						if (SpendMoney(price))
						{
							trackUpgrade.level++;
							// Resetting bestPlace to the new upgrade's opponent count means
							// OpenTrackUpgrade must again bring it to 0 before
							// isTrackUpgradeOpened reports true.
							trackUpgrade.bestPlace = currTrack.Upgrades[trackUpgrade.level].ProfilesOpponents.Length;
							
							JsonManager.Serialize();
							return true;
						}
						else
						{
							Debug.Log("not enough money");
						}
					}
					else
					{
						Debug.Log("track is not upgradable");
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// Keeps only the lowest place (bestPlace 3 and place 1 gives 1, while place 4 leaves 3),
		/// and the change is not saved here.
		/// </summary>
		public void OpenTrackUpgrade(int trackId, int place)
		{
			checkForTrackUpgrades();
			
			foreach (TrackUpgrade trackUpgrade in tracksUpgrades)
			{
				if (trackUpgrade.id == trackId && trackUpgrade.bestPlace > place)
				{
					trackUpgrade.bestPlace = place;
				}
			}
		}

		
		
		/// <summary>
		/// Получение количества сундуков
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public int GetChestsNumber(ChestType type)
		{
			switch (type)
			{
				case ChestType.General:
					return classicChestsNumber;
				case ChestType.Premium:
					return premiumChestsNumber;
			}
			return 0;
		}

		public void AddChests(ChestType type, int number)
		{
			switch (type)
			{
				case ChestType.General:
					classicChestsNumber += number;
					break;
				case ChestType.Premium:
					premiumChestsNumber += number;
					break;
			}
			
			JsonManager.Serialize();
		}
		
		/// <summary>
		/// Counts never go below zero, and the data is saved even when nothing changed.
		/// </summary>
		public void DecreaseChestsNumber(ChestType type)
		{
			switch (type)
			{
				case ChestType.General:
					if(classicChestsNumber > 0)
						classicChestsNumber--;
					break;
				case ChestType.Premium:
					if(premiumChestsNumber > 0)
						premiumChestsNumber--;
					break;
			}
			
			JsonManager.Serialize();
		}

		public int GetDetailByCar(int carId)
		{
			var name = GetCarKey(carId);
			if (CarDetails == null) return 0;
			if (!CarDetails.ContainsKey(name))
				return 0;

			return CarDetails[name];
		}
		
		public void AddCarDetails(int carId, int count)
		{
			var name = GetCarKey(carId);
			if (CarDetails == null)
				CarDetails = new Dictionary<string, int>();
			if (!CarDetails.ContainsKey(name))
				CarDetails.Add(name, 0);

			CarDetails[name] += count;
			
			JsonManager.Serialize();
		}
		
		/// <summary>
		/// Returns false when the car has no parts entry, even for a count of 0.
		/// </summary>
		public bool CheckDetailsCount(int carId, int count)
		{
			var name = GetCarKey(carId);
			if (CarDetails == null)
				return false;
			if (!CarDetails.ContainsKey(name))
				return false;

			return count <= CarDetails[name];
		}

		/// <summary>
		/// Subtracts with no balance check and indexes the entry directly, so the car's entry must
		/// already exist. SpendMoney(Price) checks the count through CheckMoney before calling
		/// this.
		/// </summary>
		public bool SpendDetails(int carId, int count)
		{
			var name = GetCarKey(carId);
			CarDetails[name] -= count;
			JsonManager.Serialize();
			return true;
		}
	}
}
