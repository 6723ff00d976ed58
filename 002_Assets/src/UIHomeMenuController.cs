/*
 * Sets up the home menu's buttons. Most of them load a scene and pass BackAction along with it.
 * The legal-document buttons open URLs built from the global SettingsItem. The Everyplay button
 * shows Everyplay after a short delay. The induction button stays as configured until
 * SwitchButtons decides whether it is shown and wired.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using System.Collections;
using UnityEngine;

public class UIHomeMenuController : MonoBehaviour
{
    public UnityEngine.UI.Button InductionButton;
    public UnityEngine.UI.Button SettingsButton;
    public UnityEngine.UI.Button PushNotificationSettingsButton;
    public UnityEngine.UI.Button AutoSellSettingsButton;
    public UnityEngine.UI.Button DataTransferButton;
    public UnityEngine.UI.Button ContactButton;
    public UnityEngine.UI.Button ChangeNicknameButton;
    public UnityEngine.UI.Button ResetPlayerButton;
    public UnityEngine.UI.Button ActOnSettlementButton;
    public UnityEngine.UI.Button ActOnSpecifiedCommercialTransactionsButton;
    public UnityEngine.UI.Button TermsOfUseButton;
    public UnityEngine.UI.Button PrivacyPolicyButton;
    public UnityEngine.UI.Button EveryplayButton;

    private void Start()
    {
        // Every scene loaded from this menu gets the same BackAction. Any return path therefore
        // reloads HomeScene with HomeShowMenu set.
        SettingsButton.OnClickLoadScene("SettingsScene", BackAction);
        PushNotificationSettingsButton.OnClickLoadScene("PushNotificationSettings", BackAction);
        AutoSellSettingsButton.OnClickLoadScene("AutoSellSettingsScene", BackAction);
        DataTransferButton.OnClickLoadScene("DataTransferScene", BackAction);
        ContactButton.OnClickLoadScene("ContactScene", BackAction);
        ChangeNicknameButton.OnClickLoadScene("ChangeNicknameScene", BackAction);
        ResetPlayerButton.OnClickLoadScene("ResetPlayerScene", BackAction);
        // Each URL is built when the button is clicked, not at Start, so it reflects the
        // SettingsItem as it is at that moment.
        ActOnSettlementButton.OnClickResistOverlapAction(() => { Application.OpenURL(OfficialSiteUtil.GetFdmlUrl(GlobalObject.Instance.SettingsItem));});

        ActOnSpecifiedCommercialTransactionsButton.OnClickResistOverlapAction(() =>
        {
            var url = OfficialSiteUtil.GetSctlUrl(GlobalObject.Instance.SettingsItem);
            Application.OpenURL(url);
        });

        TermsOfUseButton.OnClickResistOverlapAction(() => { Application.OpenURL(OfficialSiteUtil.GetTermsOfUseUrl(GlobalObject.Instance.SettingsItem));});
        PrivacyPolicyButton.OnClickResistOverlapAction(() => { Application.OpenURL(OfficialSiteUtil.GetPrivacyPolicyUrl(GlobalObject.Instance.SettingsItem));});
        // The coroutine runs on this component, so destroying or deactivating the menu during the
        // 0.3-second wait stops it before Everyplay.Show is called.
        EveryplayButton.OnClickResistOverlapAction(() => { StartCoroutine(ShowEveryplay());});
    }

    /// <summary>
    /// With false, the button is hidden and no click handler is attached here. With true, it is
    /// shown and set to load InductionBanner.
    /// </summary>
    public void SwitchButtons(bool isOpenInductionBanner)
    {
        InductionButton.gameObject.SetActive(isOpenInductionBanner);
        if (isOpenInductionBanner)
        {
            InductionButton.OnClickLoadScene("InductionBanner", BackAction);
        }
     }

    private static IEnumerator ShowEveryplay()
    {
        yield return new WaitForSeconds(0.3f);
        Everyplay.Show();
    }

    /// <summary>
    /// The flag is set before LoadScene is called, so it is already true when HomeScene starts
    /// loading.
    /// </summary>
    private static void BackAction()
    {
        GlobalObject.Instance.HomeShowMenu = true;
        GlobalNavigatorController.Instance.LoadScene("HomeScene");
    }
}
