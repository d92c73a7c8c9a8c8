/*
 * Marks one day in a daily bonus row: SetDay(false) shows the check mark and SetDay(true) hides
 * it, and Awake starts every item enabled, so unchecked.
 */
using UnityEngine;

public class DailyBonusItem : MonoBehaviour
{
    public GameObject checkedObject;

    private bool _isEnable;

    #region MonoBehaviours
    private void Awake()
    {
        SetDay(true);
    }
    #endregion

    public void SetDay(bool isEnable)
    {
        _isEnable = isEnable;
        if (_isEnable)
        {
            checkedObject.SetActive(false);
        }
        else
        {
            checkedObject.SetActive(true);
        }
    }
}
