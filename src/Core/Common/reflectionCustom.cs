using UnityEngine;

/// <summary>
/// Holds only a texture array, assigned in the Inspector.
/// </summary>
public class reflectionCustom : MonoBehaviour
{
    public Texture[] CubeMaps;
}
