using UnityEngine;

public static class LsUtil
{
    /// <summary>
    /// Where the ray from the camera through a world position meets the plane of the given
    /// transform (through its position, facing its forward). Used to place UI over 3D objects.
    /// </summary>
    public static Vector3 CameraRayIntersectFromWorld(Camera inCamera, Transform inPlane, Vector3 inWorldPosition)
    {
        Vector3 origin = inCamera.transform.position;
        Vector3 direction = inWorldPosition - origin;
        Vector3 normal = inPlane.forward;

        float denominator = Vector3.Dot(direction, normal);
        // A ray parallel to the plane never meets it; the world position is kept.
        if (Mathf.Abs(denominator) < 0.000001f)
        {
            return inWorldPosition;
        }
        float distance = Vector3.Dot(inPlane.position - origin, normal) / denominator;
        return origin + direction * distance;
    }

    public static void SetLayerReculsively(this GameObject inObject, int inLayer)
    {
        inObject.layer = inLayer;
        foreach (Transform child in inObject.transform)
        {
            child.gameObject.SetLayerReculsively(inLayer);
        }
    }
}
