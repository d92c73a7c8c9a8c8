/*
 * A tutorial bar that shows the current game's name, split by Conversion's SeperateByCapLetter.
 * The name comes from PlatformPanelManager in single-game platform mode and from SceneManager
 * otherwise. Show just starts the base slide-in. Hide resets the tutorial bar state on the
 * matching manager and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

public class InGameTutorialBar : InGameBar
{
    public Text GameText;

    public InGameTutorialBar() : base()
    {
    }

    public override void Initialize()
    {
        if(ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            GameText.text = PlatformPanelManager.Instance.gameInfo.GameName.SeperateByCapLetter();
        }
        else
        {
            GameText.text = SceneManager.Instance.gameInfo.IdAsString.SeperateByCapLetter();
        }

        var textLength = GameText.text.Length;
        // Names longer than 16 characters get font size 28; shorter names keep the inspector size.
        if(textLength > 16)
        {
            GameText.fontSize = 28;
        }
    }

    public override void Show()
    {
        SetPosition();
    }

    public override void Hide()
    {
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            PlatformPanelManager.Instance.ResetInGameTutBar();
        else
            SceneManager.Instance.ResetInGameTutBar();

        Destroy(this.gameObject);
    }
}
