/*
 * Shows and hides a black Image overlay at 0.8 alpha, deactivating its GameObject on hide.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TALNETRO;

public class TalnetroAdForeground : MonoBehaviour
{
    [SerializeField]
    Image backOverlay;

    float _startAlpha = 0.8f;
    bool _isLoading = false;
    bool _oldBackDrop = false;

    void Awake()
    {
        if (backOverlay == null)
            backOverlay = GetComponent<Image>();
    }

    public void Init()
    {
        if (backOverlay == null)
            backOverlay = GetComponent<Image>();
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Color tmp = Color.black;
        tmp.a = _startAlpha;
        backOverlay.color = tmp;
        backOverlay.enabled = true;
    }

    /// <summary>
    /// The color is reset first. While _isLoading is set, the object stays active and the overlay's
    /// visibility follows _oldBackDrop. Otherwise both the overlay and the object are turned off.
    /// </summary>
    public void Hide()
    {
        Color tmp = Color.black;
        tmp.a = _startAlpha;
        backOverlay.color = tmp;
        if (_isLoading)
        {
            if (_oldBackDrop)
                backOverlay.enabled = true;
            else
                backOverlay.enabled = false;
        }
        else
        {
            backOverlay.enabled = false;
            gameObject.SetActive(false);
        }
    }
}
