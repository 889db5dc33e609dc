/// <summary>
/// Shared constants: one day in seconds, 24 × 60 × 60 = 86400.
/// </summary>
public static class N5Const
{
    public const int _TIME_SECONDS_24HOURS = 86400;
}
