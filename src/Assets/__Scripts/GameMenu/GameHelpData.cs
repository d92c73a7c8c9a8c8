using System;

/// <summary>
/// One step of a game's finger tutorial (Resources/Help).
/// </summary>
[Serializable]
public class GameHelpData
{
    public GameHelpFinger[] fingers;
}
