using UnityEngine;

/// <summary>
/// Holds the interface of the components that make hidden renderer objects of their own.
/// </summary>
public static class DestroyWhenNoLongerUsed
{
    public interface User
    {
        /// <summary>
        /// Whether the object is one this component made and still uses.
        /// </summary>
        bool IsUsing(GameObject go);
    }
}
