using UnityEngine;

/// <summary>
/// Empty component type; QuestManager only holds a field of it.
/// </summary>
public class PanelPurchase : MonoBehaviour
{
}
