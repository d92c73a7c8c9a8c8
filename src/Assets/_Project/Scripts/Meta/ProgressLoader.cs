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
            int v = (int) ( value * 100f );
            string t = v.ToString() + "%";
            text.ReplaceWithString(new string[] { t }, null);
        }
    }
}
