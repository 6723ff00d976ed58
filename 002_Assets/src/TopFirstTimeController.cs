/*
 * First-launch panel that shows an intro panel, then a confirmation panel with legal links and
 * yes/no choices. Agreeing creates a device identity if none exists, registers a tutorial user on
 * the server, saves the credentials to PlayerPrefs and passes the reply to
 * TopManager.OnDownloaded. Refusing only shows a notice with an OK button that brings the choices
 * back. The saved credentials are what TopManager.CheckNewInstall looks for, so later launches
 * skip this panel.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.GlobalNavigator;
using System;
using System.Collections;
using Burst.Shared.Dto.Top;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TopFirstTimeController : TopAbstractController
{
    public GameObject PelvitroPanel;
    public GameObject ConfirmationPanel;
    public GameObject LegalTextPanel;
    public Transform LegalParent;
    public Font SystemFont;
    public GameObject Background;
    public Button YesButton;
    public Button NoButton;
    public Button OKButton;
    public Button TermsOfUseButton;
    public Button PrivacyPolictButton;
    public Button CloseLegalButton;
    public GameObject LoadingImageSetterParent;

    public override TopAbstractController CurrentController
    {
        get { return this; }
    }
    public override TopAbstractController NextController { get { return SingletonMonoBehaviour<TopManager>.Instance.TopController; } }
    public override string Title { get { return string.Empty; } }

    private IEnumerator Start()
    {
        // Polls once per frame until the TopManager singleton exists, because Init and every
        // handler below use it. Once it exists, the body runs a single time and the coroutine
        // ends.
        while (true)
        {
            if (SingletonMonoBehaviour<TopManager>.Exists)
            {
                Init();

                PelvitroPanel.SetActive(true);

                // The legal URLs are built from SettingsItem, which TopManager fills from the
                // startup API, so they rely on that request having returned.
                TermsOfUseButton.OnClickResistOverlapAction(() =>
                {
                    Application.OpenURL(OfficialSiteUtil.GetTermsOfUseUrl(SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem));
                });
                PrivacyPolictButton.OnClickResistOverlapAction(() =>
                {
                    Application.OpenURL(OfficialSiteUtil.GetPrivacyPolicyUrl(SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem));
                });
                CloseLegalButton.OnClickResistOverlapAction(() =>
                {
                    SwitchPanel(Panel.Confirmation);
                });

                YesButton.OnClickResistOverlapAction(() =>
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(true);

                    SingletonMonoBehaviour<TopManager>.Instance.DisposeAndNew();

                    // Values already held by GlobalObject are kept, so only missing ones are
                    // generated. Each new value is a GUID in lowercase with its four hyphens
                    // removed, giving 32 hex characters.
                    if (string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalObject>.Instance.DeviceGuid))
                    {
                        SingletonMonoBehaviour<GlobalObject>.Instance.DeviceGuid = Guid.NewGuid().ToString().ToLower().Replace("-", string.Empty);
                    }
                    if (string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalObject>.Instance.DevicePassword))
                    {
                        SingletonMonoBehaviour<GlobalObject>.Instance.DevicePassword = Guid.NewGuid().ToString().ToLower().Replace("-", string.Empty);
                    }

                    var param = new UserDeviceParameter
                        {
                            DeviceGuid = SingletonMonoBehaviour<GlobalObject>.Instance.DeviceGuid,
                            Password = SingletonMonoBehaviour<GlobalObject>.Instance.DevicePassword,
                            DeviceModel = GlobalObject.DeviceModel,
                            OperatingSystem = GlobalObject.OperatingSystem
                        };
                    RequestApi(param);
                }, 2);

                NoButton.OnClickResistOverlapAction(() =>
                {
                    // Refusal only swaps the buttons for a notice and OK, and nothing is sent.
                    Background.SetActive(true);
                    OKButton.gameObject.SetActive(true);
                    YesButton.gameObject.SetActive(false);
                    NoButton.gameObject.SetActive(false);
                });

                OKButton.OnClickResistOverlapAction(() =>
                {
                    YesButton.gameObject.SetActive(true);
                    NoButton.gameObject.SetActive(true);
                    OKButton.gameObject.SetActive(false);
                    Background.SetActive(false);
                });

                // Hides the loading indicator that TopManager started, then keeps the intro panel
                // up for four seconds.
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

                yield return new WaitForSeconds(4);

                // Fades from the intro panel to the confirmation panel, and hides the system voice
                // panel when done.
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new GameObject[] { PelvitroPanel }, new GameObject[] { ConfirmationPanel }, string.Empty, string.Empty, null, null, null,
                    () =>
                    {
                        SingletonMonoBehaviour<TopManager>.Instance.SwitchSystemVoicePanel(false);
                    }));
                yield break;
            }
            else
            {
                yield return null;
            }
        }
    }

    private enum Panel
    {
        Confirmation,
    }
    /// <summary>
    /// Only Confirmation exists. It returns from the legal text to the confirmation panel through
    /// TopManager.SwitchPanel.
    /// </summary>
    private void SwitchPanel(Panel nextPanel)
    {
        switch (nextPanel)
        {
            case Panel.Confirmation:
                StartCoroutine(SingletonMonoBehaviour<TopManager>.Instance.SwitchPanel(new[] { LegalTextPanel }, new[] { ConfirmationPanel }));
                break;
        }
    }

    private void RequestApi(UserDeviceParameter param)
    {
        // Posts the device parameter. On success it requires a TutorialUser, persists the
        // credentials under the same two keys that CheckNewInstall reads, and forwards the reply.
        // ApiUtil.OnFail gets a retry callback that resends the same param.
        ObservableAPI.PostApiAsync<UserDeviceParameter, TopDto>("api/TopApi/CreateTutorialUser", param)
            .Subscribe(result =>
            {
                if (result.TutorialUser == null)
                {
                    throw new ApplicationException("device has created, but TutorialUser is null");
                }

                PlayerPrefs.SetString("?0naoRGE&P&kty9z", SingletonMonoBehaviour<GlobalObject>.Instance.DeviceGuid);
                PlayerPrefs.SetString("Wx3-qBrOpf2SiM3I", SingletonMonoBehaviour<GlobalObject>.Instance.DevicePassword);
                PlayerPrefs.Save();

                SingletonMonoBehaviour<TopManager>.Instance.OnDownloaded(result);
            }, ex => { ApiUtil.OnFail(ex, () => { RequestApi(param); }); });
    }
}
