/// <summary>
/// Chooses which AudioManager volume (music, effects or voice-over) scales a Sound.
/// </summary>
public enum SoundType
{
	MUSIC,
	SFX,
	VO
}
