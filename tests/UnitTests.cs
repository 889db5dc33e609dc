/*
 * Drives cannon, cannonball, electric pet, block and foot units through simulated frames and
 * checks their states, block health, gold and which pooled objects are taken. Each test starts a
 * scene, builds units on bare GameObjects with the helpers below, then switches player state
 * through the event listener and advances time with Simulation. Blocks are placed both in world
 * space and in the enemy force grid at the same x and z. Pool use is read from the pool's private
 * map of taken objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using CannonState = N5UnitCannonBase.CannonState;
using PetState = N5UnitPetBase.PetState;
using Player = N5UnitPlayer.PlayerState;
using By = N5UnitBlock.DamagedBy;

public class UnitTests : GameTest
{
    /// <summary>
    /// Adds a child named after the component type, keeping local coordinates because
    /// worldPositionStays is false, so units get the sub-components their fields point at.
    /// </summary>
    static T Child<T>(GameObject inParent) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(inParent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Grid cell (x, z) maps to world (4x, 2, 20 + 4z); for example Block(4, 3, ...) sits at (16,
    /// 2, 32). The 3-unit colliders leave a gap between neighbouring cells.
    /// </summary>
    static N5UnitBlock Block(int x, int z, int inHealth)
    {
        GameObject go = new GameObject("Block");
        go.transform.position = new Vector3(x * 4, 2, 20 + z * 4);
        go.AddComponent<BoxCollider>().size = new Vector3(3, 3, 3);
        N5UnitBlock block = go.AddComponent<N5UnitBlock>();
        block.health = inHealth;
        // A later Block on the same cell replaces the earlier grid entry.
        return N5GameMaster.Static.enemyForce.GetEnemyForceArray()[x, z] = block;
    }

    static N5UnitCannon Cannon(int inSlot)
    {
        GameObject go = new GameObject("Cannon");
        // The object stays inactive while its fields are filled, so the cannon's activation
        // callbacks run only once the label, particles and slot are set.
        go.SetActive(false);
        N5UnitCannon cannon = go.AddComponent<N5UnitCannon>();
        cannon.textBallCount = Child<Text>(go);
        cannon.particleFire = Child<ParticleSystem>(go);
        Child<Animator>(go);
        cannon.cannonSlot = inSlot;
        go.SetActive(true);
        return cannon;
    }

    static N5UnitPetEletric Pet()
    {
        GameObject go = new GameObject("Pet");
        go.SetActive(false);
        N5UnitPetEletric pet = go.AddComponent<N5UnitPetEletric>();
        pet.eletricBolt = Child<N5UnitEletricBolt>(go);
        pet.eletricBolt.gameObject.AddComponent<ParticleSystem>();
        // The bolt starts hidden; the tests use its activeSelf to tell when a strike is under way.
        pet.eletricBolt.gameObject.SetActive(false);
        go.SetActive(true);
        return pet;
    }

    static void Broadcast(Player inState)
    {
        // Every unit listening for player state switches at once, which is how the tests start and
        // end attacks.
        LsEventListener.Broadcast("EVENT_PLAYER_STATE", inState);
    }

    static void RunUntil(System.Func<bool> inDone, float inSeconds)
    {
        // Counts 60 frames per second, so 5 seconds allows at most 300 frames; the condition is
        // checked before each frame, so one already true runs none.
        for (int frame = 0; frame < inSeconds * 60 && !inDone(); frame++)
        {
            Simulation.Frame();
        }
    }

    static Dictionary<GameObject, string> Taken(Scene inScene)
    {
        // Keys are taken GameObjects and values their pool names, so tests look for prefab names
        // among the values.
        return (Dictionary<GameObject, string>)Private(inScene.pool, "dicTaken");
    }

    [Fact]
    public void CannonTurnsToTheWeakestBlockOfTheLastRowAndFiresItsBalls()
    {
        Scene scene = Start();
        // A single cannon in slot 0 holding a level-1 and a level-2 ball.
        scene.inven.listCannon.Add(new N5Inven.Cannon { slot = 0, listBall = { new N5Inven.CannonBall { level = 1 }, new N5Inven.CannonBall { level = 2 } } });
        Block(0, 1, 5);
        Block(1, 3, 80);
        // The z = 5 block is dead, so the highest live row is z = 3, where this block's 50 health
        // is below the other's 80.
        N5UnitBlock target = Block(4, 3, 50);
        // Killed before the cannon exists, so it is not a live candidate.
        Block(5, 5, 1).Damage(1, By.NORMAL);
        N5UnitCannon cannon = Cannon(0);
        Assert.Equal("35", cannon.textBallCount.text);

        Broadcast(Player.ATTACK);
        RunUntil(() => cannon.textBallCount.text == "25", 5);
        // The target direction is (16, 2, 32) flattened to (16, 0, 32); a dot above 0.9999 allows
        // under about 0.8 degrees of error.
        Assert.True(Vector3.Dot(cannon.transform.forward, new Vector3(16, 0, 32).normalized) > 0.9999f);
        Assert.Contains("CANNON_BALL_01", Taken(scene).Values);
        // By a count of 25 only level-1 balls have left the pool.
        Assert.DoesNotContain("CANNON_BALL_02", Taken(scene).Values);
        RunUntil(() => cannon.textBallCount.text == "0", 2);
        Assert.Equal("0", cannon.textBallCount.text);
        Assert.Contains("CANNON_BALL_02", Taken(scene).Values);

        Simulation.Run(4);
        Assert.Equal(15, target.health);
        // Ending the stage returns the cannon to IDLE and restores its starting count.
        Broadcast(Player.STAGE_END);
        Assert.Equal(CannonState.IDLE, cannon.GetState());
        Assert.Equal("35", cannon.textBallCount.text);
    }

    [Fact]
    public void CannonWithNoBallsOrNoLiveBlockGoesBackToIdle()
    {
        Scene scene = Start();
        N5UnitBlock block = Block(5, 0, 50);
        // Slot 1 has an entry with no balls, while slot 0 has no entry at all.
        scene.inven.listCannon.Add(new N5Inven.Cannon { slot = 1 });
        N5UnitCannon[] cannons = { Cannon(0), Cannon(1) };
        Broadcast(Player.ATTACK);
        Assert.All(cannons, cannon => Assert.Equal(CannonState.SEARCH, cannon.GetState()));
        Simulation.Run(4);
        Assert.All(cannons, cannon => Assert.Equal(CannonState.IDLE, cannon.GetState()));
        Assert.Equal(50, block.health);
        // The slot with no entry leaves its label blank; the entry with no balls shows 0.
        Assert.Equal(new[] { "", "0" }, cannons.Select(cannon => cannon.textBallCount.text));

        // Only a dead block left.
        block.Damage(50, By.NORMAL);
        // listCannon[0] is the slot-1 entry; with a ball it can fire, so only the dead block keeps
        // it idle.
        scene.inven.listCannon[0].listBall.Add(new N5Inven.CannonBall { level = 1 });
        Broadcast(Player.ATTACK);
        Simulation.Run(1);
        Assert.Equal(CannonState.IDLE, cannons[1].GetState());
    }

    [Fact]
    public void CannonballHitsAndExplodesOrReturnsAfterFiveSeconds()
    {
        Scene scene = Start();
        N5UnitBlock block = Block(0, 0, 50);
        // Fires a level-1 ball from (0, 5, 0) with the configured angle and a third argument of
        // 10, matching the 10 health one hit removes.
        GameObject Fire()
        {
            GameObject go = scene.pool.Take("CANNON_BALL_01");
            go.SetActive(true);
            go.transform.position = new Vector3(0, 5, 0);
            go.GetComponent<N5UnitCannonBall>().Fire(block, N5Config.Static.cannonFireAngle, 10);
            return go;
        }

        GameObject ball = Fire();
        RunUntil(() => block.health != 50, 5);
        Assert.Equal(40, block.health);
        Assert.False(ball.activeSelf);
        // The digit effect taken from the pool shows the damage dealt.
        Assert.Equal("10", Taken(scene).First(pair => pair.Value == "DIGIT_EFFECT").Key.GetComponent<N5UIDigitEffect>().textDigit.text);
        N5EffectAutoDestruct explosion = N5FxControl.listAutoDestruct.Last();
        Assert.Equal("CFXM_Explosion_Cannon", explosion.name);
        Assert.True(explosion.gameObject.activeSelf);

        // No hit: back in the pool after 5 s.
        Simulation.Run(1);
        ball = Fire();
        // Without its collider the block cannot be hit, so only the timeout can return the ball.
        block.GetComponent<BoxCollider>().enabled = false;
        // 4.9 s leaves the ball active and 5.1 s in total returns it, bracketing the five-second
        // limit.
        Simulation.Run(4.9f);
        Assert.True(ball.activeSelf);
        Simulation.Run(0.2f);
        Assert.False(ball.activeSelf);
        Assert.Equal(40, block.health);
        // Unity's bool check is false for destroyed objects, so this asserts no explosion is still
        // alive: the old one has expired and the miss spawned none.
        Assert.DoesNotContain(N5FxControl.listAutoDestruct, effect => effect);
    }

    [Fact]
    public void ElectricPetStrikesUntilTheStageEndsOrItsTargetLeaves()
    {
        Scene scene = Start();
        N5UnitBlock target = Block(1, 4, 10);
        N5UnitPetEletric pet = Pet();
        GameObject bolt = pet.eletricBolt.gameObject;
        Broadcast(Player.ATTACK);
        RunUntil(() => bolt.activeSelf, 1);
        Assert.Equal(10, target.health);
        Simulation.Frame();
        // One frame after appearing, the bolt sits at the target plus the pet's offset.
        Assert.True(target.transform.position + pet.positionOffset == bolt.transform.position);
        Simulation.Run(0.4f);
        Assert.False(bolt.activeSelf);
        // Each strike removes one point, landing as the bolt ends.
        Assert.Equal(9, target.health);
        Simulation.Run(2);
        Assert.Equal(8, target.health);

        Broadcast(Player.STAGE_END);
        // Ending the stage idles the pet at once, and the next 3 s bring no further damage.
        Assert.Equal(PetState.IDLE, pet.GetState());
        Simulation.Run(3);
        Assert.Equal(8, target.health);

        Broadcast(Player.ATTACK);
        RunUntil(() => bolt.activeSelf, 1);
        // Hiding the target mid-strike sends the pet back to SEARCH.
        target.gameObject.SetActive(false);
        Simulation.Frame();
        Assert.Equal(PetState.SEARCH, pet.GetState());
        // With the grid cleared there is nothing left to find, so the pet settles in IDLE.
        scene.enemyForce.Reset();
        Simulation.Run(1);
        Assert.Equal(PetState.IDLE, pet.GetState());
        Assert.Equal(8, target.health);
    }

    [Fact]
    public void ElectricPetMovesOnFromAKilledBlock()
    {
        Start();
        N5UnitBlock first = Block(1, 4, 1);
        N5UnitBlock next = Block(2, 2, 10);
        Pet();

        // The killed block leaves the grid, so the next search finds the block behind it.
        Broadcast(Player.ATTACK);
        Simulation.Run(4);
        Assert.Equal(0, first.health);
        Assert.Equal(9, next.health);
    }

    [Fact]
    public void BlockDiesAtZeroAndItsKillGoldIsCreditedOnce()
    {
        Scene scene = Start();
        N5UnitBlock block = Block(0, 0, 5);
        block.level = 3;
        long gold = scene.inven.haveGold;
        int killPoint = scene.inven.GetKillPoint(3, block.typeMob, 1, 1);
        // Level 3 with both trailing factors at 1 gives 30.
        Assert.Equal(30, killPoint);

        block.Damage(2, By.NORMAL);
        Assert.Equal(3, block.health);
        // Five damage on 3 health stops at 0 instead of going negative.
        block.Damage(5, By.NORMAL);
        Assert.Equal(0, block.health);
        Assert.Equal(N5UnitBlock.BlockState.DEAD, block.GetState());
        Assert.False(block.gameObject.activeSelf);
        // Gold is checked after a second, so the credit need not be immediate.
        Simulation.Run(1);
        Assert.Equal(gold + killPoint, scene.inven.haveGold);

        // Hitting the dead block again must not credit the gold a second time.
        block.Damage(5, By.NORMAL);
        Simulation.Run(1);
        Assert.Equal(gold + killPoint, scene.inven.haveGold);
    }

    [Fact]
    public void FootWakesInIdleAndDrivesItsAnimator()
    {
        GameObject go = new GameObject("Foot");
        Animator animator = Child<Animator>(go);
        N5UnitMyFoot foot = go.AddComponent<N5UnitMyFoot>();
        // Setting END before the disable and enable cycle shows that re-enabling resets the foot
        // to IDLE.
        foot.SetNextState(N5UnitMyBase.MyState.END);
        go.SetActive(false);
        go.SetActive(true);
        Assert.Equal(N5UnitMyBase.MyState.IDLE, foot.GetState());

        foot.SetTriggerOnAnimator("attack_boss");
        foot.SetAnimatorSpeed(0.5f);
        // The animator records exactly what the foot forwarded: one trigger name and the 0.5
        // speed.
        Assert.Equal(new[] { "attack_boss" }, animator.triggers);
        Assert.Equal(0.5f, animator.speed);
    }
}
