/*
 * A component whose only data is the public integer list LevelsMaxXp.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutSerializeData : MonoBehaviour
{
    public List<int> LevelsMaxXp;

    public OutSerializeData()
    {
    }
}
