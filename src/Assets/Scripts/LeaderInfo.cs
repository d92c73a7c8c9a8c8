/*
 * A leaderboard row that extends ImageLoader. SetupInfo shows the rank, the score and the
 * shortened name, and immediately starts loading the profile image from its path. CanLoadInOrder
 * lets a caller start the load again later for an active row that is neither loaded nor loading.
 */
using UnityEngine;
using UnityEngine.UI;
using LanlaTix;

public class LeaderInfo : ImageLoader
{

    public Text rankText;
    public Text scoreText;
    string _fullname = string.Empty;
    long _score;
    int _rank;
    string _imagePath;

    public string fullName
    {
        get
        {
            return _fullname;
        }
    }

    public long score
    {
        get
        {
            return _score;
        }
    }

    public int rank
    {
        get
        {
            return _rank;
        }
    }

    void Awake()
    {
        _isPause = false;
        // Leaderboard rows keep the loading spinner hidden.
        _showLoader = false;
    }

    public void SetupInfo(LeaderboardScore info)
    {
        _fullname = info.fullName;
        _score = info.score;
        _rank = info.rank;
        _imagePath = info.profileImage;
        rankText.text = TALNETRO.Conversion.AddCommas(_rank);
        scoreText.text = TALNETRO.Conversion.AddCommas(_score);
        CheckingName(_fullname);

        _isLoaded = false;
        _isLoading = false;
        // The image step starts immediately. An empty or null profileImage shows the default image
        // without a request.
        CheckingLoadImage(info.profileImage);
    }

    public void SetNewScore(long myScore)
    {
        _score = myScore;
        scoreText.text = TALNETRO.Conversion.AddCommas(_score);
    }

    public bool CanLoadInOrder()
    {
        // Reuses the stored path. The call returns true only when it actually started a load.
        if (gameObject.activeSelf && !_isLoaded && !_isLoading)
        {
            _isLoading = true;
            CheckingLoadImage(_imagePath);
            return true;
        }
        return false;
    }
}
