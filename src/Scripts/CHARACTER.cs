/// <summary>
/// The playable characters; PlayerButton stores the chosen one's name in PlayerPrefs.
/// </summary>
public enum CHARACTER
{
	Frendal,
	Flora,
	Boady,
	George,
	Ayce,
	Luna,
	Pops,
	Celeste,
	Phil,
	Nolyc,
	Doge
}
