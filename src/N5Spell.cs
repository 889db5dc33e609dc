/// <summary>
/// The spells the player casts, sent with EVENT_SPELL_START and EVENT_SPELL_END.
/// </summary>
public class N5Spell
{
    public enum Type
    {
        THUNDER,
        SPEAR_TRAP,
        HEAL,
    }
}
