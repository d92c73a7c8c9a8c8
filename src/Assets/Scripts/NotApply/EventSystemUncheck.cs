/*
 * Turns off the assigned StandaloneInputModule in Awake, so the field must be assigned beforehand.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemUncheck : MonoBehaviour
{


    // Use this for initialization
    void Awake()
    {
        standaloneInput.enabled = false;
    }

    public StandaloneInputModule standaloneInput;
}
