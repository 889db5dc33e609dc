/// <summary>
/// Sound effects by name: COIN_GET is 0 and CANNON_FIRE is 1.
/// </summary>
public enum SOUND_FX
{
    COIN_GET,
    CANNON_FIRE,
}
