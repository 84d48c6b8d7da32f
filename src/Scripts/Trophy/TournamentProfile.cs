/*
 * Unity component that holds one integer tournament score and has no logic of its own.
 */
using UnityEngine;

public class TournamentProfile : MonoBehaviour
{
    public int TournamentScore;
}
