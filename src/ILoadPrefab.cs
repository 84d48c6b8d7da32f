using UnityEngine;

public interface ILoadPrefab
{
    /// <summary>
    /// Returns the GameObject for the given path.
    /// </summary>
    GameObject LoadedObject(string path);
}
