/*
 * Draws an aiming guide made of dots that move out from the arrow along the aim direction, with an
 * end marker at the end of the line or where a sphere cast first meets a wall, far wall or enemy
 * layer. Awake builds a fixed pool of dots and the end marker once. Aiming stores the start point
 * and asks for the AIMMING state, and UpdateAimDirection sets the direction from a clamped angle.
 * Each state coroutine loops while m_State still equals its own value, then calls NextState. The
 * AIMMING loop reads the shared start point and direction every frame, so later direction updates
 * move the guide at once.
 */
using UnityEngine;
using System.Collections;

public class N5GuideLine : LsState<N5GuideLine.GuideState>
{
    public enum GuideState
    {
        DISABLE,
        AIMMING,
        END,
    }

    public Transform transformArrow;
    public GameObject prefabDot;
    public GameObject prefabDotEnd;

    //-- Assign by Inspector 
    public int numberOfDot = 10;
    public float lineLength = 20;
    public float lengthBetweenDot = 1;

    public float dotSpeedPerSecond = 5;
    public float maxScale = 1;
    public float minScale = 0.5f;

    GameObject endObject; 
    private GameObject[] arrayGameObjectDot;
    /// <summary>
    /// Parallel to arrayGameObjectDot and arrayDistanceDot by index, all sized numberOfDot in
    /// Awake.
    /// </summary>
    private Transform[] arrayTransformDot;
    /// <summary>
    /// Distance of each dot from startPosition along aimDirection, advanced each frame and wrapped
    /// back to 0 past lineLength.
    /// </summary>
    private float[] arrayDistanceDot;
    private float dotDistanceBetweein;
    int layerMask;


    void Awake()
    {
        // The arrays are sized once from numberOfDot, so changing numberOfDot after Awake would
        // make the AIMMING loops index past their ends.
        arrayGameObjectDot = new GameObject[numberOfDot];
        arrayTransformDot = new Transform[numberOfDot];
        arrayDistanceDot = new float[numberOfDot];

        for(int aIndex = 0; aIndex < numberOfDot; aIndex++)
        {
            GameObject aObject = Instantiate(prefabDot);
            arrayGameObjectDot[aIndex] = aObject;
            arrayTransformDot[aIndex] = aObject.transform;
            arrayTransformDot[aIndex].SetParent(transform);

            aObject.SetActive(false);

            aObject.transform.localScale = new Vector3(
                    N5Config.Static.unitRadius *0.5f,
                    0.1f,
                    N5Config.Static.unitRadius *0.5f
                );
        }

        endObject = Instantiate(prefabDotEnd);
        endObject.transform.SetParent(transform);

        // Even spacing along the whole line, e.g. 20 / 10 gives a dot every 2 units when aiming
        // starts.
        dotDistanceBetweein = lineLength / numberOfDot;

        // One bit per named layer, OR-ed together so the sphere cast in AIMMING only hits these
        // three layers.
        layerMask = 1 << LayerMask.NameToLayer("wall");
        layerMask |= 1 << LayerMask.NameToLayer("wall_far");
        layerMask |= 1 << LayerMask.NameToLayer("enemy");

        endObject.transform.localScale = Vector3.one * N5Config.Static.unitRadius *2 ;
    }

    void OnEnable()
    {
        // Stops any running state coroutine before switching to DISABLE, so two state loops are
        // not left running on re-enable.
        StopAllCoroutines();

        Goto(GuideState.DISABLE);
    }

    Vector3 startPosition;
    Vector3 aimDirection;

    void Update()
    {
    }

    public void Aiming()
    {
        // The start point is captured once per aim, so moving the arrow while aiming does not move
        // the guide.
        startPosition = transformArrow.position;

        SetNextState(GuideState.AIMMING);
    }

    public float aimAngle = 0;
    public void UpdateAimDirection(float inDegree)
    {
        // Clamps to plus or minus maxGuideAngle before the tangent, which also keeps Tan away from
        // its 90 degree blow-up.
        float aMax = N5Config.Static.maxGuideAngle;
        if (inDegree > aMax)
        {
            inDegree = aMax;
        }
        else if (inDegree < -aMax)
        {
            inDegree = -aMax;
        }

        // The angle is measured from +Z in the XZ plane: 45 degrees gives tan 1, so (1, 0, 1)
        // normalizes to about (0.707, 0, 0.707).
        float aTan = Mathf.Tan(Mathf.Deg2Rad * inDegree);
        aimDirection = new Vector3(
                aTan,
                0,
                1
            );

        aimDirection = aimDirection.normalized;
    }

    public Vector3 GetCurrentAimDirection()
    {
        return aimDirection;
    }

    #region STATE
    IEnumerator DISABLE_STATE()
    {
        //---- init position
        for(int aIndex = 0; aIndex < arrayTransformDot.Length; aIndex++)
        {
            arrayGameObjectDot[aIndex].gameObject.SetActive(false);
        }

        endObject.SetActive(false);
        while(m_State == GuideState.DISABLE)
        {
            yield return null;
        }

        NextState();
    }

    IEnumerator AIMMING_STATE()
    {
        //---- init position
        {
            // Spreads the dots evenly from the start, e.g. 0, 2, 4 … 18 with the default spacing.
            for(int aIndex = 0; aIndex < numberOfDot; aIndex++)
            {
                arrayTransformDot[aIndex].gameObject.SetActive(true);
                arrayDistanceDot[aIndex] = aIndex * dotDistanceBetweein;
            }
        }

        endObject.SetActive(true);

        float unitRadius = N5Config.Static.unitRadius;

        while(m_State == GuideState.AIMMING)
        {
            RaycastHit hitData;
            // The cast uses the unit radius so the guide stops where a unit of that size would
            // touch, not where a thin ray would.
            bool isHitted = Physics.SphereCast(startPosition, unitRadius, aimDirection, out hitData, lineLength, layerMask);
            if(isHitted)
            {
                // Pushes the hit point out along the surface normal by one radius, placing the end
                // marker about where the unit's center sits on contact.
                Vector3 wayPoint = hitData.point + hitData.normal * unitRadius;
                Vector3 reflection = Vector3.Reflect(aimDirection, hitData.normal);

                float lengthRemain = lineLength - hitData.distance;
                // This reduces to hit distance minus 1.5 radii, e.g. a hit at 8 with radius 0.5
                // gives 7.25, so only dots nearer than 7.25 stay visible and none overlap the end
                // marker.
                float lengthFirst = lineLength - lengthRemain - unitRadius * 1.5f;
                for(int aIndex = 0 ; aIndex < numberOfDot; aIndex++)
                {
                    GameObject dotObject = arrayTransformDot[aIndex].gameObject;
                    if(arrayDistanceDot[aIndex] < lengthFirst)
                    {
                        if(!dotObject.activeSelf)
                        {
                            dotObject.SetActive(true);
                        }
                        
                        arrayTransformDot[aIndex].position = startPosition + arrayDistanceDot[aIndex] * aimDirection;
                    }
                    else
                    {
                        if(dotObject.activeSelf)
                        {
                            dotObject.SetActive(false);
                        }
                    }
                    
                }

                endObject.transform.position = wayPoint;
            }
            else
            {
                for(int aIndex = 0; aIndex < numberOfDot; aIndex++)
                {
                    Vector3 nextPosition = startPosition + arrayDistanceDot[aIndex] * aimDirection;
                    arrayTransformDot[aIndex].position = nextPosition;
                    
                    if(!arrayGameObjectDot[aIndex].activeSelf)
                    {
                        arrayGameObjectDot[aIndex].SetActive(true);
                    }
                }

                endObject.transform.position = startPosition + aimDirection * lineLength;
            }

            {
                for(int aIndex = 0; aIndex < numberOfDot; aIndex++)
                {
                    // Dots grow with distance, e.g. halfway along a 20 unit line gives Lerp(0.5,
                    // 1, 0.5) = 0.75.
                    arrayTransformDot[aIndex].localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, arrayDistanceDot[aIndex] / lineLength);
                    arrayDistanceDot[aIndex] += dotSpeedPerSecond * Time.deltaTime;

                    // Wrapping to 0 recycles dots from the far end back to the start, so the pool
                    // keeps flowing without new objects.
                    if(arrayDistanceDot[aIndex] > lineLength)
                    {
                        arrayDistanceDot[aIndex] = 0;
                    }
                }
            }

            yield return null;
        }

        NextState();
    }
    #endregion
}
