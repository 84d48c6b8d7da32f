/*
 * Sets a game object's layer and, unless includeChildren is false, every descendant's layer too,
 * inactive ones included, because GetComponentsInChildren is called with true.
 */
using UnityEngine;

public static class GameObjectExtension 
{
    public static void SetLayer(this GameObject parent, int layer, bool includeChildren = true)
    {
        parent.layer = layer;

        if (includeChildren)
        {
            foreach (Transform t in parent.transform.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
            }
        }
    }
}
