/*
 * Colours a row of meter images up to a level worked out from a ticket value. Initialize sets the
 * level, then the IsAvailiable setter paints meters 0 to that level in the unlocked or locked
 * colour and the rest white. Init builds the meter list once, from the first Image under each
 * child.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterBar : MonoBehaviour {
	
    private const float INCREMENT = 0.2F;
    private Image[] meters;
	
	public Color ticketsUnlocked = Color.white;
    public Color ticketsLocked = Color.white;
	
    private bool _isUnlocked;
    public bool IsAvailiable {
		get {
			return _isUnlocked;
		}
		set {
			_isUnlocked = value;
            Init();
			
			// Reads _index, so set this after Initialize; before that, _index is 0 and only the
			// first meter is coloured.
			for(int i=0; i<_length; i++)
			{
                if (i <= _index)
				{
                    if (_isUnlocked) {
                        meters[i].color = ticketsUnlocked;
                    }
                    else {
                        meters[i].color = ticketsLocked;
                    }
                }
                else {
                    meters[i].color = Color.white;
                }
			}
		}
	}

    private int _index;
    private int _length;

	void Awake()
	{
        Init();
	}

    void Init()
    {
        // The guard makes the build run once; with no children, _length stays 0 and the scan
        // repeats on each call.
        if (_length == 0)
        {
            meters = new Image[transform.childCount];
            
            int i = 0;
            foreach (Transform t in transform)
            {
                meters[i] = t.GetComponentInChildren<Image>();
                i++;
            }

            _length = meters.Length;
        }
    }
	
    public void Initialize(float tickets)
    {
        Init();
        // Each 0.2 above 1 adds one meter. Example: 1.6 gives 0.6 / 0.2 = 3, so meters 0 to 3 are
        // coloured; 1.0 gives 0, and 0.8 gives -1, which colours none.
        _index = Mathf.RoundToInt((tickets - 1F) / INCREMENT);
    }
}
