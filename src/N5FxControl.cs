/*
 * Places and shows a pooled effect by name, then attaches a timer component with the given
 * duration, recorded in a shared static list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays pooled effects that return to the pool by themselves.
/// </summary>
public static class N5FxControl
{
    public static List<N5EffectAutoDestruct> listAutoDestruct = new List<N5EffectAutoDestruct>();

    public static void PlayOnce(string inName, Vector3 inPosition, float inDuration)
    {
        GameObject go = LsObjectPool.Static.Take(inName);
        go.transform.position = inPosition;
        go.SetActive(true);

        // Each call adds another component, so a reused pooled object can gather several.
        N5EffectAutoDestruct autoDestruct = go.AddComponent<N5EffectAutoDestruct>();
        autoDestruct.duration = inDuration;
        listAutoDestruct.Add(autoDestruct);
    }
}
