/*
 * Stores the player profile as JSON in PlayerPrefs under "ProfileDataV2" and loads the static game
 * and tournament databases from Resources text assets. Deserialize first migrates an old
 * "ProfileData" entry, whose cars are a list, to the V2 form keyed by car. It then loads V2 into
 * ProfileData and finally passes the caller's callback to FirebaseController. Serialize increases
 * the profile version on each save and can also push the profile to the server.
 */
using System;
using System.Collections.Generic;
using DataBase;
using Newtonsoft.Json;
using UnityEngine;

public class JsonManager : MonoBehaviour
{
    /// <summary>
    /// Stays false until DeserializeGameData has installed the game database. Being static, it
    /// persists across scenes.
    /// </summary>
    public static bool LoadedData = false;

    public static void Serialize(bool saveToServer=true)
    {
        Debug.LogWarning("Serialize");
        // A missing or empty car dictionary means the profile is not ready. Nothing is written and
        // the version is not increased.
        if (ProfileData.Instance.PlayerData.CarsFixed == null || ProfileData.Instance.PlayerData.CarsFixed.Count == 0)
        {
            Debug.LogWarning("данные не готовы");
            return;
        }

        // The version is increased before serialising, so both the stored JSON and the server copy
        // carry the new number.
        ProfileData.Instance.PlayerData.version++;
        
        string json = JsonConvert.SerializeObject(ProfileData.Instance.PlayerData);
        Debug.Log(json);
        PlayerPrefs.SetString("ProfileDataV2", json);

        if (saveToServer)
        {
            FirebaseController.WaitAndSaveProfileData(ProfileData.Instance.PlayerData);
        }
    }

    public static void Deserialize(Action<PlayerData> onLoadProfileData)
    {
        Debug.Log("JSON MANAGER: deserialize");
        // Runs only when V1 exists and V2 does not. Because the V1 key is deleted at the end, the
        // migration happens once.
        if (PlayerPrefs.HasKey("ProfileData") && !PlayerPrefs.HasKey("ProfileDataV2")) // миграция с v1 на v2
        {
            Debug.LogWarning("Start with Profile data V1");
            string json = PlayerPrefs.GetString("ProfileData");
            Debug.Log(json);
            var tempData = JsonConvert.DeserializeObject<PlayerData>(json);


            // A current car id of 0 is replaced with 1.
            if (tempData != null && tempData.IdCurrentCar == 0)
            {
                tempData.IdCurrentCar = 1;
            }

            if (tempData.Cars.Count == 0)
            {
                Debug.Log("tempData.Cars.Count == 0");
            }

            var fixedCars = new Dictionary<string, CarData>();
            // Each V1 car is migrated with its 1-based position (i + 1), and its resulting carId
            // becomes the dictionary key; on a duplicate key the first car is kept. The last car
            // in the list with rent type FULL or NONE ends up as the current car.
            for (int i = 0; i < tempData.Cars.Count; i++)
            {
                var car = tempData.Cars[i];
                if (car != null)
                {
                    car.MigrateFromIndexes(i + 1); // идишники в джсоне раньше начинались с 1
                    if (!fixedCars.ContainsKey(PlayerData.GetCarKey(car.carId)))
                        fixedCars.Add(PlayerData.GetCarKey(car.carId), car);
                    if (car.RentType == RentType.FULL || car.RentType == RentType.NONE ) // если машина раньше была куплена не в аренду - поменять текущую
                    {
                        tempData.SetCurrentCarID(car.carId);
                        Debug.Log($"Migration: current car id = {tempData.IdCurrentCar}");
                    }

                }
                else
                {
                    Debug.LogError($"Migration: car is null");
                }
            }

            // Cars is dropped so that only CarsFixed holds the cars after migration.
            tempData.Cars = null;
            tempData.CarsFixed = fixedCars;

            // добавим 2000 x (level + 1)^2 + 3000, на случай когда выпш уже привысили уровень, но денюг не получили
            tempData.PlayerSilver += 2000 * (int)Mathf.Pow(tempData.PlayerLevel + 1, 2) + 3000;
            
            // Worked numbers for the silver added above: level 0 gives 2000 × 1 + 3000 = 5000, and
            // level 4 gives 2000 × 25 + 3000 = 53000.
            Debug.LogWarning("YOUR PROFILE DATA IS UPDATED FROM V1 TO V2");
            ProfileData.Instance.PlayerData = tempData;
            
            // Serialize returns without saving when CarsFixed is empty, which is why the check
            // below may write the JSON itself.
            Serialize(false); // сериализация в новом формате данных, без заливки на сервер
            if (!PlayerPrefs.HasKey("ProfileDataV2")) // без машин Serialize профиль не сохраняет - сохраним его здесь
            {
                tempData.version++;
                PlayerPrefs.SetString("ProfileDataV2", JsonConvert.SerializeObject(tempData));
            }
            // The V1 key is removed only after V2 has been written.
            PlayerPrefs.DeleteKey("ProfileData");
        }

        // Also runs right after a migration, reloading the V2 JSON that was just written.
        if (PlayerPrefs.HasKey("ProfileDataV2")) //Если профиль был когда-то не новый
        {
            Debug.LogWarning("Start with Profile data V2");
            string json = PlayerPrefs.GetString("ProfileDataV2");
            Debug.Log(json);

            var tempData = JsonConvert.DeserializeObject<PlayerData>(json);
            if (tempData.CarsFixed.Count == 0)
            {
                Debug.Log("tempData.Cars.Count == 0");
            }

            ProfileData.Instance.PlayerData = tempData;
        }

        // Always runs, even when no local profile exists.
        FirebaseController.LoadProfileData(onLoadProfileData);
    }



    /// <summary>
    /// Reads the "DB/GameData" text asset. A database with zero cars is only logged; LoadedData is
    /// set in either case.
    /// </summary>
    public static void DeserializeGameData()
    {
        string json = (Resources.Load("DB/GameData") as TextAsset).text;
        Debug.Log("GameData: " + json);
        GameDataBase tempGD = JsonConvert.DeserializeObject<GameDataBase>(json);
        if (tempGD.AutomobileNumber() == 0)
        {
            Debug.Log("Automobile == 0 /JsonManager");
        }
        GameData.Instance.GameDataBase = tempGD;
        LoadedData = true;
    }

    /// <summary>
    /// Fills TournamentManager's DB from the "DB/tourData" text asset.
    /// </summary>
    public static void DeserializeTournamentData()
    {
        string json = (Resources.Load("DB/tourData") as TextAsset).text;
        Debug.Log("GameData: " + json);
        TournamentManager.Instance.DB = JsonConvert.DeserializeObject<TempTournamentDB>(json);
        

    }
    
}
