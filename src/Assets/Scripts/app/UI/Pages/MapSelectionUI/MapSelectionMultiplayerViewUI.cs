/*
 * Forwards mode-selection clicks to the MapSelectionUI on this object or a parent, found once in
 * Awake.
 */
using UnityEngine;

public class MapSelectionMultiplayerViewUI : MonoBehaviour
{
    private MapSelectionUI mapSelection;

    private void Awake()
    {
        mapSelection = GetComponentInParent<MapSelectionUI>();
    }

    public void onClick_selectMode(int id)
    {
        mapSelection.onClick_selectMode(id);
    }
}
