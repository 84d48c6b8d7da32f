/*
 * Destroys the assigned Transform's GameObject when ClosePrefabPanelDel is called.
 */
using UnityEngine;
using UnityEngine.UI;
public class ClosePrefabPanel : MonoBehaviour
{
    public Transform deleteThisPrefab;

    public void ClosePrefabPanelDel()
    {
        Destroy(deleteThisPrefab.gameObject);
    }
}
