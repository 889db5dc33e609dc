using System.Collections;

/// <summary>
/// Builds the argument tables of iTween. Each call adds one key, creating the table when null.
/// </summary>
public static class LsUtiliTween
{
    public static Hashtable AddHash_position(Hashtable inHash, UnityEngine.Vector3 inPosition)
    {
        return AddHash(inHash, "position", inPosition);
    }

    public static Hashtable AddHash_time(Hashtable inHash, float inTime)
    {
        return AddHash(inHash, "time", inTime);
    }

    public static Hashtable AddHash_easetype(Hashtable inHash, iTween.EaseType inEaseType)
    {
        return AddHash(inHash, "easetype", inEaseType);
    }

    public static Hashtable AddHash_oncomplete(Hashtable inHash, string inFunction)
    {
        return AddHash(inHash, "oncomplete", inFunction);
    }

    /// <summary>
    /// A null table gives a new one. An existing key is overwritten, not added twice. The same
    /// table is returned, so calls can be chained.
    /// </summary>
    static Hashtable AddHash(Hashtable inHash, string inKey, object inValue)
    {
        if (inHash == null)
        {
            inHash = new Hashtable();
        }
        inHash[inKey] = inValue;
        return inHash;
    }
}
