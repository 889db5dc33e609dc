/// <summary>
/// Names of the animated GUI effects, sent with EVENT_FXGUI_PLAY and EVENT_FXGUI_STOP.
/// </summary>
public class N5SkeletonAnimator
{
    public enum EVENT
    {
        ENABLE_BUTTON_THUNDER,
        ENABLE_BUTTON_SPEAR_TRAP,
        ENABLE_BUTTON_HEAL,
        NEW_RECORD,
        GAIN_GOLD,
    }
}
