/*
 * Puts the player's car under this object: Start falls back to the profile's current car when
 * GameManager has no spawn prefab, then SpawnCurrentCar replaces any earlier car and refreshes
 * input, stats and best results.
 */
using UnityEngine;

public class Spawn : MonoBehaviour
{
    private GameObject currentCar;

    private void Start()
    {
        if (GameManager.Instance.CurrentSpawnCarPrefab == null)
            GameManager.Instance.SetInitCar(ProfileData.Instance.PlayerData.IdCurrentCar);
        SpawnCurrentCar(GameManager.Instance.CurrentSpawnCarPrefab);
    }

    public void SpawnCurrentCar(GameObject carPrefab)
    {
        if (currentCar != null)
            Destroy(currentCar);
        currentCar = Instantiate(carPrefab, transform);
        GameManager.Instance.CurrentCar = currentCar.GetComponent<Car>();
        if (InputScaner.Instance != null)
            InputScaner.Instance.Initialize(currentCar.transform);
        UI.StatsBar.UpdateCar(GameManager.Instance.CurrentCar.CarId);
        BestResultsUI.UpdateUI();
    }
}
