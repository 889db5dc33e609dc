/*
 * Runs one pooled cannon ball from launch until it goes back to the pool. OnEnable resets each
 * reused ball to IDLE, where it waits until Fire stores the target, angle and damage and switches
 * to FLY. FLY gives the rigidbody a ballistic launch velocity and a spin. The first trigger
 * contact in flight damages any active block it hits and leads to EXPLODE, which plays an effect
 * and passes to DEATH, where the object is returned to the pool; a ball still flying after 5
 * seconds goes straight to DEATH.
 */
using UnityEngine;
using System.Collections;

public class N5UnitCannonBall : N5Unit<N5UnitCannonBall.BallState>
{
    public N5UnitBlock targetBlock;
    float fireAngle;
    int attackDamage;

    Rigidbody rigidCache;

    public enum BallState { IDLE, FLY, EXPLODE, DEATH, END, }

    protected void Awake()
    {
        base.Awake();
        rigidCache = gameObject.GetComponent<Rigidbody>();
    }

    void Start()
    {
    }

    protected void OnEnable()
    {
        // Stops coroutines left over from the ball's previous use before restarting at IDLE.
        StopAllCoroutines();
        SetNextState(BallState.IDLE);
        NextState();
    }

    void OnTriggerEnter(Collider other)
    {
        // Only a flying ball reacts, so a further contact during EXPLODE does nothing.
        if(GetState() != BallState.FLY)
        {
            return;
        }

        var hitTarget = other.GetComponent<N5UnitBlock>();
        if (hitTarget && hitTarget.gameObject.activeSelf)
        {
            hitTarget.Damage(attackDamage, N5UnitBlock.DamagedBy.NORMAL);
            hitTarget.DisplayDamageDigit(attackDamage, 0.5f);
        }
        // Any trigger contact ends the flight, including one with no block on it.
        SetNextState(BallState.EXPLODE);
    }

    public void Fire(N5UnitBlock inTargetBlock, float inFireAngle, int inDamage)
    {
        attackDamage = inDamage;
        targetBlock = inTargetBlock;
        fireAngle = inFireAngle;

        SetNextState(BallState.FLY);
    }

    protected IEnumerator IDLE_STATE()
    {
        while (m_State == BallState.IDLE)
        {
            yield return null;
        }
        NextState();
    }

    protected IEnumerator FLY_STATE()
    {
        rigidCache.velocity = BallisticVelocity(targetBlock.transform, fireAngle);

        Vector3 tempVector = targetBlock.transform.position - transform.position;
        tempVector.y = 0.0f;
        // Crossing the horizontal direction with down gives a horizontal axis at right angles to
        // the flight, and the ball tumbles around it.
        tempVector = Vector3.Cross(tempVector, -Vector3.up);
        tempVector = tempVector.normalized;
        // Raising maxAngularVelocity lets the 15 rad/s spin take full effect; Unity's default cap
        // is lower.
        rigidCache.maxAngularVelocity = 15.0f;
        rigidCache.angularVelocity = tempVector * 15.0f;

        float timeAccum = 0.0f;

        while (m_State == BallState.FLY)
        {
            timeAccum += Time.deltaTime;
            if(timeAccum > 5.0f)
            {
                SetNextState(BallState.DEATH);
            }

            yield return null;
        }
        NextState();
    }

    protected IEnumerator EXPLODE_STATE()
    {
        N5FxControl.PlayOnce("CFXM_Explosion_Cannon", transformCache.position, 0.5f);

        SetNextState(BallState.DEATH);
        NextState();
        yield return null;
    }

    protected IEnumerator DEATH_STATE()
    {
        LsObjectPool.Static.Return(gameObject);
        yield return null;
    }

    Vector3 BallisticVelocity(Transform target, float angle)
    {
        Vector3 dir = target.position - transform.position; // get Target Direction
        float height = dir.y; // Get height difference
        dir.y = 0; // Retain only the horizontal direction
        float dist = dir.magnitude; // Get horizontal distance
        float a = angle * Mathf.Deg2Rad; // Convert angle to radians
        dir.y = dist * Mathf.Tan(a); // Set dir to the elevation angle.
        dist += height / Mathf.Tan(a); // Correction for small height differences
        // With an angle of 45°, flat ground 10 units away and gravity 9.81, this gives sqrt(10 ×
        // 9.81 / 1) ≈ 9.9 along a direction raised 45°.
        float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a)); // Calculate the velocity magnitude
        return vel * dir.normalized; // Return a normalized vector.
    }

}
