using UnityEngine;

/// <summary>
/// Base of the units in the field. The transform is cached once in Awake.
/// </summary>
public class N5Unit<T> : LsState<T> where T : System.Enum
{
    protected Transform transformCache;

    protected void Awake()
    {
        transformCache = transform;
    }
}
