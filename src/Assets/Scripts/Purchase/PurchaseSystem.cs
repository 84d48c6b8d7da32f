/*
 * Holds two inspector-assigned GameObject references and an empty Init method.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using Random = UnityEngine.Random;


public class PurchaseSystem : MonoBehaviour
{

    public GameObject LabelShowCase;
    public GameObject LabelPriceList;


    void Init()
    {

    }
}
