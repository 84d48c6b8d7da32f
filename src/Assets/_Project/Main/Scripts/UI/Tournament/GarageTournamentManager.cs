/*
 * Switches between tournament and garage lighting through a static call that uses the most
 * recently awakened instance. Before any Awake the call does nothing, and any light object left
 * unassigned is skipped.
 */
using UnityEngine;

public class GarageTournamentManager : MonoBehaviour
{


    [SerializeField]
    GameObject tournamentLight;
    [SerializeField]
    GameObject garageLight;

    static GarageTournamentManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public static void SwitchLight(bool tournament)
    {
        if (Instance == null)
            return;

        if (Instance.tournamentLight != null)
            Instance.tournamentLight.SetActive(tournament);

        if (Instance.garageLight != null)
            Instance.garageLight.SetActive(!tournament);
    }
}
