/*
 * Serializable per-car record of best drift score, best time score and best combo, which
 * PlayerData stores in BestResults under the car's GetCarKey string.
 */
using System;

[Serializable]
public class CarGameResults
{
    public int carId;
    public int bestDrift;
    public int bestTime;
    public int bestCombo;

    public CarGameResults(int carId, int bestDrift, int bestTime, int bestCombo)
    {
        this.carId = carId;
        this.bestDrift = bestDrift;
        this.bestTime = bestTime;
        this.bestCombo = bestCombo;
    }
}
