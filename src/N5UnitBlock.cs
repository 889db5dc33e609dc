using UnityEngine;

/// <summary>
/// Enemy block in the field grid. At zero health it is DEAD, leaves play and its kill is
/// broadcast.
/// </summary>
public class N5UnitBlock : N5Unit<N5UnitBlock.BlockState>
{
    public enum BlockState
    {
        IDLE,
        DEAD,
    }

    public enum DamagedBy
    {
        NORMAL,
        CRASH,
        THUNDER,
        FIREBALL,
    }

    public int typeMob = 0;
    public int level = 1;
    public int health = 1;

    public int GetLevel()
    {
        return level;
    }

    public int GetHealth()
    {
        return health;
    }

    public void Damage(int inAmount, DamagedBy inBy)
    {
        // A dead block is not killed twice.
        if (m_State == BlockState.DEAD)
        {
            return;
        }

        health = Mathf.Max(health - inAmount, 0);
        if (health == 0)
        {
            SetNextState(BlockState.DEAD);
            gameObject.SetActive(false);
            LsEventListener.Broadcast("EVENT_KILL_ENEMY", this);
        }
    }

    /// <summary>
    /// Shows the damage over the block for the given seconds.
    /// </summary>
    public void DisplayDamageDigit(int inAmount, float inSeconds)
    {
        GameObject go = LsObjectPool.Static.Take("DIGIT_EFFECT");
        go.SetActive(true);
        go.transform.SetParent(N5GameMaster.Static.scoreRoot, false);
        go.transform.position = LsUtil.CameraRayIntersectFromWorld(Camera.main, N5GameMaster.Static.gameRoot.transform, transformCache.position);
        N5UIDigitEffect ctlDigit = go.GetComponent<N5UIDigitEffect>();
        ctlDigit.textDigit.text = inAmount.ToString();
        ctlDigit.duration = inSeconds;
        ctlDigit.StartEffect(false);
    }
}
