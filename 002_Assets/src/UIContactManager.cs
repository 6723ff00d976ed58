/*
 * Runs the contact screen, which moves between a selection panel, an opinion form and an inquiry
 * panel through GlobalNavigatorController.SwitchPanel, each with its own title and back action.
 * Start wires the buttons and keeps the opinion send button enabled only while the input is
 * non-empty. It opens the inquiry panel instead of the selection panel when
 * GlobalObject.ContactShowInquiry was set before the scene loaded, clearing the flag on use.
 * Opinions are posted to the server, with failures handed to ApiUtil.OnFail. Inquiries open a mail
 * draft prefilled with player and device details, and the help and FAQ buttons set origin flags in
 * GlobalObject before moving to the help scene.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using System;
using System.Linq;
using Assets.Scripts.Core.Logging;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Contact;

public partial class UIContactManager : SingletonMonoBehaviour<UIContactManager>
{
    /// <summary>
    /// Selects which of the three panels SwitchPanel shows; the other two are hidden.
    /// </summary>
    private enum Panel
    {
        Select,
        Opinion,
        Inquiry
    }

    /// <summary>選択パネル</summary>
    public GameObject SelectPanel;

    /// <summary>ご意見BOX選択パネル</summary>
    public GameObject OpinionPanel;

    /// <summary>お問い合わせパネル</summary>
    public GameObject InquiryPanel;

    /// <summary>ご意見BOXボタン</summary>
    public Button TopOpinionButton;

    /// <summary>ご意見BOXボタン</summary>
    public Button OpinionButton;

    /// <summary>お問い合わせボタン</summary>
    public Button InquiryButton;

    /// <summary>ご意見入力欄</summary>
    public InputField OpinionInputField;

    /// <summary>ご意見送信ボタン</summary>
    public Button OpinionSendButton;

    public CanvasGroup OpinionSendButtonCanvasGroup;

    /// <summary>お問い合わせ送信ボタン</summary>
    public Button InquirySendButton;

    /// <summary>ヘルプボタン</summary>
    public Button HelpButton;

    /// <summary>よくある質問</summary>
    public Button PopularQuestionButton;

    /// <summary>
    /// Set by the opinion button on the inquiry panel so that the opinion panel's back button
    /// returns to inquiry; SwitchPanel reads it and clears it.
    /// </summary>
    private bool _toInquiryFromOpinion;

    /// <summary>
    /// Help and FAQ open the help scene, whose back button returns here; from Help the inquiry
    /// panel opens again.
    /// </summary>
    private void Start()
    {
        TopOpinionButton.OnClickResistOverlapAction(ButtonOnOpinionClickListener);
        OpinionButton.OnClickResistOverlapAction(ButtonOnOpinionFromInquiryClickListener);
        InquiryButton.OnClickResistOverlapAction(ButtonOnInquiryClickListener);
        InquirySendButton.OnClickResistOverlapAction(OnInquirySendButtonClickListener);
        OpinionSendButton.OnClickResistOverlapAction(SendOpinion);
        HelpButton.AddListenerForNavigate(OnInquiryButtonClickListener, "HelpScene", OnHelpButtonClickListener);
        PopularQuestionButton.AddListenerForNavigate(OnPopularQuestionPondButtonClickListener, "HelpScene", OnPopularQuestionButtonClickListener);

        // Applies the initial state once, because onValueChanged fires only on later edits.
        ChangeInquirySendButtonEnabled(IsNotEmpty(OpinionInputField.text));
        OpinionInputField.onValueChanged.AsObservable().Select(IsNotEmpty).Subscribe(ChangeInquirySendButtonEnabled);

        if (GlobalObject.Instance.ContactShowInquiry)
        {
            // Cleared on use so that a later visit opens the selection panel.
            GlobalObject.Instance.ContactShowInquiry = false;
            SwitchPanel(Panel.Inquiry);
        }
        else
        {
            SwitchPanel(Panel.Select);
        }
    }

    private void SendOpinion()
    {
        // On success the field is cleared and a notice leads back to the home scene; on error
        // ApiUtil.OnFail receives SendOpinion.
        ObservableAPI.PostApiAsync("api/ContactApi/SendOpinion", new OpinionParamter { Opinion = OpinionInputField.text })
            .Subscribe(SendOpinionOnNext, SendOpinionOnError);
    }

    /// <summary>送信成功時の処理</summary>
    private void OnSuccess()
    {
        OpinionInputField.text = String.Empty;

        NoticeManager.Instance.CreateNoticeShort(
            "送信完了",
            string.Join(Environment.NewLine,
                new[] { "送信が完了致しました。", "今後の改善につながる様、" , "善処させて頂きます。" }), "OK",
            () =>
            {
                // Sets HomeShowMenu false before returning home, where the selection panel's back
                // action sets it true.
                GlobalObject.Instance.HomeShowMenu = false;
                GlobalNavigatorController.Instance.LoadScene("HomeScene");
            });
    }

    private void SwitchPanel(Panel nextPanel)
    {
        UnityEngine.Events.UnityAction panel1Action;
        switch (nextPanel)
        {
            case Panel.Select:
                // Back from the selection panel leaves the contact scene for the home scene with
                // HomeShowMenu set.
                StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] { OpinionPanel, InquiryPanel }, new[] { SelectPanel }, "ご意見・お問い合わせ", backButtonAction: () =>
                {
                    GlobalObject.Instance.HomeShowMenu = true;
                    GlobalNavigatorController.Instance.LoadScene("HomeScene");
                }));
                break;
            case Panel.Opinion:
                // Decides the back target when the panel opens: back to inquiry if the opinion
                // panel was reached from there, otherwise back to selection. The flag is reset
                // immediately, so the next entry defaults to selection.
                if (_toInquiryFromOpinion)
                {
                    panel1Action = () => { SwitchPanel(Panel.Inquiry); };
                }
                else
                {
                    panel1Action = () => { SwitchPanel(Panel.Select); };
                }

                _toInquiryFromOpinion = false;
                StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] { SelectPanel, InquiryPanel }, new[] { OpinionPanel }, "ご意見BOX", backButtonAction: panel1Action));
                break;
            case Panel.Inquiry:
                StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] { SelectPanel, OpinionPanel }, new[] { InquiryPanel }, "お問い合わせ", backButtonAction: () => { SwitchPanel(Panel.Select); }));
                break;
        }
    }

    private void ButtonOnOpinionClickListener()
    {
        SwitchPanel(Panel.Opinion);
    }

    private void ButtonOnOpinionFromInquiryClickListener()
    {
        _toInquiryFromOpinion = true;
        SwitchPanel(Panel.Opinion);
    }

    private void ButtonOnInquiryClickListener()
    {
        SwitchPanel(Panel.Inquiry);
    }

    private static void OnInquirySendButtonClickListener()
    {
        var email =
            "support@contact-desk.example";

        // Subject and body are percent-escaped so the Japanese text and the CRLF line breaks
        // survive inside the mailto URL.
        var subject = System.Uri.EscapeDataString("お問い合わせ");
        // The inquiry code joins the user id and the NTP-based current time to the minute; for
        // example, uid 123 gives "123_" followed by the 12-digit yyyyMMddHHmm time.
        var body = System.Uri.EscapeDataString(string.Join("\r\n",
            new[]
            {
                string.Format("プレイヤー名：{0}",
                    GlobalObject.Instance.UserInfo.Nickname),
                string.Format("お問い合わせコード：{0}_{1}",
                    GlobalObject.Instance.UserInfo.Uid,
                    NtpDateTime.Instance.Now.ToString("yyyyMMddHHmm")),
                string.Format("使用機種：{0}",
                    GlobalObject.DeviceModel),
                string.Format("OSバージョン：{0}",
                    GlobalObject.OperatingSystem)
            }));

        Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", email, subject, body));
    }

    private static bool IsNotEmpty(string x)
    {
        return !string.IsNullOrEmpty(x);
    }

    private void ChangeInquirySendButtonEnabled(bool isNotEmpty)
    {
        // Enabled and interactable always change together, and the canvas group dims the button to
        // half alpha while the field is empty.
        OpinionSendButton.interactable = OpinionSendButton.enabled = isNotEmpty;
        OpinionSendButtonCanvasGroup.alpha = isNotEmpty ? 1f : 0.5f;
    }

    private static void OnHelpButtonClickListener()
    {
        GlobalNavigatorController.Instance.LoadScene("ContactScene");
    }

    private static void OnInquiryButtonClickListener()
    {
        // Start reads ContactShowInquiry on the next load of this scene to reopen the inquiry
        // panel; Help is recorded as the origin.
        GlobalObject.Instance.ContactShowInquiry = true;
        GlobalObject.Instance.TransitionFromContact = TransitionFromContact.Help;
    }

    private static void OnPopularQuestionButtonClickListener()
    {
        GlobalNavigatorController.Instance.LoadScene("ContactScene");
    }

    private static void OnPopularQuestionPondButtonClickListener()
    {
        // Records FAQ as the origin but, unlike the help path, leaves ContactShowInquiry unset, so
        // the contact scene opens on the selection panel when it next loads.
        GlobalObject.Instance.TransitionFromContact = TransitionFromContact.Faq;
    }

    //--------CallBack------------

    private void SendOpinionOnNext(Unit x)
    {
        OnSuccess();
    }

    private void SendOpinionOnError(Exception ex)
    {
        // Passes SendOpinion as the action for ApiUtil.OnFail, so rerunning it would post whatever
        // text the field holds at that moment.
        ApiUtil.OnFail(ex, SendOpinion);
    }

    //--------/CallBack------------
}
