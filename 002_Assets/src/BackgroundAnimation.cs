/*
 * Drives seven bar images from the audio currently playing on BgmController.Source. Each frame it
 * reads seven output samples and either decays every bar or sets each bar's height from one
 * sample.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundAnimation : MonoBehaviour
{
    public float ScaleMultiplier;
    public float Threshold;
    public float DownRate;

    public Image MusicImage1;
    public Image MusicImage2;
    public Image MusicImage3;
    public Image MusicImage4;
    public Image MusicImage5;
    public Image MusicImage6;
    public Image MusicImage7;

    private void Update()
    {
        float[] spectrum = new float[7];

        // When nothing is playing the method returns early, so the bars keep whatever scale they
        // last had.
        if (BgmController.Source != null && BgmController.Source.isPlaying)
        {
            // Fills the seven slots with output samples from channel index 1.
            BgmController.Source.GetOutputData(spectrum, 1);
        }
        else
        {
            return;
        }

        // Only the first sample decides the branch. With ScaleMultiplier 10 and Threshold 0.5, a
        // sample of 0.03 gives 0.3, so all bars decay. A sample of 0.08 gives 0.8, so each bar is
        // set from its own sample.
        if (Math.Abs(spectrum[0]) * ScaleMultiplier <= Threshold)
        {
            // The y scale is multiplied by DownRate each frame, so 0.9 shrinks a bar by a tenth
            // per frame. The two-argument Vector3 constructor also sets z to 0.
            MusicImage1.transform.localScale = new Vector3(MusicImage1.transform.localScale.x, MusicImage1.transform.localScale.y * DownRate);
            MusicImage2.transform.localScale = new Vector3(MusicImage2.transform.localScale.x, MusicImage2.transform.localScale.y * DownRate);
            MusicImage3.transform.localScale = new Vector3(MusicImage3.transform.localScale.x, MusicImage3.transform.localScale.y * DownRate);
            MusicImage4.transform.localScale = new Vector3(MusicImage4.transform.localScale.x, MusicImage4.transform.localScale.y * DownRate);
            MusicImage5.transform.localScale = new Vector3(MusicImage5.transform.localScale.x, MusicImage5.transform.localScale.y * DownRate);
            MusicImage6.transform.localScale = new Vector3(MusicImage6.transform.localScale.x, MusicImage6.transform.localScale.y * DownRate);
            MusicImage7.transform.localScale = new Vector3(MusicImage7.transform.localScale.x, MusicImage7.transform.localScale.y * DownRate);
        }
        else
        {
            // Bar i's height becomes the absolute value of sample i times ScaleMultiplier. x is
            // kept as it is.
            MusicImage1.transform.localScale = new Vector3(MusicImage1.transform.localScale.x, Math.Abs(spectrum[0]) * ScaleMultiplier);
            MusicImage2.transform.localScale = new Vector3(MusicImage2.transform.localScale.x, Math.Abs(spectrum[1]) * ScaleMultiplier);
            MusicImage3.transform.localScale = new Vector3(MusicImage3.transform.localScale.x, Math.Abs(spectrum[2]) * ScaleMultiplier);
            MusicImage4.transform.localScale = new Vector3(MusicImage4.transform.localScale.x, Math.Abs(spectrum[3]) * ScaleMultiplier);
            MusicImage5.transform.localScale = new Vector3(MusicImage5.transform.localScale.x, Math.Abs(spectrum[4]) * ScaleMultiplier);
            MusicImage6.transform.localScale = new Vector3(MusicImage6.transform.localScale.x, Math.Abs(spectrum[5]) * ScaleMultiplier);
            MusicImage7.transform.localScale = new Vector3(MusicImage7.transform.localScale.x, Math.Abs(spectrum[6]) * ScaleMultiplier);
        }
    }
}
