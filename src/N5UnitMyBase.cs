using UnityEngine;

/// <summary>
/// Base of the player's own units (knights) in the field.
/// </summary>
public class N5UnitMyBase : N5Unit<N5UnitMyBase.MyState>
{
    public enum MyState
    {
        IDLE,
        END,
    }

    protected Animator animControl;

    protected void Awake()
    {
        base.Awake();
        animControl = gameObject.GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// A unit coming back into play starts in IDLE.
    /// </summary>
    protected void OnEnable()
    {
        SetNextState(MyState.IDLE);
    }

    public void SetTriggerOnAnimator(string inTrigger)
    {
        animControl.SetTrigger(inTrigger);
    }

    public void SetAnimatorSpeed(float inSpeed)
    {
        animControl.speed = inSpeed;
    }
}
