using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// A pooled number that pops up, rises while it shrinks back and goes back to the pool.
/// </summary>
public class N5UIDigitEffect : MonoBehaviour
{
    /// <summary>
    /// One gold gain waiting to be shown.
    /// </summary>
    public class AddGoldData
    {
        public bool isBig;
        public int gold;

        public AddGoldData(bool inIsBig, int inGold)
        {
            isBig = inIsBig;
            gold = inGold;
        }
    }

    public Text textDigit;
    public float duration = 1.0f;

    public void StartEffect(bool isBig)
    {
        StopAllCoroutines();
        StartCoroutine(CoroutineEffect(isBig));
    }

    IEnumerator CoroutineEffect(bool isBig)
    {
        Vector3 startPosition = transform.localPosition;
        float startScale = isBig ? 2.0f : 1.5f;
        for (float timeAccum = 0.0f; timeAccum < duration; timeAccum += Time.deltaTime)
        {
            float ratio = timeAccum / duration;
            transform.localScale = Vector3.one * Mathf.Lerp(startScale, 1.0f, ratio);
            transform.localPosition = startPosition + Vector3.up * (30.0f * ratio);
            yield return null;
        }
        LsObjectPool.Static.Return(gameObject);
    }
}
