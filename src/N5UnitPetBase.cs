/*
 * Shared base for pets. It caches a child Animator and the game master's enemy force, and restarts
 * in IDLE on every enable. IDLE only waits until another caller changes the state, then advances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5UnitPetBase : N5Unit<N5UnitPetBase.PetState>
{
	protected void Awake()
	{
		base.Awake();
		this.animControl = base.gameObject.GetComponentInChildren<Animator>();
	}

	private void Start()
	{
		this.enemyForce = N5GameMaster.Static.enemyForce;
	}

	protected void OnEnable()
	{
		// Stops coroutines left over from an earlier activation before entering IDLE again.
		base.StopAllCoroutines();
		base.SetNextState(PetState.IDLE);
		base.NextState();
	}

	protected IEnumerator IDLE_STATE()
	{
		while (this.m_State == PetState.IDLE)
		{
			yield return null;
		}
		base.NextState();
	}

	public int attackDamage = 1;

	public float attackSpeed = 2f;

	public Transform targetTransform;

	public N5UnitBlock targetBlock;

	protected Animator animControl;

	protected N5EnemyForce enemyForce;

	public enum PetState
	{
		IDLE,
		SEARCH,
		SKILL,
		END
	}
}
