using UnityEngine;

/// The game icons of a menu: fade with their panel and show each game's challenge stars.
public class SpriteFade : GameFadeAnimation
{
    public void UpdateChallenge()
    {
        PlayGameButton[] buttons = GetComponentsInChildren<PlayGameButton>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].UpdateChallenge();
        }
    }
}
