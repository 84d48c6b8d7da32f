using System;
using UnityEngine;

/// <summary>
/// Plain float fields with implicit conversions, so it can stand in for Vector3 in serialized data.
/// </summary>
[Serializable]
public struct SerializableVector3
{
    /// <summary>
    /// x component of the vector.
    /// </summary>
    public float x;
    /// <summary>
    /// y component of the vector.
    /// </summary>
    public float y;
    /// <summary>
    /// z component of the vector.
    /// </summary>
    public float z;
	
    public SerializableVector3(float rX, float rY, float rZ) {
        x = rX;
        y = rY;
        z = rZ;
    }

    public override string ToString() {
        return String.Format("[{0}, {1}, {2}]", x, y, z);
    }

    public static implicit operator Vector3(SerializableVector3 rValue) {
        return new Vector3(rValue.x, rValue.y, rValue.z);
    }

    public static implicit operator SerializableVector3(Vector3 rValue) {
        return new SerializableVector3(rValue.x, rValue.y, rValue.z);
    }

}

[Serializable]
public struct SerializableVector2
{
    /// <summary>
    /// x component of the vector.
    /// </summary>
    public float x;
    /// <summary>
    /// y component of the vector.
    /// </summary>
    public float y;

    public SerializableVector2(float rX, float rY) {
        x = rX;
        y = rY;
    }

    public override string ToString() {
        return String.Format("[{0}, {1}]", x, y);
    }

    public static implicit operator Vector2(SerializableVector2 rValue) {
        return new Vector2(rValue.x, rValue.y);
    }

    public static implicit operator SerializableVector2(Vector2 rValue) {
        return new SerializableVector2(rValue.x, rValue.y);
    }
    
    /// <summary>
    /// Vector2's y becomes world z and height is 0, so (3, 9) turns into (3, 0, 9).
    /// </summary>
    public static implicit operator Vector3(SerializableVector2 rValue) {
        return new Vector3(rValue.x, 0, rValue.y);
    }

    /// <summary>
    /// Drops y: (3, 7, 9) becomes (3, 9), which is how track positions are stored.
    /// </summary>
    public static implicit operator SerializableVector2(Vector3 rValue) {
        return new SerializableVector2(rValue.x, rValue.z);
    }
}
