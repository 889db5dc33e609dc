using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// A pooled UI item that flies from one position to another while it shrinks from the given
/// scale, calls back with its parameter on arrival and goes back to the pool.
/// </summary>
public class N5UIFlyto : MonoBehaviour
{
    public Text textFly;

    public void Fly(Vector3 inTo, Vector3 inFrom, float inSeconds, float inScale, System.Action<int> inCallback, int inParam)
    {
        StopAllCoroutines();
        StartCoroutine(CoroutineFly(inTo, inFrom, inSeconds, inScale, inCallback, inParam));
    }

    IEnumerator CoroutineFly(Vector3 inTo, Vector3 inFrom, float inSeconds, float inScale, System.Action<int> inCallback, int inParam)
    {
        for (float timeAccum = 0.0f; timeAccum < inSeconds; timeAccum += Time.deltaTime)
        {
            float ratio = timeAccum / inSeconds;
            transform.position = Vector3.Lerp(inFrom, inTo, ratio);
            transform.localScale = Vector3.one * Mathf.Lerp(inScale, 1.0f, ratio);
            yield return null;
        }
        transform.position = inTo;
        transform.localScale = Vector3.one;

        inCallback(inParam);
        LsObjectPool.Static.Return(gameObject);
    }
}
