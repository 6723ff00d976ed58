/*
 * Tracks whether in-app billing is available: Start keeps the object alive across scenes,
 * subscribes to the plugin's supported and not-supported events, then initializes the plugin, and
 * quitting unbinds its service.
 */
using UniRx;
using Assets.Scripts.Components.Common;
using UnityEngine;

public class GoogleIABController : SingletonMonoBehaviour<GoogleIABController>
{


    private void Start()
    {
        DontDestroyOnLoad(gameObject);

        Prime31.GoogleIABRx.ObservableGoogleIAB.OnBillingSupportedAsObservable(gameObject).Subscribe(_ =>
        {
            IsBillingSupported = true;
        });
        Prime31.GoogleIABRx.ObservableGoogleIAB.OnBillingNotSupportedAsObservable(gameObject).Subscribe(_ =>
        {
            IsBillingSupported = false;
        });
        Prime31.GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY");
    }

    /// <summary>
    /// アプリ終了時のPlugin終了処理
    /// </summary>
    private void OnApplicationQuit()
    {
        Prime31.GoogleIAB.unbindService();
    }

    /// <summary>
    /// Reads false until the supported event arrives, so callers see false while the plugin is
    /// still starting.
    /// </summary>
    public bool IsBillingSupported { get; private set; }
}
