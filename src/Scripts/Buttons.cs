/*
 * Switches the current car to the next or previous car among profile cars whose RentType is not
 * NONE. It walks those cars in the dictionary's enumeration order and wraps around at both ends.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class Buttons : MonoBehaviour
{
    public static void ChoiseItem(int carId)
    {
        Singleton<GameManager>.Instance.SwitchCar(ProfileData.Instance.PlayerData.IdCurrentCar, carId);
    }

    public void ChoiseCar(string type)
    {
        Dictionary<string, CarData> fixedCars = ProfileData.Instance.PlayerData.CarsFixed.Where(n => n.Value.RentType != RentType.NONE).ToDictionary(o => o.Key, o => o.Value);
        int FixedCount = fixedCars.Count();
        List<string> keys = new List<string>();
        foreach (var carId in fixedCars)
        {
            keys.Add(carId.Key);
        }

        int inc = 0;
        int currentIndex = 0;
        Automobile currentCar = ProfileData.CurrentAuto;
        // If the current car is not in the list, currentIndex stays 0, so FORWARD picks the second
        // car and PREV the last.
        foreach (var key in keys)
        {
            if (currentCar.Id == fixedCars[key].carId)
            {
                currentIndex = inc;
                break;
            }
            inc++;
        }

        switch (type)
        {
            case "FORWARD":
                // With 3 cars and the current car at index 2, FORWARD wraps to index 0, and PREV
                // from index 0 goes to index 2.
                ChoiseItem(currentIndex < FixedCount - 1 ? fixedCars[keys[currentIndex + 1]].carId : fixedCars[keys[0]].carId);
                break;
            case "PREV":
                ChoiseItem(currentIndex > 0 ? fixedCars[keys[currentIndex - 1]].carId : fixedCars[keys[FixedCount - 1]].carId);
                break;
        }
    }
}
