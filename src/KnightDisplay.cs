/// <summary>
/// Tab of the knight list view.
/// </summary>
public enum KnightDisplay
{
    NORMAL,
}
