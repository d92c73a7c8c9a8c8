using System;

/// A game of the platform (set in the scene) and the asset bundle that holds it.
[Serializable]
public class GameInfo : AssetInfo
{
	public GameId Id;
	/// <summary>
	/// Used as the game id in ScoreManager's queue keys and credit entries.
	/// </summary>
	public string IdAsString;
	public string GameName;
	public string ScoreEventID;
	public string CharacterBonusEvent;
	public bool IsSlot;
}
