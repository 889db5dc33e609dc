/*
 * Holds the state and behaviour shared by cannons: the target, the animator, the inventory slot
 * and a working copy of its balls. IDLE eases the cannon back to world forward, while LOOKAT eases
 * it toward the target block and hands over to FIRE once it is aligned. The label shows the summed
 * damage of a ball list, and OnEnable restarts in IDLE showing the slot's inventory total.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class N5UnitCannonBase : N5Unit<N5UnitCannonBase.CannonState>
{
    /// <summary>
    /// The Slerp fraction per frame is deltaTime times this value, about 0.083 of the remaining
    /// turn at 60 fps.
    /// </summary>
    protected const float constRotationLerpRatio = 5.0f;
    public Text textBallCount;
    public ParticleSystem particleFire;
    protected Transform targetTransform;
    protected N5UnitBlock targetBlock;
    protected Animator animControl;
    protected N5EnemyForce enemyForce;
    public float attackSpeed = 2.0f;
    protected List<N5Inven.CannonBall> listCannonBallCopy = new List<N5Inven.CannonBall>();

    public enum CannonState { IDLE, SEARCH, LOOKAT, FIRE, END, }
    public int cannonSlot { get; set; }

    protected void Awake()
    {
        base.Awake();
        animControl = gameObject.GetComponentInChildren<Animator>();
    }

    void Start()
    {
        enemyForce = N5GameMaster.Static.enemyForce;
        // The config value replaces the inspector default of 2 seconds once Start runs.
        attackSpeed = N5Config.Static.cannonAttackSpeed;
    }

    protected void OnEnable()
    {
        StopAllCoroutines();
        SetNextState(CannonState.IDLE);
        NextState();

        N5Inven.Cannon cannonRef = N5Inven.Static.GetCannonFromSlot(cannonSlot);
        if(cannonRef != null)
        {
            WriteCannonDigit(cannonRef.GetBallList());
        }
    }

    protected void WriteCannonDigit(List<N5Inven.CannonBall> listBall)
    {
        // Two balls whose levels map to damage 10 and 25 show "35".
        int totalDamage = 0;
        foreach (var item in listBall)
        {
            totalDamage += N5Config.Static.arrayCannonBallDamageFromLevel[item.level];
        }

        textBallCount.text = totalDamage.ToString();
    }

    protected IEnumerator IDLE_STATE()
    {
        while (m_State == CannonState.IDLE)
        {
            Vector3 forwadDirection = Vector3.forward;
            Quaternion lookRotation = Quaternion.LookRotation(forwadDirection.normalized, Vector3.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * constRotationLerpRatio);
            yield return null;
        }

        // Leaving IDLE restores the label to the inventory total, and FIRE later rewrites it from
        // the copy.
        N5Inven.Cannon cannonRef = N5Inven.Static.GetCannonFromSlot(cannonSlot);
        if (cannonRef != null)
        {
            WriteCannonDigit(cannonRef.GetBallList());
        }
        NextState();
    }

    protected IEnumerator LOOKAT_STATE()
    {
        while (m_State == CannonState.LOOKAT)
        {
            Vector3 forwadDirection = targetBlock.transform.position - transform.position;
            forwadDirection.y = 0.0f;
            Quaternion lookRotation = Quaternion.LookRotation(forwadDirection.normalized, Vector3.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * constRotationLerpRatio);

            // Unity compares quaternions within a small tolerance, so the easing turn ends this
            // loop once it is close enough and FIRE starts.
            if (lookRotation == transform.rotation)
            {
                SetNextState(CannonState.FIRE);
                break;
            }
            yield return null;
        }
        NextState();
    }
}
