using System;

/// <summary>
/// One playable character of Resources TALNETRO/Data/character (sprite names of its icons).
/// </summary>
[Serializable]
public class CharacterData
{
	public string icon;
	public string unlockIcon;
}
