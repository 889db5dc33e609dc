/*
 * Electric pet driven by player events: ATTACK sends it to SEARCH, STAGE_END sends it to IDLE.
 * SEARCH takes the first filled enemy cell, scanning z from 9 down and x from 0 up. After a random
 * delay it enters SKILL, or IDLE if no cell was found. SKILL plays a bolt on the target, deals
 * damage, and waits attackSpeed; losing the target returns it to SEARCH.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5UnitPetEletric : N5UnitPetBase
{
	protected void Awake()
	{
		base.Awake();
		LsEventListener.AddListener("EVENT_PLAYER_STATE", this);
	}

	protected void OnDestroy()
	{
		// Unregisters the player-state listener added in Awake.
		LsEventListener.RemoveListener(this);
	}

	private void EVENT_PLAYER_STATE(N5UnitPlayer.PlayerState inState)
	{
		switch (inState)
		{
			case N5UnitPlayer.PlayerState.STAGE_END:
			base.SetNextState(PetState.IDLE);
			break;
			case N5UnitPlayer.PlayerState.ATTACK:
			base.SetNextState(PetState.SEARCH);
			break;
		}
	}

	protected IEnumerator SKILL_STATE()
	{
		while (this.m_State == PetState.SKILL)
		{
			float startTime = Time.realtimeSinceStartup;
			if (this.targetBlock.gameObject.activeSelf)
			{
				this.eletricBolt.Play();
			}
			// Damage waits until the bolt object deactivates, or stops early if the target goes
			// inactive.
			while (this.eletricBolt.gameObject.activeSelf)
			{
				if (!this.targetBlock.gameObject.activeSelf)
				{
					base.SetNextState(PetState.SEARCH);
					break;
				}
				this.eletricBolt.transform.position = this.targetTransform.position + this.positionOffset;
				// Points the bolt along the line from the pet through the bolt, continued beyond
				// the bolt.
				this.eletricBolt.transform.LookAt(this.eletricBolt.transform.position + this.eletricBolt.transform.position - base.transform.position);
				base.transform.LookAt(this.eletricBolt.transform, Vector3.up);
				yield return null;
			}

			if (!this.targetBlock.gameObject.activeSelf)
			{
				base.SetNextState(PetState.SEARCH);
				break;
			}
			this.targetBlock.Damage(this.attackDamage, N5UnitBlock.DamagedBy.NORMAL);
			this.targetBlock.DisplayDamageDigit(this.attackDamage, 0.5f);
			// The cooldown counts from the bolt's start. With attackSpeed 2 and a 1.5 s bolt, only
			// about 0.5 s more passes here.
			while (Time.realtimeSinceStartup - startTime < this.attackSpeed)
			{
				yield return null;
			}
			yield return null;
		}
		base.NextState();
	}

	protected IEnumerator SEARCH_STATE()
	{
		N5UnitBlock[,] arrayEnemy = this.enemyForce.GetEnemyForceArray();
		this.targetBlock = null;
		for (int tz = 9; tz >= 0; tz--)
		{
			for (int tx = 0; tx < 6; tx++)
			{
				if (arrayEnemy[tx, tz])
				{
					this.targetBlock = arrayEnemy[tx, tz];
				}
				if (this.targetBlock)
				{
					break;
				}
			}
			if (this.targetBlock)
			{
				break;
			}
		}
		if (this.targetBlock)
		{
			this.targetTransform = this.targetBlock.transform;
		}
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
		if (this.targetBlock)
		{
			base.SetNextState(PetState.SKILL);
		}
		else
		{
			base.SetNextState(PetState.IDLE);
		}
		base.NextState();
		yield return null;
	}

	public N5UnitEletricBolt eletricBolt;

	public Vector3 positionOffset = new Vector3(0f, 5f, 0f);
}
