/*
 * Pairs a panel object with an ID that EditorUpdate resets to the object's name whenever one is
 * assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomPanel
{
    public string ID;
    public GameObject ObjectPanel;

    public void EditorUpdate()
    {
        if (!ObjectPanel)
            return;

        if (ID == ObjectPanel.name)
            return;

        ID = ObjectPanel.name;
    }
}
