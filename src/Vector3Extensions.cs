/*
 * Extension helpers that return a new Vector3, Vector2 or Vector4 with one component replaced,
 * offset or scaled and the rest copied. Vector3 is a struct, so the receiver is never changed and
 * callers must use the returned value.
 */
using UnityEngine;

public static class Vector3Extensions
{   
    public static Vector3 getOnlyY(this Vector3 v)
    {
        return new Vector3(0, v.y, 0);
    }
    public static Vector3 getWithZ(this Vector3 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }
    public static Vector3 getWithY(this Vector3 v, float y)
    {
        return new Vector3(v.x, y, v.z);
    }
    public static Vector3 getWithX(this Vector3 v, float x)
    {
        return new Vector3(x, v.y, v.z);
    }
    /// <summary>
    /// Scales only x, so (2,3,4).mulX(0.5f) gives (1,3,4).
    /// </summary>
    public static Vector3 mulX(this Vector3 v, float x)
    {
        return new Vector3(v.x*x, v.y, v.z);
    }
    public static Vector3 addToZ(this Vector3 v, float z)
    {
        return new Vector3(v.x, v.y, v.z+z);
    }
    public static Vector3 addToY(this Vector3 v, float y)
    {
        return new Vector3(v.x, v.y+y, v.z);
    }
    public static Vector3 addToX(this Vector3 v, float x)
    {
        return new Vector3(v.x+x, v.y, v.z);
    }
    /// <summary>
    /// Drops z, so (1,2,3) becomes (1,2).
    /// </summary>
    public static Vector2 toVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }
    /// <summary>
    /// w takes defValue, which is 0 when omitted.
    /// </summary>
    public static Vector4 toVector4(this Vector3 v, float defValue = 0)
    {
        return new Vector4(v.x, v.y, v.z, defValue);
    }
}
