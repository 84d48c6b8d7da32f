/*
 * Holds two public integer fields, storeIndexColor and storeIndexCar, with no behaviour.
 */
using UnityEngine;

public class StoreSystem : MonoBehaviour
{
    public int storeIndexColor;
    public int storeIndexCar;
}
