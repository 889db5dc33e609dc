using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What the player holds: wallet, princess level and exp, challenge records, cannons, and the
/// knights gathered in the current round.
/// </summary>
public class N5Inven : MonoBehaviour
{
    public class CannonBall
    {
        public int level;
    }

    public class Cannon
    {
        public int slot;
        public List<CannonBall> listBall = new List<CannonBall>();

        public List<CannonBall> GetBallList()
        {
            return listBall;
        }
    }

    public static N5Inven Static = null;

    public long haveGold = 0;
    public int haveGem = 0;
    public int princessLevel = 1;
    public long princessExp = 0;

    // Best line reached in each challenge tier.
    public int challengeRecent1 = 0;
    public int challengeRecent2 = 0;
    public int challengeRecent3 = 0;
    public int challengeRecent4 = 0;
    public int challengeRecent5 = 0;

    public List<Cannon> listCannon = new List<Cannon>();

    List<int> listKnightInGame = new List<int>();

    void Awake()
    {
        Static = this;
    }

    void OnDestroy()
    {
        Static = null;
    }

    /// <summary>
    /// A new round starts with no knights.
    /// </summary>
    public void Reset()
    {
        listKnightInGame.Clear();
    }

    public void AddUnitInGame(int inTableId)
    {
        bool isNew = !listKnightInGame.Contains(inTableId);
        listKnightInGame.Add(inTableId);
        LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_ARRIVE", inTableId, isNew);
    }

    public int GetHaveKnight()
    {
        return listKnightInGame.Count;
    }

    /// <summary>
    /// Gold for a kill: the block's level times the stage's jump gold. The mob type and the wave
    /// do not change it.
    /// </summary>
    public int GetKillPoint(int inLevel, int inTypeMob, int inStage, int inWave)
    {
        return inLevel * (int)N5Data.Static.CalculateGold(inStage);
    }

    public int GetWatchAdReward(int inLevel)
    {
        return N5Data.Static.GetAdRewardLevelTable(inLevel);
    }

    /// <summary>
    /// Gold per HP point healed at the princess level.
    /// </summary>
    public int GetSpellCostHeal()
    {
        return N5Data.Static.GetCostFromLevelTable_Skill3(princessLevel);
    }

    /// <summary>
    /// Null for an empty slot.
    /// </summary>
    public Cannon GetCannonFromSlot(int inSlot)
    {
        return listCannon.Find(item => item.slot == inSlot);
    }
}
