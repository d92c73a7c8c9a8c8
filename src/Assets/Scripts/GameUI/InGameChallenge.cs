/*
 * A challenge bar that fills its text from the remaining challenge count and the ticket count. It
 * reads these from PlatformPanelManager when ExclusiveConstants.SINGLE_GAME_PLATFORM is set, and
 * from SceneManager otherwise. A count of int.MaxValue selects a separate text key with colour
 * tags as replacements. In that case Show resets the in-game challenge and destroys the bar
 * instead of sliding it in. Hide, reached when the slide-out ends, does the same reset and
 * destroy.
 */
using TALNETRO;

public class InGameChallenge : InGameBar
{
    public InGameChallenge() : base()
    {
    }

    public override void Initialize()
    {
        int challengeLeft = 0;
        if(ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            challengeLeft = PlatformPanelManager.Instance.GetChallengeNum();
        }
        else
        {
            challengeLeft = SceneManager.Instance.GetChallengeNum();
        }

        string textKey;
        string[] replaces = null;
        string[] colorCode = null;
        //Only works for challenge left for num play

        if (challengeLeft >= int.MaxValue)
        {
            textKey = "TALNETRO.Game.Challenge2";
            // The replacements here are the colour tags themselves, and colorCode stays null.
            replaces = new string[] { "<color=#ffcc00>", "</color>" };
        }
        else
        {
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                // The challenge count is fetched again, not reused from challengeLeft, and passed
                // with the ticket count through Conversion.AddCommas.
                var challengeStr = Conversion.AddCommas(PlatformPanelManager.Instance.GetChallengeNum());
                var ticketStr = Conversion.AddCommas(PlatformPanelManager.Instance.GetChallengeTickets());
                replaces = new string[] { challengeStr, ticketStr };
            }
            else
            {
                var challengeStr = Conversion.AddCommas(SceneManager.Instance.GetChallengeNum());
                var ticketStr = Conversion.AddCommas(SceneManager.Instance.GetChallengeTickets());
                replaces = new string[] { challengeStr, ticketStr };
            }

            textKey = "TALNETRO.Game.Challenge";

            // The levels variant of the text is used only on the single-game platform when the
            // mini-game has levels.
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM && ExclusiveConstants.MINI_GAME_HAS_LEVELS)
                textKey = "TALNETRO.Game.ChallengeLevels";

            // One colour code per replacement string.
            colorCode = new string[] { "ffcc00", "ffcc00" };
        }

        SetText(textKey, replaces, colorCode);
    }

    public override void Show()
    {
        int challengeLeft = 0;
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            challengeLeft = PlatformPanelManager.Instance.GetChallengeNum();
        }
        else
        {
            challengeLeft = SceneManager.Instance.GetChallengeNum();
        }

        //Only works for challenge left for num play
        if (challengeLeft >= int.MaxValue)
        {
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                PlatformPanelManager.Instance.ResetInGameChallenge();
            else
                SceneManager.Instance.ResetInGameChallenge();

            // Destroyed without calling SetPosition, so the bar never appears.
            Destroy(this.gameObject);
        }
        else
        {
            SetPosition();
        }
    }

    public override void Hide()
    {
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            PlatformPanelManager.Instance.ResetInGameChallenge();
        else
            SceneManager.Instance.ResetInGameChallenge();

        Destroy(this.gameObject);
    }
}
