/*
 * Shows the player's current raid battle: the joined members ranked by total attack points, and
 * one or two buttons chosen from the battle's state. Start reads the battle from
 * UIRaidModeManager, then SetButtons picks a cleared, a failed or an in-progress layout and
 * records IsClear, IsRetire and the player's own member entry. The click handlers OnClickRetire
 * and OnClickHealing read those fields, so SetButtons must run before any button press.
 * Confirmations go through NoticeManager, and the chosen action is handed back to
 * UIRaidModeManager or the navigator.
 */
using System;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UIRaidBattleController : UIAbstractRaidModeController
{
    public UIScrollViewController ScrollView;
    public GameObject RaidJoinUserPrefab;

    public Text UserNameLabel;
    public Text JoinCountLabel;

    public Image BossImage;
    public Text QuestNameLabel;
    public Text TimeLimitLabel;
    public Slider EnemyHpSlider;

    public Text ResultLabel;

    public Text RetireButtonLabel;
    public Text BattleButtonLabel;

    public Button RetireButton;
    public Button StartButton;

    /// <summary>
    /// Asset bundle whose path is unloaded in OnDestroy when this panel is destroyed.
    /// </summary>
    private AssetBundleStruct _assetBundleStruct;

    #region Properties
    public override string Title
    {
        get { return "戦闘中のレイドクエスト"; }
    }

    public override string SubTitle
    {
        get { return string.Empty; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get { return null; }
    }

    public override UIRaidModeManager.RaidDisplay CurrentDisplay
    {
        get { return UIRaidModeManager.RaidDisplay.RaidBattle; }
    }

    public override Voice[] CurrentVoice
    {
        get { return null; }
    }

    /// <summary>
    /// Battle shown by this panel, taken from UIRaidModeManager in Start; SetButtons and the member
    /// list both read it.
    /// </summary>
    private UserRaidBattleDto MineRaidBattle { get; set; }
    /// <summary>
    /// The signed-in user's own member entry, set only in the in-progress branch of SetButtons;
    /// that is also the only branch that wires OnClickHealing, so that handler always finds it set.
    /// </summary>
    private UserRaidBattleMemberDto MineMemberData { get; set; }

    /// <summary>
    /// IsRetire is true when the battle was retired or its time limit has passed, and it selects
    /// the one-button message in OnClickRetire; IsClear marks a cleared battle.
    /// </summary>
    private bool IsRetire { get; set; }
    private bool IsClear { get; set; }

    private static string ConfirmMessRetire
    {
        get { return String.Join(Environment.NewLine, new[] { "参加中のレイドクエストから", "撤退しますか？", "獲得したゴルドやキャラクター等は", "失われます。" }); }
    }

    /// <summary>
    /// Both restart messages read the diamond balance each time the property is read, so a notice
    /// shows the count current when it opens.
    /// </summary>
    private static string ConfirmMessRestart1
    {
        get
        {
            // The cost of 3 diamonds is also written separately in the SetButtons label and in the
            // balance check of OnClickHealing, so all three must change together.
            const int diamondCount = 3;
            return String.Join(Environment.NewLine, new[]
            {
                String.Format("<color=yellow>ダイヤを {0} 個</color>使用してHPを全回復し、", diamondCount), 
                "レイドクエストを再戦します。", 
                "よろしいですか？", 
                string.Empty, 
                String.Format("（ダイヤ所持数：{0} 個）", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond)
            });
        }
    }

    private static string ConfirmMessRestart2
    {
        get { return String.Join(Environment.NewLine, new[] { "ダイヤが不足しています。", "ダイヤ購入ショップへ移動しますか？", string.Empty, String.Format("（ダイヤ所持数：{0} 個）", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond) }); }
    }

    #endregion Properties

    #region Event Method
    /// <summary>
    /// 初期化処理
    /// </summary>
    private void Start()
    {
        // The member list and the buttons depend on this value, so it is read before SetButtons
        // runs and before the scroll view is built.
        MineRaidBattle = SingletonMonoBehaviour<UIRaidModeManager>.Instance.CurrentRaidBattleDto;
        SetButtons();
        SetHostData();

        // Members are ordered highest total attack first, so a row's position in the list is its
        // rank.
        var dtos = from x in MineRaidBattle.BattleMemberDtos
                   orderby x.TotalAttackPoint descending
                   select x;

        StartCoroutine(ScrollView.CreateScrollView(dtos,
                                                   RaidJoinUserPrefab,
                                                   SetDataToScrollView,
                                                   ScrollViewType.Vertical
                  ));
    }

    /// <summary>
    /// 参加ユーザーリスト用データ付与処理
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="battleDto"></param>
    /// <param name="index"></param>
    private void SetDataToScrollView(GameObject targetObj, UserRaidBattleMemberDto battleDto, int index)
    {
        // Shifts the index up by one before it is handed to the row, e.g. 0 becomes 1.
        index++;
        var prefab = targetObj.GetComponentInChildren<RaidBattleUserPrefabController>();
        prefab.SetUserData(battleDto,
                           index,
                           () =>
                           {
                               // Opens the detail of that member's leader character, passing
                               // RaidBattle as the display to come back to.
                               SingletonMonoBehaviour<UIRaidModeManager>.Instance.ShowCharacterDetail(
                                   this.gameObject,
                                   battleDto.LeaderCharacterDto,
                                   UIRaidModeManager.RaidDisplay.RaidBattle);
                           });
    }

    private void SetButtons()
    {
        // Both buttons start hidden so that each branch below shows only the ones it wires.
        RetireButton.gameObject.SetActive(false);
        StartButton.gameObject.SetActive(false);

        // Clear is checked first, so a cleared battle whose time limit has also passed still leads
        // to the reward screen rather than to the retire notice.
        if (MineRaidBattle.ClearDate != null)
        {
            IsClear = true;
            // 成功時
            StartButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<UIRaidModeManager>.Instance.GetResultData(MineRaidBattle), 2f);
            // When only one button is visible, it is moved to the local origin.
            StartButton.gameObject.transform.localPosition = Vector2.zero;
            BattleButtonLabel.text = "報酬受け取りへ";
            StartButton.gameObject.SetActive(true);
        }
        else if (MineRaidBattle.RetireDate != null || MineRaidBattle.TimeLimit < SingletonMonoBehaviour<NtpDateTime>.Instance.Now)
        {
            // A retired battle and one past its time limit, compared with the NTP-based clock,
            // share this branch; only the retire button is shown.
            IsRetire = true;
            // 失敗時
            RetireButton.OnClickResistOverlapAction(OnClickRetire, 2f);
            RetireButton.gameObject.transform.localPosition = Vector2.zero;
            RetireButtonLabel.text = "確認する";
            RetireButton.gameObject.SetActive(true);
        }
        else
        {
            // Plays two voice lines; the empty handlers ignore both the results and any error.
            this.gameObject.PlayVoiceAsync(new[] { Voice.戦闘中のレイドクエストがあります,
                                           Voice.戦闘を再開するか撤退するかを選択する事ができます }, 3f, 0f)
                .Subscribe(_ => { }, ex => { });

            // 進行中の場合
            RetireButton.OnClickResistOverlapAction(OnClickRetire, 2f);
            StartButton.OnClickResistOverlapAction(OnClickHealing, 2f);

            int myUid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
            // First() throws if the user's Uid is not among the battle's members, so an
            // in-progress battle must list the player.
            MineMemberData = (from x in MineRaidBattle.BattleMemberDtos
                              where x.JoinUid == myUid
                              select x).First();

            // A defeated player gets the healing label with its diamond cost; otherwise the label
            // text is left unchanged.
            if (MineMemberData.IsLose)
            {
                BattleButtonLabel.text = string.Join(Environment.NewLine, new[] { "回復して戦闘を再開する", String.Format("<color=white>ダイヤ消費：{0} 個</color>", 3) });
            }

            RetireButton.gameObject.SetActive(true);
            StartButton.gameObject.SetActive(true);
        }
    }

    public void OnClickRetire()
    {
        // The one-button variant passes an empty cancel label and offers only ExecuteRaidRetire.
        if (IsRetire)
        {
            NoticeManager.Instance.CreateNoticeShort("撤退確認",
                                                     string.Join(Environment.NewLine,
                                                                 new[] { "時間切れのため", "参加中のレイドバトルから", "撤退します。" }),
                                                     "OK",
                                                     SingletonMonoBehaviour<UIRaidModeManager>.Instance.ExecuteRaidRetire,
                                                     string.Empty);
        }
        else
        {
            // Voluntary retirement asks for confirmation with two choices, and the action given is
            // ExecuteRaidRetire.
            NoticeManager.Instance.CreateNoticeShort("撤退確認",
                                                     ConfirmMessRetire,
                                                     "撤退する",
                                                     SingletonMonoBehaviour<UIRaidModeManager>.Instance.ExecuteRaidRetire,
                                                     "撤退しない");
        }
    }

    public void OnClickHealing()
    {
        // Only a defeated player has to pay; a player still standing skips the dialogs and
        // restarts without healing at the end of the method.
        if (MineMemberData.IsLose)
        {
            this.gameObject.PlayVoiceAsync(Voice.ダイヤを消費してHPとスキルバーストアタックのキャストターンを, 0)
                .Subscribe(_ => { }, ex => { });
            // 全回復ボタンを押下時
            if (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond >= 3)
            {
                // 再挑戦する
                NoticeManager.Instance.CreateNoticeShort("再戦確認",
                                                         ConfirmMessRestart1,
                                                         "OK",
                                                         () =>
                                                         {
                                                             // With at least 3 diamonds, e.g. a balance of 3, the
                                                             // confirm action restarts with healing; a balance of
                                                             // 2 takes the shop branch instead.
                                                             SingletonMonoBehaviour<UIRaidModeManager>.Instance
                                                                 .LoadRestartRaidBattle(isHealing: true);
                                                         },
                                                         "キャンセル");
            }
            else
            {
                // ダイヤが足りない時はショップへ転換する
                NoticeManager.Instance.CreateNoticeShort("ダイヤ不足",
                                                         ConfirmMessRestart2,
                                                         "ショップへ",
                                                         () =>
                                                         {
                                                             // Leaves raid mode for the shop scene.
                                                             SingletonMonoBehaviour<GlobalNavigatorController>.Instance
                                                                 .LoadScene("ShopScene");
                                                         },
                                                         "キャンセル");
            }

            // Returning here keeps a defeated player from falling through to the free restart
            // below.
            return;
        }

        // 再挑戦
        SingletonMonoBehaviour<UIRaidModeManager>.Instance.LoadRestartRaidBattle(isHealing: false);
    }
    #endregion Event Method

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
}
