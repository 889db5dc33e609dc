using UnityEngine;

/// <summary>
/// Keeps the main camera at its idle angle. _y is the pitch in degrees; while pauseUpdate is set,
/// another script (N5DeadCameraAction) drives the camera instead.
/// </summary>
public class OrbitCamera : MonoBehaviour
{
    public float _y = 0.0f;
    public bool pauseUpdate = false;

    void Update()
    {
        if (pauseUpdate)
        {
            return;
        }

        Vector3 angles = transform.eulerAngles;
        angles.x = _y;
        transform.eulerAngles = angles;
    }
}
