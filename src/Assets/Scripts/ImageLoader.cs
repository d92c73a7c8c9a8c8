/*
 * Base for UI rows that display a user name and a downloaded picture. CheckingName shortens the
 * name to fit. CheckingLoadImage picks a URL, either an explicit path or a Facebook Graph picture
 * built from an id, or shows the default image. LoadImage clears any earlier sprite and request,
 * then runs the WaitForLoading coroutine. That coroutine polls a WWW request for up to three
 * seconds, builds and scales a sprite on success, and falls back to the default image on timeout,
 * error or a missing texture. Loads interrupted by disabling are marked paused and restarted when
 * the object is enabled again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using LanlaTix;

public class ImageLoader : MonoBehaviour
{
    /// <summary>
    /// Seconds, summed from Time.deltaTime, that a download may run before the default image is
    /// shown.
    /// </summary>
    const float TIME_OUT = 3f;
    const int MAX_CHAR = 20;

    public GameObject imageDefault;
    public GameObject loading;
    public Text userName;
    public Image userImage;

    protected Sprite _sprite;
    protected string _link;
    /// <summary>
    /// Set when the object is disabled mid-load, so OnEnable restarts the download from _link.
    /// </summary>
    protected bool _isPause;
    protected bool _isLoaded;
    protected bool _isLoading;
    /// <summary>
    /// Derived rows may turn this off to keep the spinner hidden during downloads.
    /// </summary>
    protected bool _showLoader = true;

    float _timeOut;
    WWW _www;

#region PROPERTIES
    public Sprite sprite
    {
        get
        {
            return _sprite;
        }
    }

    public bool IsLoaded
    {
        get
        {
            return _isLoaded;
        }
    }

    public bool IsLoading
    {
        get
        {
            return _isLoading;
        }
    }

#endregion

    void Awake()
    {
        _isPause = false;
    }

    void OnEnable()
    {
        // Unity stops coroutines when an object is disabled, so an interrupted download is
        // restarted here from scratch.
        if (_isLoading && _isPause && _link != null)
        {
            _isPause = false;
            LoadImage();
        }
    }

    void OnDisable()
    {
        if (_isLoading)
        {
            _isPause = true;
        }
    }

    public void Cleanup()
    {
        // Only the Sprite object is destroyed here. The UnloadUnusedAssets call below is what can
        // release textures that are no longer referenced.
        if (_sprite != null)
        {
            Destroy(_sprite);
            _sprite = null;
        }
        
        if (_www != null)
        {
            _www.Dispose();
            _www = null;
        }
        Resources.UnloadUnusedAssets();
    }

#region VIRTUAL FUNCTIONS
    protected virtual void CheckingName(string myName)
    {
        CheckingName(myName, MAX_CHAR);
    }

    protected void CheckingName(string myName, int maxChar)
    {
        if (maxChar > 0)
        {
            string nameInput = myName;
            if (string.IsNullOrEmpty(nameInput))
            {
                userName.text = "No name";
            } else {
                // Everything from the first "$&$" onward is dropped before the length is measured.
                if (nameInput.IndexOf("$&$") != -1)
                {
                    nameInput = nameInput.Substring(0, nameInput.IndexOf("$&$"));
                }

                if (nameInput.Length > maxChar)
                {
                    // For long names, an e-mail keeps the part before the first '@'. A name with
                    // spaces becomes the first word plus the second word's initial: with limit 20,
                    // "jonathan christophers" (21 chars) gives FirstCapLetter("jonathan") + " C.".
                    // A one-character second word is uppercased without a period. Any other long
                    // name is cut to maxChar characters.
                    if (nameInput.IndexOf("@") != -1)
                    {
                        string[] name = nameInput.Split('@');
                        userName.text = TALNETRO.Conversion.FirstCapLetter(name[0]);
                    } else if (nameInput.IndexOf(" ") != -1)
                    {
                        string[] name = nameInput.Split(' ');
                        if (name.Length > 1)
                        {
                            if (name[1].Length > 1)
                                userName.text = TALNETRO.Conversion.FirstCapLetter(name[0]) + " " + name[1].Substring(0, 1).ToUpper() + ".";
                            else
                                userName.text = TALNETRO.Conversion.FirstCapLetter(name[0]) + " " + name[1].ToUpper();
                        } else
                            userName.text = TALNETRO.Conversion.FirstCapLetter(name[0]);
                    } else
                    {
                        userName.text = nameInput.Substring(0, maxChar);
                    }
                } else
                {
                    userName.text = nameInput;
                }
            }
        } else
        {
            // A limit of zero or below shows the name unchanged.
            userName.text = myName;
        }
    }

    protected virtual void CheckingLoadImage(string imagePath, string fbId = "")
    {
        // An explicit path wins over a Facebook id. With neither, the default image is shown and
        // no request is made.
        if (!string.IsNullOrEmpty(imagePath))
        {
            _link = imagePath;
            LoadImage();
        } else
        {
            if (!string.IsNullOrEmpty(fbId))
            {
                _link = "https://graph.facebook.com/" + fbId + "/picture?type=normal";
                LoadImage();
            } else
            {
                ShowDefault();
            }
        }
    }
#endregion

    protected void ShowFBImage()
    {
        loading.SetActive(false);
        _isLoading = false;

        // The downloaded picture is shown by activating userImage's parent; the default image
        // hides it.
        userImage.transform.parent.gameObject.SetActive(true);
        imageDefault.SetActive(false);
    }

    protected void ShowDefault()
    {
        loading.SetActive(false);
        _isLoading = false;

        imageDefault.SetActive(true);
        userImage.transform.parent.gameObject.SetActive(false);
        _sprite = null;
    }

    protected void LoadImage()
    {
        // Cleanup nulls _sprite, so the check below always passes and every call starts a new
        // download.
        Cleanup();

        if (_sprite == null)
        {
            // The default image stays visible behind the spinner until the download ends.
            imageDefault.SetActive(true);
            if (_showLoader)
            {
                loading.SetActive(true);
            }
            else
            {
                loading.SetActive(false);
            }

            _isLoading = true;
            StartCoroutine(WaitForLoading(_link));
        }
    }

    /// <summary>
    /// The scale makes the texture's shorter side fill the matching side of userImage's current
    /// size, and the longer side overflows. A 100×200 texture in a 150×150 rect gives ratio 150/100
    /// = 1.5 and a 150×300 image.
    /// </summary>
    protected void SetSprite(Sprite sprite)
    {
        if (sprite != null)
        {
            _sprite = sprite;
            float width = _sprite.texture.width;
            float height = _sprite.texture.height;
            float ratio;

            if (width < height)
            {
                ratio = userImage.rectTransform.sizeDelta.x / width; 
            } else
            {
                ratio = userImage.rectTransform.sizeDelta.y / height;
            }

            width *= ratio;
            height *= ratio;
            
            userImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            userImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            userImage.sprite = _sprite;
            ShowFBImage();
        }
    }

    IEnumerator WaitForLoading(string url)
    {
        // Disposing any earlier request first keeps a single WWW live per loader.
        _timeOut = 0;
        if (_www != null)
        {
            _www.Dispose();
            _www = null;
        }
        _www = new WWW (url);

        // Polls once per frame. The loop ends when the request completes or when 3 seconds of
        // frame time have accumulated.
        while (_www != null && !_www.isDone && _timeOut < TIME_OUT)
        {
            _timeOut += Time.deltaTime;
            yield return new WaitForEndOfFrame ();
        }

        if (_timeOut >= TIME_OUT)
        {
            _www.Dispose();
            _www = null;
            ShowDefault();
        } else
        {
            // Reached only when the request finished in time, so this yield returns at once.
            yield return _www;

            if (_www != null && !string.IsNullOrEmpty(_www.error))
            {
                _www.Dispose();
                _www = null;
                ShowDefault();
            } else if (_www != null && _www.texture != null)
            {
                Texture2D texture = _www.texture;
                // The pivot is centred at 100 pixels per unit. The scaling below follows the same
                // rule as SetSprite.
                _sprite = Sprite.Create(texture, new Rect (0.0f, 0.0f, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 100.0f);
                float width = texture.width;
                float height = texture.height;
                float ratio;

                if (width < height)
                {
                    ratio = userImage.rectTransform.sizeDelta.x / width; 
                } else
                {
                    ratio = userImage.rectTransform.sizeDelta.y / height;
                }

                width *= ratio;
                height *= ratio;

                userImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                userImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

                userImage.sprite = _sprite;

                // Setting _isLoaded stops CanLoadInOrder in derived rows from loading again.
                _isLoaded = true;
                _www.Dispose();
                _www = null;
                ShowFBImage();
            } else
            {
                if (_www != null)
                {
                    _www.Dispose();
                }
                _www = null;

                ShowDefault();
            }
        }
    }
}
