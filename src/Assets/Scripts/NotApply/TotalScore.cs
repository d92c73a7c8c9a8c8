/*
 * Fills the score and ticket labels. allTickets holds the ticket count multiplied by the booster
 * factor.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

public class TotalScore : BoosterImageUpdate
{
    public Text scoreText;
    public Text totalTicket;

    private long _totalTicket;
    public long allTickets { get { return _totalTicket; } }

    public void Init(long score, long inGameScoreTickets)
    {
        scoreText.text = Conversion.AddCommas(score);
        var refSize = 110;
        if (scoreText.text.Length > 3)
        {
            // Longer strings shrink the font: six characters give 4.5 / 6 = 0.75, and ceil(110 ×
            // 0.75) = 83.
            float scale = 4.5f / scoreText.text.Length;
            int text_size = Mathf.CeilToInt(refSize * scale);

            scoreText.fontSize = text_size;
        }

        UpdateBooster();

        // UpdateBooster runs before _boosterInfluence is read here.
        _totalTicket = inGameScoreTickets * _boosterInfluence;
        totalTicket.text = Conversion.AddCommas(inGameScoreTickets);
    }
}
