using System;
using System.Collections;
using UnityEngine;
using TALNETRO;

/// The ticket meter of the game over panel: score, tickets of the game and the character (booster) bonus, rolled up.
public class ScoreBoard : TotalScore
{
    private const float ROLL_SECONDS = 1.0f;

    public static event Action onScoreUpdate;

    private long _baseTickets;
    private int _characterBonusTicket = -1;

    public long totalTickets { get { return allTickets; } }

    public int CharacterBonusTicket { get { return _characterBonusTicket; } }

    public void Init(long inGameTicket, long scoreTickets, long score)
    {
        _baseTickets = inGameTicket + scoreTickets;
        Init(score, _baseTickets);
        _characterBonusTicket = (int)(allTickets - _baseTickets);
    }

    public void PlayStep()
    {
        StopAllCoroutines();
        StartCoroutine(RollTickets());
    }

    public void PlayLastTotalScore()
    {
        totalTicket.text = Conversion.AddCommas(allTickets);
    }

    public void ResetHighScore()
    {
        StopAllCoroutines();
        _characterBonusTicket = -1;
        _baseTickets = 0L;
        scoreText.text = Conversion.AddCommas(0L);
        totalTicket.text = Conversion.AddCommas(0L);
    }

    private IEnumerator RollTickets()
    {
        float time = 0f;
        while (time < ROLL_SECONDS)
        {
            time += Time.deltaTime;
            long shown = _baseTickets + (long)((allTickets - _baseTickets) * Mathf.Clamp01(time / ROLL_SECONDS));
            totalTicket.text = Conversion.AddCommas(shown);
            yield return null;
        }

        PlayLastTotalScore();
        // the credited tickets (PlayerProfile.DrawPoints) and the level they reach show on the strip once the meter has rolled up
        ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
        ForegroundManager.Instance.stripPanel.UpdateLevelBar();

        if (onScoreUpdate != null)
        {
            onScoreUpdate();
        }
    }
}
