/*
 * Serializable outcome of one race (track, mode, score, car, car rating and combo);
 * PlayerData.TryToAddBestResult reads its car id, mode, score and combo.
 */
using System;

[Serializable]
public class GameResult
{
    public int trackId;
    public TypeGame mode;
    public int score;
    public int carId;
    public float carRating;
    public int combo;

    public GameResult(int trackId, TypeGame mode, int score, int carId, float carRating, int combo)
    {
        this.combo = combo;
        this.trackId = trackId;
        this.mode = mode;
        this.score = score;
        this.carId = carId;
        this.carRating = carRating;
    }
}
