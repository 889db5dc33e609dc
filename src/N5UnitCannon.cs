/*
 * Drives a player-side cannon through its states in response to player state events. An ATTACK
 * event starts a search, copies the slot's cannon balls and arms the cannon. SEARCH picks a target
 * block from the enemy grid, LOOKAT in the base class turns toward it, and FIRE spends the copied
 * balls one per attackSpeed interval as pooled projectiles. A dead target sends it back to SEARCH,
 * and STAGE_END or an empty copy returns it to IDLE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5UnitCannon : N5UnitCannonBase
{
    /// <summary>
    /// Set only between an ATTACK and a STAGE_END event; SEARCH moves on to LOOKAT only while it is
    /// true, so a target found outside an attack leaves the cannon idle.
    /// </summary>
    private bool activeCannon = false;
    /// <summary>
    /// Added to the cannon's position to place each spawned ball, by default 5 units above it.
    /// </summary>
    public Vector3 positionOffset = new Vector3(0.0f, 5.0f, 0.0f);

    protected void Awake()
    {
        base.Awake();

        // Subscribes to player state changes; OnDestroy removes the listener so a destroyed cannon
        // is no longer notified.
        LsEventListener.AddListener("EVENT_PLAYER_STATE", this);
    }

    protected void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    bool IsDeadBlock()
    {
        // A target counts as gone either when its state is DEAD or when its object has been
        // deactivated.
        return targetBlock.GetState() == N5UnitBlock.BlockState.DEAD || !targetBlock.gameObject.activeSelf;
    }

    private void EVENT_PLAYER_STATE(N5UnitPlayer.PlayerState inState)
    {
        // An inactive cannon ignores player state changes entirely.
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        if(inState == N5UnitPlayer.PlayerState.ATTACK)
        {
            SetNextState(CannonState.SEARCH);
            N5Inven.Cannon cannonRef = N5Inven.Static.GetCannonFromSlot(cannonSlot);
            // Copies the ball list so firing can consume balls without changing the inventory; the
            // label then shows remaining damage from this copy. An empty slot has none to copy, and
            // FIRE_STATE sends it back to IDLE.
            if (cannonRef != null)
            {
                listCannonBallCopy = new List<N5Inven.CannonBall>(cannonRef.GetBallList());
            }

            activeCannon = true;
        }

        if(inState == N5UnitPlayer.PlayerState.STAGE_END)
        {
            // Stopping puts the label back to the total damage of the balls still held in
            // inventory, since the copy may have been partly used.
            SetNextState(CannonState.IDLE);
            activeCannon = false;

            N5Inven.Cannon cannonRef = N5Inven.Static.GetCannonFromSlot(cannonSlot);
            if (cannonRef != null)
            {
                WriteCannonDigit(cannonRef.GetBallList());
            }
        }
    }

    protected IEnumerator FIRE_STATE()
    {
        // The first shot comes attackSpeed seconds after entering FIRE, and the slot and the copy
        // are checked only after this delay.
        yield return new WaitForSeconds(attackSpeed);

        N5Inven.Cannon cannonRef = N5Inven.Static.GetCannonFromSlot(cannonSlot);
        if (cannonRef == null)
        {
            SetNextState(CannonState.IDLE);
            NextState();
            yield break;
        }

        if(listCannonBallCopy.Count < 1)
        {
            SetNextState(CannonState.IDLE);
            NextState();
            yield break;
        }
        WriteCannonDigit(listCannonBallCopy);

        while (m_State == CannonState.FIRE)
        {
            // Checked before each shot, so a block killed by an earlier ball or by other damage
            // makes the cannon choose a new target instead of firing at it.
            if(IsDeadBlock())
            {
                SetNextState(CannonState.SEARCH);
                break;
            }
            Vector3 forwadDirection = targetBlock.transform.position - transform.position;
            // Flattening y keeps the cannon turning only around the vertical axis.
            forwadDirection.y = 0.0f;
            Quaternion lookRotation = Quaternion.LookRotation(forwadDirection.normalized, Vector3.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * constRotationLerpRatio);

            if (listCannonBallCopy.Count > 0)
            {
                // Balls are fired in list order, first one first, and each shot's damage comes
                // from the config table indexed by the ball's level.
                int levelBall = listCannonBallCopy[0].level;
                listCannonBallCopy.RemoveAt(0);
                WriteCannonDigit(listCannonBallCopy);

                int attackDamage = N5Config.Static.arrayCannonBallDamageFromLevel[levelBall];

                // For example, level 3 gives the prefab name "CANNON_BALL_03".
                string prefabCannonBall = "CANNON_BALL_" + string.Format("{0:D2}", levelBall);
                GameObject cannonBall = LsObjectPool.Static.Take(prefabCannonBall);
                cannonBall.SetActive(true);
                cannonBall.transform.position = transformCache.position + positionOffset;
                N5UnitCannonBall scriptCannonball = cannonBall.GetComponent<N5UnitCannonBall>();

                scriptCannonball.Fire(targetBlock, N5Config.Static.cannonFireAngle, attackDamage);

                particleFire.Clear(true);
                particleFire.Play(true);

                animControl.SetTrigger("attack");

                LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.CANNON_FIRE);

                // This wait sets the fire rate; after the last ball the next pass takes the else
                // branch and goes to IDLE.
                yield return new WaitForSeconds(attackSpeed);
            }
            else
            {
                SetNextState(CannonState.IDLE);
            }
            yield return null;
        }
        NextState();
    }

    protected IEnumerator SEARCH_STATE()
    {
        // The enemy grid is read as 6 columns (x) by 10 rows (z) and scanned from row 9 down to
        // row 0, so the row with the highest z index that holds any block is examined first.
        N5UnitBlock[,] arrayBlock = enemyForce.GetEnemyForceArray();

        targetBlock = null;
        List<N5UnitBlock> listCollision = new List<N5UnitBlock>(); 

        for (int zIndex = 9; zIndex >= 0; --zIndex)
        {
            for (int xIndex = 0; xIndex < 6; ++xIndex)
            {
                // Unity's object truth test skips null or destroyed entries.
                if (arrayBlock[xIndex, zIndex])
                {
                    targetBlock = arrayBlock[xIndex, zIndex];
                }
                if(targetBlock && targetBlock.GetState() != N5UnitBlock.BlockState.DEAD)
                {
                    break;
                }
            }

            // Once a row holds any block, every living block in that row is collected and the one
            // with the lowest health becomes the target; living blocks with health 30, 10 and 20
            // give the one at 10.
            if(targetBlock)
            {
                listCollision.Clear();
                for (int xIndex = 0; xIndex < 6; ++xIndex)
                {
                    targetBlock = arrayBlock[xIndex, zIndex];
                    if (targetBlock && targetBlock.GetState() != N5UnitBlock.BlockState.DEAD)
                    {
                        listCollision.Add(targetBlock);
                    }
                }

                listCollision.Sort((left, right) =>
                {
                    return (left.GetHealth() < right.GetHealth()) ? -1 : 1;
                });

                if (listCollision.Count > 0)
                {
                    targetBlock = listCollision[0];
                    break;
                }
                // A row of dead blocks only gives no target.
                targetBlock = null;
            }
        }

        if(targetBlock)
        {
            targetTransform = targetBlock.transform;
        }

        // LOOKAT needs a target, and an unarmed cannon stays put even when one exists.
        if (targetBlock && activeCannon)
        {
            SetNextState(CannonState.LOOKAT);
        }
        else
        {
            SetNextState(CannonState.IDLE);
        }
        NextState();
        yield return null;
    }
}
