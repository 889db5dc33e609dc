/// <summary>
/// The player who aims and shoots. A round starts in IDLE.
/// </summary>
public class N5UnitPlayer : N5Unit<N5UnitPlayer.PlayerState>
{
    public enum PlayerState
    {
        IDLE,
        AIM,
        ATTACK,
        STAGE_END,
    }

    public void Reset()
    {
        SetNextState(PlayerState.IDLE);
    }

    public void CancelAim()
    {
        if (m_State == PlayerState.AIM)
        {
            SetNextState(PlayerState.IDLE);
        }
    }
}
