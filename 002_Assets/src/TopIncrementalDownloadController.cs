/*
 * Download screen that loads character asset bundles 1 to 50 one after another. After each load it
 * updates a counter, a fill bar and a percentage, then unloads that bundle. A light image spins
 * while this runs, and the display switches to a completed state at the end.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.UI;

public class TopIncrementalDownloadController : TopAbstractController
{
    /// <summary>
    /// Degrees added per frame. At 60 frames per second, the light turns 180 degrees each second.
    /// </summary>
    private const float AnimationSpeed = 3f;

    public Text ProgressText;
    public Image ProgressImage;
    public Text BunshiText;
    public Image BarImage;
    public Text BunboText;
    public Text LoadingText;
    public Image LightImage;

    private IEnumerator _lightRotateCoroutine;

    public override TopAbstractController CurrentController
    {
        get { return this; }
    }
    public override TopAbstractController NextController { get { return SingletonMonoBehaviour<TopManager>.Instance.TopController; } }
    public override string Title { get { return string.Empty; } }

    private IEnumerator Start()
    {
        int downloadCount = 50;

        ProgressText.text = "追加データをダウンロード中";

        BunshiText.text = "0";
        BunboText.text = downloadCount.ToString();

        yield return new WaitForSeconds(2);

        StartLightRotate();

        for (int i = 1; i <= downloadCount; i++)
        {
            AssetBundleStruct assetBundle = CharacterAssetBundle.GetFullAssetBundlePath(i);

            var request = AssetBundleManager.LoadAssetAsync<object>(assetBundle.AssetBundlePath, assetBundle.AssetName);
            // A null request ends the coroutine here, before the completed state is set.
            if (request == null)
            {
                yield break;
            }

            while (!request.IsDone())
            {
                yield return null;
            }

            // For example, i = 25 gives 25 / 50 = 0.5, shown as LOADING 50%, with 25 in
            // BunshiText.
            ProgressImage.fillAmount = (float)i / downloadCount;

            LoadingText.text = "LOADING " + ProgressImage.fillAmount.ToString("0%");
            BunshiText.text = i.ToString();

            AssetBundleManager.UnloadAssetBundle(assetBundle.AssetBundlePath);
        }

        StopLightRotate();

        ProgressText.text = "COMPLETED";
        // BarImage and BunboText take BunshiText's color.
        BarImage.color = BunboText.color = BunshiText.color;
    }

    private void StartLightRotate()
    {
        _lightRotateCoroutine = LightRotate();

        LightImage.enabled = true;

        StartCoroutine(_lightRotateCoroutine);
    }

    private void StopLightRotate()
    {
        // Needs the enumerator stored by StartLightRotate, so these two calls must be paired.
        StopCoroutine(_lightRotateCoroutine);

        LightImage.enabled = false;
    }

    private IEnumerator LightRotate()
    {
        while (true)
        {
            LightImage.transform.Rotate(Vector3.back * AnimationSpeed);
            yield return null;
        }
    }
}
