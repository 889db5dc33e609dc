/// <summary>
/// Background music tracks, with one entry, BGM_1, at value 0.
/// </summary>
public enum SOUND_BGM
{
    BGM_1,
}
