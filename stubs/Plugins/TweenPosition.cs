// Stand-in for the UI plug-in's TweenPosition: moves its object's local position between from and
// to over duration seconds, forward or in reverse.
using UnityEngine;

public class TweenPosition : MonoBehaviour
{
    public Vector3 from;
    public Vector3 to;
    public float duration = 1.0f;

    float factor = 0.0f;
    float direction = 0.0f;

    public void ResetToBeginning()
    {
        factor = (direction < 0.0f) ? 1.0f : 0.0f;
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }

    public void PlayForward()
    {
        direction = 1.0f;
    }

    public void PlayReverse()
    {
        direction = -1.0f;
    }

    void Update()
    {
        if (direction == 0.0f)
        {
            return;
        }
        factor = Mathf.Clamp01(factor + direction * Time.deltaTime / duration);
        transform.localPosition = Vector3.Lerp(from, to, factor);
        if (factor == 0.0f || factor == 1.0f)
        {
            direction = 0.0f;
        }
    }
}
