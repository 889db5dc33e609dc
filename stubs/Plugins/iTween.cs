// Stand-in for the iTween plug-in: MoveTo moves an object to a position over a time with the
// easeOutExpo curve, then sends its "oncomplete" message to that object.
using UnityEngine;
using System.Collections;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeOutExpo,
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.StartCoroutine(tween.CoroutineMoveTo(args));
    }

    /// <summary>
    /// Nothing here adds a camera fade, so there is none to remove.
    /// </summary>
    public static void CameraFadeDestroy()
    {
    }

    IEnumerator CoroutineMoveTo(Hashtable args)
    {
        Vector3 from = transform.position;
        Vector3 to = (Vector3)args["position"];
        float time = args.ContainsKey("time") ? (float)args["time"] : 1.0f;

        for (float timeAccum = 0.0f; timeAccum < time; timeAccum += Time.deltaTime)
        {
            // easeOutExpo: 1 - 2^(-10 t)
            float eased = 1.0f - (float)System.Math.Pow(2.0, -10.0 * timeAccum / time);
            transform.position = Vector3.Lerp(from, to, eased);
            yield return null;
        }
        transform.position = to;

        if (args.ContainsKey("oncomplete"))
        {
            gameObject.SendMessage((string)args["oncomplete"]);
        }
        Destroy(this);
    }
}
