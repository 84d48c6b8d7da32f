/*
 * Holds references to silver and gold panels, and its Unity callbacks are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class RightMoneyBar : MonoBehaviour
{
    public Transform SilverPanel;
    public Transform GoldPanel;

    void OnEnable()
    {	
    }

    void Update()
    {
    }
}
