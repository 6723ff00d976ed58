/*
 * Singleton that coordinates the second-round screen. Start loads the round data through
 * ApiController, then polls every 5 seconds once IsReady is set. Click handlers keep the selected
 * user and battle member in SelectedUserGvGDto and SelectedBattleMemberDto. They drive the footer,
 * the deck detail notice and the main panel, and pass recovery and battle requests to the API
 * controllers after team checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class UIGvGSecondRoundManager : SingletonMonoBehaviour<UIGvGSecondRoundManager>
{
    private const float PollingInterval = 5f;

    public UIGvGSecondRoundMainController MainController;
    public UIGvGSecondRoundFooterController FooterController;
    public UIGvGFirstRoundTeamMemberSelectController TeamMemberSelectController;
    public UIGvGFirstRoundPartySelectController PartySelectController;
    public GvGSecondRoundApiController ApiController;
    public GvGSecondRoundBattleApiController BattleApiController;
    public GvGDeckDetailOverNoticeManager OverNoticeManager;

    /// <summary>
    /// Static, so its contents are shared across instances and outlive this scene's objects.
    /// </summary>
    public static readonly Dictionary<int, GameObject> MotionDict = new Dictionary<int, GameObject>();
    public UserGvGDto SelectedUserGvGDto { get; set; }
    public UserGvGSecondBattleMemberDto SelectedBattleMemberDto { get; set; }
    /// <summary>
    /// Polling is skipped until this is true.
    /// </summary>
    public bool IsReady { get; set; }
    private float _intervalTime;

    /// <summary>
    /// The second round data loads before polling starts.
    /// </summary>
    private IEnumerator Start()
    {
        yield return this.StartCoroutineContinue(new[]
        {
            ApiController.OnLoadSecondRoundData(),
        });

        this.UpdateAsObservable()
            .Subscribe(_ =>
            {
                // Accumulates frame time: at 60 fps about 300 frames pass before the 5-second
                // threshold is reached.
                _intervalTime += Time.deltaTime;

                if (_intervalTime < PollingInterval)
                    return;

                if (IsReady)
                    ApiController.Polling();

                // The counter resets whether or not a poll ran, so the next check is another 5
                // seconds away even while IsReady is false.
                _intervalTime = 0;
            }, ex => _intervalTime = 0);
    }

    public void OnGoNextPanel(UIAbstractGvGSecondRoundController selfController)
    {
        // Switches from the caller's panel to its NextController, using that controller's title,
        // subtitle and back action.
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] {selfController.gameObject},
            new[] {selfController.NextController.gameObject},
            selfController.NextController.Title,
            selfController.NextController.SubTitle,
            selfController.NextController.BackButtonAction));
    }

    public void OnGoBackPanel(UIAbstractGvGSecondRoundController selfController)
    {
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] {selfController.gameObject},
            new[] {selfController.PreviousController.gameObject},
            selfController.PreviousController.Title,
            selfController.PreviousController.SubTitle,
            selfController.PreviousController.BackButtonAction));
    }
    

    public void OnClickCharacterMotion(bool isPlayer)
    {
        // Opening adds a history action that closes with true, so closing through history does not
        // delete a second history entry.
        GlobalSceneHistory.AddAction(() =>
        {
            OnClickClose(true);
        });

        OverNoticeManager.Create(isPlayer);
        // The character area is hidden while the footer panel is up; DownPanel re-shows it.
        MainController.SetActiveCharacterMotionPanel(false);
        FooterController.UpPanel(isPlayer);
    }

    public void OnClickClose(bool shouldDeleteSceneHistory = false)
    {
        // The close buttons use the default false, which removes the history entry that
        // OnClickCharacterMotion added.
        if (shouldDeleteSceneHistory == false)
            GlobalSceneHistory.DeleteLatestHistory();
        SelectedUserGvGDto = null;
        SelectedBattleMemberDto = null;
        OverNoticeManager.DeckDetailOverNoticeShortController.Close();
        FooterController.DownPanel();
    }

    public void OnClickRecovery()
    {
        // Needs both a selected user and a battle member, because the member supplies the
        // SecondMatchingId.
        if (SelectedUserGvGDto == null || SelectedBattleMemberDto == null) return;

        // Recovery is only requested for users on the local player's team; other selections return
        // silently.
        if (SelectedUserGvGDto.TeamId != SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.TeamId) return;
        ApiController.OnLoadAcceptRecovery(SelectedBattleMemberDto.SecondMatchingId, SelectedUserGvGDto);
    }

    public void OnClickBattleStart(GvGAttackTurnCountType attackTurnCountType)
    {
        if (SelectedUserGvGDto == null) return;

        // Battles only start against users on another team, the opposite of the recovery check.
        if (SelectedUserGvGDto.TeamId == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.TeamId) return;

        NoticeManager.Instance.CreateNoticeShort(
            "攻撃確認",
            string.Join(Environment.NewLine, new[]
            {
                string.Format("<color=yellow>{0} TURN</color>", (int) attackTurnCountType),
                string.Empty,
                "戦闘を開始してもよろしいですか？",
            }),
            "戦闘開始",
            () =>
            {
                // The selection is read when the player confirms, not when the dialog opened.
                var gvgId = SelectedUserGvGDto.GvGId;
                var uid = SelectedUserGvGDto.Uid;
                BattleApiController.OnLoad(gvgId, uid, attackTurnCountType);
            },
            "キャンセル");
    }
}
