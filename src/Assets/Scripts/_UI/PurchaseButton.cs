using UnityEngine;

public class PurchaseButton : MonoBehaviour
{
}
