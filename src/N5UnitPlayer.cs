/// <summary>
/// The player who aims and shoots. A round starts in IDLE.
/// </summary>
public class N5UnitPlayer : N5Unit<N5UnitPlayer.al>
{
    public enum al
    {
        IDLE,
        AIM,
        ATTACK,
        STAGE_END,
    }

    public void Reset()
    {
        SetNextState(al.IDLE);
    }

    public void CancelAim()
    {
        if (m_State == al.AIM)
        {
            SetNextState(al.IDLE);
        }
    }
}
