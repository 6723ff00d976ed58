/*
 * Drives the GvG top screen. GvGTopUISettings turns the top DTO and the join flag into a UI state:
 * header texts, button label, button and menu flags, and an optional status page. SetTopData
 * rebuilds those settings and fills a horizontal scroll of pages, with the status page first when
 * present. It applies the texts and flags and then runs a remaining-time coroutine that disables
 * the main button at the final-round start and can re-enable it afterwards. Start wires the main
 * button, whose action is chosen by the GvG status at click time. OnApplicationPause recomputes
 * the countdown on resume. Title reads the settings, so SetTopData must have run before Title is
 * used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

public class UIGvGTopController : UIAbstractGvGTopController
{
    /// <summary>
    /// The first value, 次回未定, is also the default of GvGTopUISettings.Type when no branch assigns
    /// one.
    /// </summary>
    public enum GvGTopUIType
    {
        次回未定,
        予選開催前,
        不参加,
        予選開催中,
        予選集計中,
        予選通過,
        予選不通過,
        本戦開催中,
        本戦集計中,
        本戦勝利,
        本戦敗北
    }

    public class GvGTopUISettings
    {
        /// <summary>
        /// Defaults are set first, then overridden. The checks run in a fixed order: not joined,
        /// then first-round failure, then the status switch. The first two return early, so they
        /// take priority over any status.
        /// </summary>
        public GvGTopUISettings(GvGTopDto topDto)
        {
            GlobalHeaderTitleText = "聖戦";
            IsEnabledButton = true;
            IsEnabledUnlockText = false;
            IsEnabledMenuButton = true;

            // エントリーしていない場合
            if (SingletonMonoBehaviour<UIGvGTopManager>.Instance.IsJoinCurrentGvG == false)
            {
                IsEnabledButton = false;
                ButtonText = "戦場へ向かう";
                // Without a next GvG the header says the next event is undecided; otherwise it
                // shows the next first-round start date and time and the second-round end time.
                if (topDto.NextGvGMasterDto != null)
                {
                    HeaderTitleText = string.Format("次回開催は{0} ～ {1}",
                        topDto.NextGvGMasterDto.FirstStartDate.ToString("MM月dd日 HH:mm"),
                        topDto.NextGvGMasterDto.SecondEndDate.ToString("HH:mm"));
                }
                else
                {
                    HeaderTitleText = "次回開催は未定です。";
                }

                StatusText = string.Join(Environment.NewLine,
                    "<color=#FFDC00FF>【聖戦不参加】</color>",
                    string.Empty,
                    "現在聖戦が開催中です。",
                    "期間内にエントリーが行われなかったため、",
                    "今回は不参加となりました。",
                    "次回、ぜひ挑戦してみてください。");

                Type = GvGTopUIType.不参加;
                return;
            }

            // 予選で負けた場合 && IsPassedFirstRound != null
            if ((int) topDto.GvGStatus >= (int) GvGStatus.本戦開催前
                && topDto.TeamGvGDto.IsPassedFirstRound != null && topDto.TeamGvGDto.IsPassedFirstRound == false)
            {
                IsEnabledButton = false;
                ButtonText = "参戦パーティを設定";
                if (topDto.NextGvGMasterDto != null)
                {
                    HeaderTitleText = string.Format("次回開催は{0} ～ {1}",
                        topDto.NextGvGMasterDto.FirstStartDate.ToString("MM月dd日 HH:mm"),
                        topDto.NextGvGMasterDto.SecondEndDate.ToString("HH:mm"));
                }
                else
                {
                    HeaderTitleText = "次回開催は未定です。";
                }

                // FirstOrDefault lets a missing team-info entry show 0 passing teams instead of
                // throwing.
                var targetTeamSituation = topDto.GvGTeamInfoDtos.FirstOrDefault(
                    x => x.SanctuaryType == topDto.TeamGvGDto.SanctuaryType);

                StatusText = string.Join(Environment.NewLine,
                    "【予選不通過】",
                    string.Empty,
                    string.Format("<color=#FFDC00FF>{0}チームが通過</color>",
                        (targetTeamSituation != null) ? targetTeamSituation.PassedTeamCountInFirstRound : 0));

                Type = GvGTopUIType.予選不通過;
                return;
            }

            // A status without a case here keeps Type at 次回未定 and leaves the header, button and
            // status texts null.
            switch (topDto.GvGStatus)
            {
                case GvGStatus.予選開催前: // 予選開始前
                    if (topDto.NextGvGMasterDto == null)
                    {
                        HeaderTitleText = "次回開催は未定です。";
                        ButtonText = "挑戦する聖域を選択";
                        IsEnabledButton = false;
                        Type = GvGTopUIType.次回未定;
                    }
                    else
                    {
                        HeaderTitleText = string.Format("次回開催は{0} ～ {1}",
                            topDto.NextGvGMasterDto.FirstStartDate.ToString("MM月dd日 HH:mm"),
                            topDto.NextGvGMasterDto.SecondEndDate.ToString("HH:mm"));
                        // なし means no sanctuary has been entered yet, so the button invites
                        // selection; otherwise it names the entered sanctuary.
                        ButtonText = (topDto.TeamGvGDto.SanctuaryType == GvGSanctuaryType.なし)
                            ? "挑戦する聖域を選択"
                            : string.Format("{0}にエントリー中", topDto.TeamGvGDto.SanctuaryType);
                        Type = GvGTopUIType.予選開催前;
                    }

                    break;
                case GvGStatus.予選開催中: // 予選表示期間
                    GlobalHeaderTitleText = "聖戦 予選";
                    HeaderTitleText = "予選 開催中";
                    ButtonText = "戦場へ向かう";
                    StatusText = string.Join(Environment.NewLine,
                        string.Format("【{0}】", topDto.TeamGvGDto.SanctuaryType),
                        string.Empty,
                        string.Format("<color=#FFDC00FF>{0}位以上＋{1}pt以上で予選通過</color>",
                            topDto.GvGTeamInfoDtos.First(x => x.SanctuaryType == topDto.TeamGvGDto.SanctuaryType)
                                .PassedTeamCountInFirstRound,
                            topDto.GvGMasterDto.NeedMinHolyPointToSecondRound)
                        );

                    Type = GvGTopUIType.予選開催中;
                    break;
                case GvGStatus.予選集計中: // 予選集計中
                    GlobalHeaderTitleText = "予選 集計中";
                    HeaderTitleText = "現在予選の結果を集計中";
                    ButtonText = "戦場へ向かう";
                    IsEnabledButton = false;
                    StatusText = string.Join(Environment.NewLine,
                        "<color=#FFDC00FF>【集計中】</color>",
                        string.Empty,
                        "現在予選の戦闘結果を集計中です。",
                        "集計完了まで、しばらくお待ちください。");
                    Type = GvGTopUIType.予選集計中;
                    break;
                // Only reached by teams that did not fail the first round, since failures returned
                // earlier.
                case GvGStatus.本戦開催前: // 予選通過バナー表示可
                    ButtonText = "参戦パーティを設定";
                    HeaderTitleText = string.Format("本戦開催は本日 {0} ～ {1}",
                        topDto.GvGMasterDto.SecondStartDate.ToString("HH:mm"),
                        topDto.GvGMasterDto.SecondEndDate.ToString("HH:mm"));
                    StatusText = string.Join(Environment.NewLine,
                        "<color=#FFDC00FF>【予選通過】</color>",
                        string.Empty,
                        "予選通過おめでとうございます。",
                        "本戦への出場権を得ました！",
                        string.Empty,
                        "本戦出場用のパーティ変更は２０：００までとなります。",
                        string.Empty,
                        "設定しなかった場合は「パーティ１」から自動選出されます。");

                    Type = GvGTopUIType.予選通過;
                    break;
                // No StatusText is set, so SetTopData adds no status page for this state.
                case GvGStatus.本戦開催中: // 聖戦 本戦 開戦中
                    GlobalHeaderTitleText = "聖戦 本戦";
                    HeaderTitleText = "本戦 開催中";
                    ButtonText = "戦場へ向かう";
                    Type = GvGTopUIType.本戦開催中;
                    break;
                case GvGStatus.本戦集計中: // 本戦終了→集計中
                    GlobalHeaderTitleText = "聖戦終了";
                    HeaderTitleText = "現在本戦の結果を集計中";
                    ButtonText = "戦場へ向かう";
                    IsEnabledButton = false;
                    StatusText = string.Join(Environment.NewLine,
                        "<color=#FFDC00FF>【集計中】</color>",
                        string.Empty,
                        "現在本戦の戦闘結果を集計中です。",
                        "集計完了まで、しばらくお待ちください。");
                    Type = GvGTopUIType.本戦集計中;
                    break;
                case GvGStatus.本戦集計完了: // 本戦終了 集計完了
                    HeaderTitleText = "聖戦終了";
                    ButtonText = "次へ";
                    IsEnabledUnlockText = true;
                    IsEnabledMenuButton = false;
                    // The nullable result counts as a win only when it is explicitly true; null
                    // falls into the LOSE branch.
                    if (topDto.PreviousTeamGvGDto.IsWonInSecondRound != null && (bool) topDto.PreviousTeamGvGDto.IsWonInSecondRound)
                    {
                        StatusText = string.Join(Environment.NewLine,
                            "<color=#FFDC00FF>【WIN】</color>",
                            "本戦お疲れ様でした。",
                            "見事聖域の占有権を得ました！",
                            string.Format("占有期限は{0}までとなり、",
                                topDto.PreviousGvGMasterDto.SanctuaryEndDate.ToString("MM月dd日 HH:mm")),
                            "チーム画面の聖域クエストから実行可能です。");
                        Type = GvGTopUIType.本戦勝利;
                    }
                    else
                    {
                        StatusText = string.Join(Environment.NewLine,
                            "<color=#FFDC00FF>【LOSE】</color>",
                            "本戦お疲れ様でした。",
                            "今回は残念ながらクエストの占有に失敗いたしました。");
                        Type = GvGTopUIType.本戦敗北;
                    }

                    break;
                case GvGStatus.なし: // 聖戦終了
                    HeaderTitleText = "次回開催は未定です。";
                    ButtonText = "挑戦する聖域を選択";
                    IsEnabledButton = false;
                    Type = GvGTopUIType.次回未定;
                    break;
            }
        }

        public GvGTopUIType Type { get; private set; }
        public string GlobalHeaderTitleText { get; private set; }
        public string HeaderTitleText { get; private set; }
        public string ButtonText { get; private set; }
        public string StatusText { get; private set; }
        /// <summary>
        /// The enable flags are publicly settable, unlike the texts and Type.
        /// </summary>
        public bool IsEnabledMenuButton { get; set; }
        public bool IsEnabledButton { get; set; }
        public bool IsEnabledUnlockText { get; set; }
    }

    public GameObject TopDescriptionPrefab;
    public Text UnlockText;
    public Button MenuButton;
    public Button SanctuarySelectButton;
    public Text SanctuarySelectButtonText;
    public UIScrollViewController UIScrollViewController;
    public GvGHeaderTitlePrefabController GvGHeaderTitlePrefabController;
    public GvGTopHeaderController GvGTopHeaderController;
    /// <summary>
    /// Recreated on every SetTopData call; Title and SetDataToScrollView read this instance.
    /// </summary>
    private GvGTopUISettings _topUISettings;
    /// <summary>
    /// Seconds to the final-round start, compared against the remaining-time coroutine's value to
    /// disable the button.
    /// </summary>
    private double _timerTotalSeconds;

    /// <summary>
    /// Fixed explanation pages; SetTopData copies the list, so inserting the status page never
    /// changes this field.
    /// </summary>
    private readonly List<string> _descriptionList = new List<string>
    {
      string.Join(Environment.NewLine,
          "<color=#ffdc00ff>【聖戦とは】</color>",
          "特別なステージ「聖域」のプレイ権をかけた",
          "チーム対抗戦です。",
          string.Empty,
          "開催２時間前までにチームのメンバーが",
          "エントリーを行う必要があります。"),

      string.Join(Environment.NewLine,
          "<color=#FFDC00FF>【開催日】</color>",
          "聖戦は毎週日曜日にのみ開放されます。",
          "予選で上位に入賞すると本戦へ進むことが出来ます。",
          string.Empty,
          "予選：毎週日曜日 １４：００ - １９：００",
          "本戦：毎週日曜日 ２１：００ - ２１：３０",
          string.Empty,
          "※上位：エントリーチーム数により変動致します。"),

      string.Join(Environment.NewLine,
          "<color=#FFDC00FF>【予選】</color>",
            "エントリー聖域の属性ドラゴンと闘う「レイドバトル」。",
            string.Empty,
            "乱入できるのはチームメンバーのみです。",
            "このバトルで得られる聖戦ポイントの獲得量を競います。",
            string.Empty,
            "※ドラゴンレイドでは対応属性の「聖域の証」が必要となり、",
            "これは通常のレイドステージで獲得することが出来ます。"),

      string.Join(Environment.NewLine,
          "<color=#ffdc00ff>【本戦】</color>",
          "予選で勝ちあがったチームと闘う「１ｖｓ１バトル」。",
          string.Empty,
          "相手パーティを攻撃し聖戦ポイントを競い合います。",
          string.Empty,
          "チームが全滅すると３０％のポイントを奪取され、",
          "３分間のクールタイムの後、リスタートとなります。"),

      string.Join(Environment.NewLine,
          "<color=#ffdc00ff>【聖域ステージのプレイ権】</color>",
          "聖域のプレイ権は本戦集計完了後から土曜２３：５９",
          "までの約６日間、プレイが可能になります。",
          string.Empty,
          "聖域ステージは本戦で勝利したチームのみが、",
          "チームメニュー「聖域クエスト」から実行できます。"),

      string.Join(Environment.NewLine,
          "<color=#FFDC00FF>【本戦のパーティ選択について】</color>",
          "本戦で使用するパーティは開催１時間前の、",
          "２０：００までに設定しておく必要があります。",
          string.Empty,
          "ここで設定されたパーティは本戦が終了するまで",
          "編成や強化・進化などを行うことが出来なくなります。",
          string.Empty,
          "※設定しなかった場合は「パーティ１」が自動選出されます。")
    };

    public override string Title
    {
        get
        {
            return _topUISettings.GlobalHeaderTitleText;
        }
    }

    public override string SubTitle
    {
        get
        {
            return string.Empty;
        }
    }

    public override UIAbstractGvGTopController NextController
    {
        get
        {
            return SingletonMonoBehaviour<UIGvGTopManager>.Instance.SanctuarySelectController;
        }
    }

    public override UIAbstractGvGTopController PreviousController
    {
        get
        {
            return null;
        }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get
        {
            return null;
        }
    }

    private IEnumerator Start()
    {
        // ステータス集計完了後
        if (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGStatus == GvGStatus.本戦集計完了)
        {
            // The over notice is created only after the previous GvG's second-round end has
            // passed.
            if (SingletonMonoBehaviour<NtpDateTime>.Instance.Now > SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.PreviousGvGMasterDto.SecondEndDate)
            {
                GvGMenuOverNoticeManager.Instance.Create(SingletonMonoBehaviour<UIGvGTopManager>.Instance.IsOpenGvG);
            }
        }

        // The listener reads the status at click time, so later changes to TopDto.GvGStatus (for
        // example by the countdown completion) change what the button does.
        SanctuarySelectButton.onClick.AddListener(() =>
        {
            switch (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGStatus)
            {
                case GvGStatus.予選開催前:
                    // Entry is still open while the deadline is at or after now; otherwise a
                    // closed-entry notice is shown.
                    if (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.NextGvGMasterDto.FirstEntryEndDate >= SingletonMonoBehaviour<NtpDateTime>.Instance.Now)
                    {
                        SingletonMonoBehaviour<UIGvGTopManager>.Instance.OnGoNextPanel(this);
                    }
                    else
                    {
                        NoticeManager.Instance.CreateNotice("エントリー締切",
                            string.Join(Environment.NewLine, "次回の聖戦へのエントリーは終了しました。"),
                            "OK", null, string.Empty, null);
                    }

                    break;
                case GvGStatus.予選開催中:
                case GvGStatus.本戦開催前:
                    // Cleared so destroying this top for the round scene does not change the BGM.
                    // The scene's callback loads the top scene again.
                    SingletonMonoBehaviour<UIGvGTopManager>.Instance.IsChangeBgmWhenDestroy = false;
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGFirstRoundScene", 0f,
                        () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene", 0f, null));
                    break;
                case GvGStatus.本戦開催中:
                    // A team already marked as winning during the second round has no opponent, so
                    // a walkover notice replaces the battle scene.
                    if (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.TeamGvGDto.IsWonInSecondRound == true)
                    {
                        NoticeManager.Instance.CreateNotice("不戦勝",
                            string.Join(Environment.NewLine,
                                "今回闘う相手が",
                                "いないため不戦勝となります。",
                                string.Empty,
                                "本戦終了時間までお待ちください。"),
                            "OK", null, string.Empty, null);
                    }
                    else
                    {
                        SingletonMonoBehaviour<UIGvGTopManager>.Instance.IsChangeBgmWhenDestroy = false;
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGSecondRoundScene", 0f,
                            () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene", 0f, null));
                    }

                    break;
                case GvGStatus.本戦集計完了:
                    // Moves to the pre-first-round state locally and rebuilds the top screen
                    // without any server call shown here.
                    SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGStatus = GvGStatus.予選開催前;
                    SingletonMonoBehaviour<UIGvGTopManager>.Instance.ReCreateTop(this);
                    break;
            }
        });

        yield return null;
    }

    private void OnApplicationPause(bool pause)
    {
        // Recomputed on resume only while the stored countdown is positive; once it is zero or
        // negative it is left unchanged.
        if (!pause && _timerTotalSeconds > 0d && SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGMasterDto != null)
        {
            _timerTotalSeconds = (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGMasterDto.SecondStartDate - SingletonMonoBehaviour<NtpDateTime>.Instance.Now).TotalSeconds;
        }
    }

    public void SetInteractableSanctuarySelectButton(bool isEnabeld)
    {
        SanctuarySelectButton.interactable = isEnabeld;
        // The CanvasGroup is added on first use. Disabled buttons are dimmed to half alpha as well
        // as made non-interactable.
        SanctuarySelectButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = (isEnabeld) ? 1.0f : 0.5f;
    }

    public IEnumerator SetTopData()
    {
        _topUISettings = new GvGTopUISettings(SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto);
        UIScrollViewController.ClearContents();

        // Copied so the status page insert is per call and does not grow the shared list.
        var descriptions = new List<string>(_descriptionList);
        if (!string.IsNullOrEmpty(_topUISettings.StatusText))
        {
            // The status page goes at index 0; SetDataToScrollView checks index 0 to decide
            // whether to show ranking.
            descriptions.Insert(0, _topUISettings.StatusText);
        }

        // Started without waiting, so the header and buttons below are set while the pages are
        // still being created.
        StartCoroutine(UIScrollViewController.CreateScrollView(descriptions, TopDescriptionPrefab, SetDataToScrollView, Assets.Scripts.Core.ScrollViewType.Horizontal));
        GvGHeaderTitlePrefabController.Set(_topUISettings.HeaderTitleText);
        GvGTopHeaderController.Set();


        MenuButton.interactable = _topUISettings.IsEnabledMenuButton;

        SanctuarySelectButtonText.text = _topUISettings.ButtonText;
        SetInteractableSanctuarySelectButton(_topUISettings.IsEnabledButton);
        UnlockText.gameObject.SetActive(_topUISettings.IsEnabledUnlockText);

        // Seconds until the final round starts; negative once it has begun, 0 while no GvG is
        // open (as on resume).
        if (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGMasterDto != null)
        {
            // For example, a final-round start at 21:00 and an NTP time of 20:58 give 120 seconds.
            _timerTotalSeconds = (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGMasterDto.SecondStartDate - SingletonMonoBehaviour<NtpDateTime>.Instance.Now).TotalSeconds;
        }

        // 残りの時間を表示
        yield return StartCoroutine(UIAbstractGvGTopController.SetDescriptionRemainTimeCoroutine(_topUISettings.StatusText, time => {
            // Disables the button once the coroutine's value minus the countdown is zero or less;
            // e.g. a countdown of 120 and a time of 100 give -20, which disables it. The check on
            // interactable avoids repeating the call.
            if (SanctuarySelectButton.interactable && time - _timerTotalSeconds <= 0)
            {
                SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopController.SetInteractableSanctuarySelectButton(false); 
            }
        }, () => {
            // On completion, only a team that entered a sanctuary is moved locally to 本戦開催中, which
            // changes the button action. Its label and interactable state are restored too.
            if (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.TeamGvGDto.SanctuaryType != GvGSanctuaryType.なし)
            {
              SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGStatus = GvGStatus.本戦開催中;
              SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopController.SanctuarySelectButtonText.text = "戦場に向かう";
              SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopController.SetInteractableSanctuarySelectButton(true);
            }
        }));
    }

    private void SetDataToScrollView(GameObject targetObj, string desc, int index)
    {
        var script = targetObj.GetComponent<GvGTopDescriptionPrefabController>();

        // The ranking layout is used only for the first page of a joined team during the first
        // round or after failing it. Both states set StatusText, so index 0 is the status page.
        if (index == 0 && SingletonMonoBehaviour<UIGvGTopManager>.Instance.IsJoinCurrentGvG == true &&
            (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGStatus == GvGStatus.予選開催中 ||
            _topUISettings.Type == GvGTopUIType.予選不通過))
        {
            script.SetTextAndRanking(desc);
        }
        else
        {
            script.SetDescription(desc);
        }
    }
}
