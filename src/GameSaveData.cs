/// <summary>
/// Progress kept between launches by N5Application.
/// </summary>
public class GameSaveData
{
    public int maxWave = 0;
    public int tipKnightManageDisplay = 0;
    public int guideUseKnightManageDisplay = 0;
}
