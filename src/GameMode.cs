/// <summary>
/// Members take 0 and 1 in declaration order.
/// </summary>
public enum GameMode
{
    NORMAL,
    QUICK,
}
