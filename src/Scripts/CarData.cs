/*
 * Holds one owned car's saved state on top of its rent status: paint, tuning and sticker choices,
 * per-part upgrade levels, current performance stats and any running timed upgrades. The stats
 * start as copies of the catalogue Automobile found by carId. AddUpgrade starts a timer for the
 * next level of a part, and UpdateUpgradeTimers applies that level once the timer is due or has
 * been paid off through SkipUpgradeTimer. Each timer is registered with UpgrateTimersManager when
 * it is created and again when a saved profile is loaded, and it is removed there when applied.
 * Stars is derived from the catalogue plus the installed levels and is cached.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

[System.Serializable]
public class CarData : RentData {
    /// <summary>
    /// Catalogue key used by every GetCarById lookup in this class, while Id holds the catalogue
    /// NameId string.
    /// </summary>
    public int carId;
    public string Id;
    public int ToneColorIndex;
    public int ColorBodyIndex;
    public int[] TuningIndex;
    public int[] DiskAndColorIndex;
    public int[] StickerIndex;

    /// <summary>
    /// Number of installed levels per part, starting at 0. Each also indexes the next UpgradeDetail
    /// in the matching catalogue list, so a value equal to that list's Count means the part is
    /// fully upgraded.
    /// </summary>
    public int IndexLevelMotor;
    public int IndexLevelSuspension;
    public int IndexLevelWheels;
    public int IndexLevelMass;
    public int IndexLevelTurbo;

    /// <summary>
    /// Running upgrades keyed by part, at most one per part. It stays null until the first
    /// AddUpgrade, and entries are removed as their timers are applied.
    /// </summary>
    public Dictionary<TypeDetail, UpgradeTimer> UpgradeTimers;

    /// <summary>
    /// Live stats, copied from the catalogue car in the constructor and increased by each applied
    /// upgrade's detail values.
    /// </summary>
    public float Acseleration;
    public float MaxSpeed;
    public float Clutch;
    public float Mass;

    /// <summary>
    /// Set when an upgrade is applied, so that the next Stars read recomputes. Both Stars fields
    /// are left out of JSON, so the rating is rebuilt after loading.
    /// </summary>
    [JsonIgnore]
    public bool _StarsDirty;
    [JsonIgnore]
    float _Stars;

    /// <summary>
    /// One flag per catalogue color and disk. Index 0 of each starts purchased, so the default
    /// paint and disk are owned from the start.
    /// </summary>
    public bool[] IsColorPurchased;
    public bool[] IsDiskPurchased;

    /// <summary>
    /// Fills fields only when carId exists in the catalogue. For an unknown id, the object keeps
    /// default values and null arrays.
    /// </summary>
    public CarData(int carId, RentType rentType, int value = 0) : base(rentType, value) {
        Automobile auto = GameData.Instance.GameDataBase.GetCarById(carId);
        if (auto != null) {
            this.carId = carId;
            Id = auto.NameId;
            DiskAndColorIndex = new int[2];
            StickerIndex = new int[3];
            ToneColorIndex = 0;
            TuningIndex = new int[3];
            IndexLevelMotor = 0;
            IndexLevelSuspension = 0;
            IndexLevelWheels = 0;
            IndexLevelMass = 0;
            IndexLevelTurbo = 0;
            Acseleration = auto.Acseleration;
            MaxSpeed = auto.MaxSpeed;
            Clutch = auto.Clutch;
            Mass = auto.mass;

            IsColorPurchased = new bool[auto.Colors.Length];
            IsColorPurchased[0] = true;

            IsDiskPurchased = new bool[auto.Disks.Length];
            IsDiskPurchased[0] = true;

            new RentData(rentType, 0);
            if (UpgradeTimers != null)
                foreach (var upgradeTimer in UpgradeTimers) {
                    UpgrateTimersManager.AddTimer(upgradeTimer.Value);
                }
        }
    }

    [JsonIgnore]
    public float Stars {
        get {
            if (_Stars == 0 || _StarsDirty) {
                Automobile auto = GameData.Instance.GameDataBase.GetCarById(carId);
                _Stars = auto.Stars;
                for (int i = 0; i < IndexLevelMotor; i++) {
                    _Stars += auto.Motor[i].Stars;
                }
                for (int i = 0; i < IndexLevelSuspension; i++) {
                    _Stars += auto.Suspension[i].Stars;
                }
                for (int i = 0; i < IndexLevelWheels; i++) {
                    _Stars += auto.Wheels[i].Stars;
                }
                for (int i = 0; i < IndexLevelMass; i++) {
                    _Stars += auto.Mass[i].Stars;
                }
                for (int i = 0; i < IndexLevelTurbo; i++) {
                    _Stars += auto.Turbo[i].Stars;
                }
                _Stars = (float)System.Math.Round(_Stars, 2);
            }
            var premStars = PremiumController.IsActive ? GameData.Instance.GameDataBase.PremiumCarRatingBonus : 0;
            return _Stars + premStars;
        }
    }

    /// <summary>
    /// Only rewrites carId; all other saved fields stay as they are.
    /// </summary>
    public void MigrateFromIndexes(int id) {
        carId = id;
    }

    /// <summary>
    /// Raises a part's level to at least detailUpgrade and never lowers it. It changes no stats and
    /// does not set _StarsDirty. Unlisted types are ignored.
    /// </summary>
    public void ForceUpgrade(TypeDetail type, int detailUpgrade) {
        switch (type) {
            case TypeDetail.Mass:
                IndexLevelMass = Mathf.Max(detailUpgrade, IndexLevelMass);
                break;
            case TypeDetail.Motor:
                IndexLevelMotor = Mathf.Max(detailUpgrade, IndexLevelMotor);
                break;
            case TypeDetail.Suspension:
                IndexLevelSuspension = Mathf.Max(detailUpgrade, IndexLevelSuspension);
                break;
            case TypeDetail.Turbo:
                IndexLevelTurbo = Mathf.Max(detailUpgrade, IndexLevelTurbo);
                break;
            case TypeDetail.Wheels:
                IndexLevelWheels = Mathf.Max(detailUpgrade, IndexLevelWheels);
                break;
        }
    }


    /// <summary>
    /// Returns the catalogue detail at the current level, which is the next one to install. With
    /// three Motor entries, levels 0 to 2 give Motor[0] to Motor[2], and level 3 gives null; an
    /// unlisted type also gives null.
    /// </summary>
    public UpgradeDetail GetDeatilByType(TypeDetail type) {
        Automobile auto = GameData.Instance.GameDataBase.GetCarById(carId);
        switch (type) {
            case TypeDetail.Mass:
                if (auto.Mass.Count > IndexLevelMass) {
                    return auto.Mass[IndexLevelMass];
                }
                break;
            case TypeDetail.Motor:
                if (auto.Motor.Count > IndexLevelMotor) {
                    return auto.Motor[IndexLevelMotor];
                }
                break;
            case TypeDetail.Suspension:
                if (auto.Suspension.Count > IndexLevelSuspension) {
                    return auto.Suspension[IndexLevelSuspension];
                }
                break;
            case TypeDetail.Turbo:
                if (auto.Turbo.Count > IndexLevelTurbo) {
                    return auto.Turbo[IndexLevelTurbo];
                }
                break;
            case TypeDetail.Wheels:
                if (auto.Wheels.Count > IndexLevelWheels) {
                    return auto.Wheels[IndexLevelWheels];
                }
                break;
        }
        return null;
    }

    public int GetDetailLevel(TypeDetail type) {
        switch (type) {
            case TypeDetail.Mass:
                return IndexLevelMass;
            case TypeDetail.Motor:
                return IndexLevelMotor;
            case TypeDetail.Suspension:
                return IndexLevelSuspension;
            case TypeDetail.Turbo:
                return IndexLevelTurbo;
            case TypeDetail.Wheels:
                return IndexLevelWheels;
        }
        return 0;
    }

    /// <summary>
    /// Runs after JSON loading. Loaded timers never pass through AddUpgrade, so they are registered
    /// with UpgrateTimersManager here.
    /// </summary>
    [OnDeserialized]
    void onDeserialized(StreamingContext ctx) {
        if (UpgradeTimers != null)
            foreach (var upgradeTimer in UpgradeTimers) {
                UpgrateTimersManager.AddTimer(upgradeTimer.Value);
            }
    }

    public bool UpgradeIsRunning(TypeDetail detailType) {
        if (UpgradeTimers == null) return false;
        return UpgradeTimers.ContainsKey(detailType);
    }

    /// <summary>
    /// Returns the UTC ticks at which the upgrade is due, or 0 when no timer runs for that part.
    /// </summary>
    public long GetUpgradeEndTicks(TypeDetail detailType) {
        if (UpgradeTimers == null) return 0L;
        if (!UpgradeTimers.ContainsKey(detailType)) return 0L;
        return UpgradeTimers[detailType].upgradeTimeTicks;
    }

    /// <summary>
    /// Returns the skip price captured from the detail when the upgrade began, or 0 when no upgrade
    /// runs.
    /// </summary>
    public int GetUpgradeSkipPrice(TypeDetail detailType) {
        if (UpgradeTimers == null) return 0;
        if (!UpgradeTimers.ContainsKey(detailType)) return 0;
        return UpgradeTimers[detailType].skipPrice.PriceCount;
    }

    /// <summary>
    /// A second request for a part that already has a timer is ignored. Duration and skip price
    /// come from the detail at the current level.
    /// </summary>
    public void AddUpgrade(TypeDetail detailType) {
        if (UpgradeTimers == null) UpgradeTimers = new Dictionary<TypeDetail, UpgradeTimer>();
        if (UpgradeTimers.ContainsKey(detailType)) return;

        UpgradeDetail upgradeDetail = GetDeatilByType(detailType);
        UpgradeTimer timer = new UpgradeTimer(detailType, upgradeDetail.SecondsBeforeUpgrade, upgradeDetail.SkipPrice);
        UpgradeTimers.Add(detailType, timer);
        UpgrateTimersManager.AddTimer(timer);
    }

    public void UpdateUpgradeTimers() {
        if (UpgradeTimers == null) return;

        // The keys are copied because entries are removed from the dictionary inside the loop.
        var keys = new List<TypeDetail>(UpgradeTimers.Keys);
        foreach (var key in keys) {
            UpgradeTimer timer = UpgradeTimers[key];
            if (timer.update()) {
                // This is read before the level is incremented below, because GetDeatilByType
                // returns the detail at the current level, which is the one just finished.
                UpgradeDetail deatil = GetDeatilByType(key);
                Acseleration += deatil.Accelerate;
                MaxSpeed += deatil.MaxSpeed;
                Clutch += deatil.Suspension;
                Mass += deatil.Mass;
                // The achievement receives the part's new level, for example 1 after the first
                // motor upgrade.
                switch (key) {
                    case TypeDetail.Motor:
                        IndexLevelMotor++;
                        AchivementsController.TriggerCarUpgrade(IndexLevelMotor);
                        break;
                    case TypeDetail.Suspension:
                        IndexLevelSuspension++;
                        AchivementsController.TriggerCarUpgrade(IndexLevelSuspension);
                        break;
                    case TypeDetail.Wheels:
                        IndexLevelWheels++;
                        AchivementsController.TriggerCarUpgrade(IndexLevelWheels);
                        break;
                    case TypeDetail.Mass:
                        IndexLevelMass++;
                        AchivementsController.TriggerCarUpgrade(IndexLevelMass);
                        break;
                    case TypeDetail.Turbo:
                        IndexLevelTurbo++;
                        AchivementsController.TriggerCarUpgrade(IndexLevelTurbo);
                        break;
                }
                _StarsDirty = true;
                UpgrateTimersManager.RemoveTimer(UpgradeTimers[key]);
                UpgradeTimers.Remove(key);

                // Saves once per applied upgrade, so several timers finishing in one call save
                // several times.
                JsonManager.Serialize(true);
            }
        }
    }

    /// <summary>
    /// Only attempts the payment. The level itself is applied by the next UpdateUpgradeTimers,
    /// which then sees the timer as activated.
    /// </summary>
    public void SkipUpgradeTimer(TypeDetail detailType) {
        if (UpgradeTimers == null) return;
        if (!UpgradeTimers.ContainsKey(detailType)) return;

        UpgradeTimer timer = UpgradeTimers[detailType];
        timer.skip();
    }
}

/// <summary>
/// Countdown for one part upgrade. upgradeTimeTicks is the saved UTC due time; upgradeDateTime and
/// activated are not saved, and both constructors rebuild the due date from the ticks.
/// </summary>
[System.Serializable]
public class UpgradeTimer {
    public TypeDetail detailType;
    public long upgradeTimeTicks;
    public Price skipPrice;
    [JsonIgnore]
    System.DateTime upgradeDateTime;

    [JsonIgnore]
    public bool activated;

    public UpgradeTimer(TypeDetail detailType, int secondsBeforeUpdate, Price skipPrice) {
        this.detailType = detailType;
        upgradeTimeTicks = System.DateTime.UtcNow.AddSeconds(secondsBeforeUpdate).Ticks;
        this.skipPrice = skipPrice;
        upgradeDateTime = new System.DateTime(upgradeTimeTicks, System.DateTimeKind.Utc);
    }

    /// <summary>
    /// Json.NET uses this constructor to restore a timer from its saved due ticks instead of
    /// restarting the countdown.
    /// </summary>
    [JsonConstructor]
    public UpgradeTimer(TypeDetail detailType, long upgradeTimeTicks, Price skipPrice) {
        this.detailType = detailType;
        this.upgradeTimeTicks = upgradeTimeTicks;
        this.skipPrice = skipPrice;
        upgradeDateTime = new System.DateTime(upgradeTimeTicks, System.DateTimeKind.Utc);
    }

    /// <summary>
    /// Charges only while the timer is neither activated nor due, and both the money check and the
    /// spend must succeed before activated is set. Returns false when the timer has already
    /// finished or the payment failed.
    /// </summary>
    public bool skip() {
        if (!activated && !checkTime())
            if (Singleton<GameManager>.Instance.CheckMoney(skipPrice.PriceCount, skipPrice.MoneyType, true) && ProfileData.Instance.PlayerData.SpendMoney(skipPrice.PriceCount, skipPrice.MoneyType, MoneySource.SkipUpgrade)) {
                activated = true;
                return true;
            }
        return false;
    }

    /// <summary>
    /// Returns true once the due time has passed or after a paid skip. It sets activated, so later
    /// calls keep returning true.
    /// </summary>
    public bool update() {
        if (!activated) {
            if (checkTime()) {
                activated = true;
                return true;
            }
        } else {
            return true;
        }
        return false;
    }

    public bool checkTime() {
        // Compare gives zero or less when the due time is now or already past.
        int compareTo = System.DateTime.Compare(upgradeDateTime, System.DateTime.UtcNow);
        return compareTo <= 0 || activated;
    }
}
