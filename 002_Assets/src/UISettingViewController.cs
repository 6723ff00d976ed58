/*
 * Copies each slider's value into its text label when the matching Change method is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettingViewController : MonoBehaviour
{
    public Text VolumeText;
    public Text SeText;
    public Slider VolumeSlider;
    public Slider SeSlider;


    public void ChangeVolumeSlider()
    {
        VolumeText.text = VolumeSlider.value.ToString();
    }

    public void ChangeSeSlider()
    {
        SeText.text = SeSlider.value.ToString();
    }

}
