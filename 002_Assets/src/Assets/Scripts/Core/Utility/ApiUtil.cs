/*
 * Turns API failures into notice dialogs and wraps API POST calls. OnFail tests the exception type
 * in a fixed order. Some cases build their own dialog through NoticeManager and return:
 * maintenance, forced update, transferred user data, redirect to top, and a response carrying the
 * X-DISALLOWUSER header. The rest only pick a title and message and fall through to a generic
 * dialog, whose buttons depend on the retry, confirm and cancel arguments. IsForceUpdate and
 * ForcedUpdateUrl are static state shared with the forced-update dialog.
 */
#pragma warning disable 618
#pragma warning disable 612
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace Assets.Scripts.Core.Utility
{
    public static class ApiUtil
    {
        /// <summary>
        /// Becomes true only when the forced-update button is pressed; nothing in this class resets
        /// it.
        /// </summary>
        public static bool IsForceUpdate = false;
        /// <summary>
        /// Read when the forced-update button is pressed, not when the dialog is created, so it can
        /// be set after ShowNoticeForcedUpdate is called.
        /// </summary>
        public static string ForcedUpdateUrl;

        /// <summary>
        /// The first matching branch wins. Timeout, server-recycling and handled-error cases fall
        /// through to the generic dialog, as does any other exception, including null, since every
        /// type test fails for it. When confirmOnly is false and retryAction is null, that generic
        /// step shows nothing.
        /// </summary>
        public static void OnFail(
            System.Exception ex,
            UnityAction retryAction = null,
            bool canRetryOnly = false,
            bool confirmOnly = false,
            UnityAction afterConfirmAction = null,
            UnityAction cancelAction = null)
        {
            // Used only by the last branch, after every other type test has failed.
            var wwwEx = ex as WWWErrorException;
            
            // Defaults kept for any exception that no branch below overrides.
            var title = "エラーが発生しました";
            var message = "通信エラーが発生しました。\n電波の良い所で再度お試しください。";
            if (ex is System.TimeoutException)
            {
                title = "タイムアウトしました";
                message = string.Join(
                    System.Environment.NewLine
                    , "通信がタイムアウトしました。"
                    , "しばらく経ってから再度お試しください。");
            }
            else if (ex is ApiMaintenanceException)
            {
                title = "メンテナンス中です。";
                message = ex.Message;
                // Both labels load TopScene; only the text changes with whether TopScene is the
                // current scene.
                var buttonText = Application.loadedLevelName == "TopScene" ? "リトライ" : "TOPへ";
                NoticeManager.Instance.CreateNotice(
                    title,
                    message,
                    buttonText,
                    () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TopScene"),
                    "詳細を見る",
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalObject>.Instance.IsRedirectTop = true;
                        Application.OpenURL(ClientConst.MaintenanceUrl);
                    });
                return;
            }
            else if (ex is ApiForcedUpdateException)
            {
                ShowNoticeForcedUpdate();
                return;
            }
            else if (ex is ApiUserDataTransferredException)
            {
                title = "認証失敗";
                message = string.Join(
                    System.Environment.NewLine
                    , "データ引き継ぎ等の理由で、この端末からは"
                    , "ユーザーデータが取得できなくなっている"
                    , "可能性があります。"
                    , string.Empty
                    , string.Empty
                    , "<color=#ffa500ff>※データ引き継ぎの心当たりが無い場合は"
                    , "リセットしないでください。"
                    , "プレイデータを失う可能性があります。</color>");
                // Reset takes three presses: each reset button builds the next dialog, and only
                // the third deletes the two PlayerPrefs keys and reloads TopScene. The extra
                // warning is appended to message when the third dialog is built, after the second
                // press. Every contact button loads ContactScene instead.
                NoticeManager.Instance.CreateNotice(
                    title,
                    message,
                    "リセット",
                    () => NoticeManager.Instance.CreateNotice(
                        title,
                        message,
                        "リセット",
                        () => NoticeManager.Instance.CreateNotice(
                            title,
                            message += string.Join(
                                System.Environment.NewLine
                                , string.Empty
                                , string.Empty
                                , string.Empty
                                , "<color=#ffa500ff>※もう一度リセットを押すと"
                                , "この端末のプレイデータがリセットされます</color>"),
                            "リセット",
                            () =>
                            {
                                PlayerPrefs.DeleteKey("?0naoRGE&P&kty9z");
                                PlayerPrefs.DeleteKey("Wx3-qBrOpf2SiM3I");
                                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TopScene");
                            },
                            "問合せ",
                            () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("ContactScene")
                            ),
                        "問合せ",
                        () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("ContactScene")
                        ),
                    "問合せ",
                    () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("ContactScene"));
                return;
            }
            else if (ex is ServerRecyclingException)
            {
                title = "少々お待ちください";
                message = ex.Message;
            }
            else if (ex is ApiHandledErrorException)
            {
                // Keeps the default title; only the message comes from the exception.
                message = ex.Message;
            }
            else if (ex is ApiRedirectTopException)
            {
                NoticeManager.Instance.CreateNotice(
                    title,
                    ex.Message,
                    "TOPへ",
                    () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TopScene"));
                return;
            }
            else if (wwwEx != null)
            {
                // Only a response with the X-DISALLOWUSER header gets its own dialog; any other
                // WWWErrorException falls through with the default title and message.
                if (wwwEx.HasResponse && wwwEx.ResponseHeaders.ContainsKey("X-DISALLOWUSER"))
                {
                    title = "アクセスが制限されています。";
                    message = "お客様のアカウントで利用規約に違反する行為が確認されました。現在アクセスを制限させて頂いております。";
                    NoticeManager.Instance.CreateNotice(
                        title,
                        message,
                        "問合せ",
                        () =>
                        {
                            SingletonMonoBehaviour<GlobalObject>.Instance.ContactShowInquiry = true;
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("ContactScene");
                        });
                    return;
                }
            }

            // confirmOnly takes precedence over retryAction; the single OK button runs
            // afterConfirmAction, which may be null.
            if (confirmOnly)
            {
                NoticeManager.Instance.CreateNotice(
                    title,
                    message,
                    "OK",
                    afterConfirmAction);
            }
            else if (retryAction != null)
            {
                if (canRetryOnly)
                {
                    NoticeManager.Instance.CreateNotice(
                        title,
                        message,
                        "リトライ",
                        retryAction);
                }
                else if (cancelAction != null)
                {
                    NoticeManager.Instance.CreateNotice(
                        title,
                        message,
                        "リトライ",
                        retryAction,
                        "キャンセル",
                        cancelAction);
                }
                else
                {
                    // Without a cancelAction, a cancel button is still shown, with null as its
                    // action.
                    NoticeManager.Instance.CreateNotice(
                        title,
                        message,
                        "リトライ",
                        retryAction,
                        "キャンセル",
                        null);
                }
            }
        }

        /// <summary>
        /// APIへPOSTし、結果をonSuccessへ、失敗をonErrorへ渡す
        /// </summary>
        public static System.IDisposable Post<TParameter, TResult>(ApiUrl.Api<TParameter, TResult> api, TParameter parameter, System.Action<TResult> onSuccess, System.Action<System.Exception> onError)
            where TParameter : class
            where TResult : class
        {
            // Only api.Path is sent along with the parameter; disposing the returned subscription
            // stops onSuccess and onError from being called.
            return ObservableAPI.PostApiAsync<TParameter, TResult>(api.Path, parameter).Subscribe(onSuccess, onError);
        }

        /// <summary>
        /// Single-button dialog whose handler sets IsForceUpdate and then opens ForcedUpdateUrl.
        /// </summary>
        public static void ShowNoticeForcedUpdate()
        {
            NoticeManager.Instance.CreateNotice(
                "アップデートが必要です",
                "アプリのアップデートが必要です。",
                "アップデート",
                () =>
                {
                    ApiUtil.IsForceUpdate = true;
                    Application.OpenURL(ApiUtil.ForcedUpdateUrl);
                });
        }
    }
}
