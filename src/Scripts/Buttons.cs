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
        int val = 0;
        Automobile currentCar = ProfileData.CurrentAuto;
        foreach (var key in keys)
        {
            if (currentCar.Id == fixedCars[key].carId)
            {
                val = inc;
                break;
            }
            inc++;
        }

        switch (type)
        {
            case "FORWARD":
                ChoiseItem(val < FixedCount - 1 ? fixedCars[keys[val + 1]].carId : fixedCars[keys[0]].carId);
                break;
            case "PREV":
                ChoiseItem(val > 0 ? fixedCars[keys[val - 1]].carId : fixedCars[keys[FixedCount - 1]].carId);
                break;
        }
    }
}
