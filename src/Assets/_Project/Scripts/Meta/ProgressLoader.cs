/*
 * Mirrors one progress value onto an optional slider and an optional text as a truncated
 * percentage, skipping whichever reference is unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressLoader : MonoBehaviour {

    public Slider slider;
    public LocalizedTextUI text;

    public void UpdateProgress(float value) {

        if(slider != null) {
            slider.value = value;
        }

        if(text != null) {
            // The cast truncates, so 0.999 shows as 99%.
            int percent = (int) ( value * 100f );
            string percentText = percent.ToString() + "%";
            text.ReplaceWithString(new string[] { percentText }, null);
        }
    }
}
