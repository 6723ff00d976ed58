/*
 * Holds the raid mode's server calls: the state check, the quest master list, creating or joining
 * a battle, restarting an ongoing battle and claiming the result. Each call opens loading before
 * it sends. Each failure closes loading before handing a retry to ApiUtil.OnFail, and the retry
 * calls the same method with the same arguments. Create and restart are chained after
 * ConnectPhotonLobby. Their responses, like the other successful requests, go to their OnSuccess
 * handlers, which are expected to take over the loading screen.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using UniRx;

public partial class UIRaidModeManager
{
    /// <summary>
    /// Starts false. It is set to true only while GetRaidQuestList waits for a reply.
    /// </summary>
    private readonly ReactiveProperty<bool> _isRequestQuestData = new ReactiveProperty<bool>(false);

    /// <summary>
    /// クエスト情報を要求中かどうか（要求の開始と終了で流れる）
    /// </summary>
    public IObservable<bool> IsRequestQuestDataAsync
    {
        // Exposed only as an IObservable, so outside code can watch the flag but cannot set it.
        get { return _isRequestQuestData; }
    }

    /// <summary>
    /// レイドの状況を取得する。戦闘中のレイドがあればその画面を、無ければモード選択を出す
    /// </summary>
    public void CheckRaidBattle()
    {
        ObservableAPI.GetApiAsync<RaidCheckDto>("api/RaidApi/RaidCheck")
            .Subscribe(OnSuccessCheck, ex => ApiUtil.OnFail(ex, CheckRaidBattle, true));
    }

    private void OnSuccessCheck(RaidCheckDto data)
    {
        // All of the check data is stored before the branch, so mode select and the battle panel
        // both see the same state.
        RaidState = data.RaidState;
        UserTicketList = data.QuestTicketDtos;
        TeamFriendList = data.TeamFriendDto;
        HelperList = data.HelperDtos;
        CurrentRaidBattleDto = data.RaidBattleDto;

        // A null battle means no raid is in progress, and mode select opens instead.
        if (CurrentRaidBattleDto == null)
        {
            GoToRaidModeSelect();
            return;
        }

        // The page title and subtitle come from the battle panel before the scene is shown.
        RaidBattlePanel.gameObject.SetActive(true);
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = RaidBattlePanel.Title;
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageSubTitle = RaidBattlePanel.SubTitle;
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
    }

    /// <summary>
    /// レイドクエストのマスタを取得して次のパネルへ進む
    /// </summary>
    private void GetRaidQuestList()
    {
        // The flag is set back to false in both the success and the error callback, so watchers
        // never stay stuck at true.
        _isRequestQuestData.Value = true;
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        // The third callback runs on completion, so after a successful reply loading closes once
        // OnSuccessRaidQuest has run.
        ObservableAPI.GetApiAsync<RaidQuestDto>("api/RaidApi/GetRaidQuestList")
            .Subscribe(
                data =>
                {
                    _isRequestQuestData.Value = false;
                    OnSuccessRaidQuest(data);
                },
                ex =>
                {
                    _isRequestQuestData.Value = false;
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                    ApiUtil.OnFail(ex, GetRaidQuestList);
                },
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading);
    }

    /// <summary>
    /// レイドバトルを作る（ホスト）か、hostUid のレイド raidId に乱入する。ロビーに入ってからAPIを呼ぶ
    /// </summary>
    private void LoadCreateRaidBattle(int hostUid, long raidId)
    {
        // The player is the host when hostUid equals their own Uid. A create request and a join
        // request use the same endpoint.
        var isHost = hostUid == GlobalObject.Instance.UserInfo.Uid;
        var parameter = new CreateRaidBattleParameter
        {
            RoomId = raidId,
            HostUserId = hostUid,
            StageId = StageId,
            TypeId = TypeId,
            AreaId = AreaId,
            RoomSharedType = RaidHostSmallPanel.RoomSharedType,
            DeckId = DeckId,
            Helper = HelperDto,
            IsTutorial = RaidState == RaidTutorialState.RaidTop
        };

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        this.StartCoroutineContinue(
            ConnectPhotonLobby(),
            ObservableAPI.PostApiAsync<CreateRaidBattleParameter, BattleApiModel>("api/RaidBattleApi/CreateRaidBattle", parameter)
                .StartAsCoroutine(
                    response => OnSuccessCreate(response, isHost),
                    ex =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                        // The retry calls this method again, so StageId, DeckId, HelperDto and the
                        // other values are read anew at retry time.
                        ApiUtil.OnFail(ex, () => LoadCreateRaidBattle(hostUid, raidId));
                    }));
    }

    /// <summary>
    /// 戦闘中のレイドへ戻る。isHealing ならダイヤを使って回復してから戻る
    /// </summary>
    public void LoadRestartRaidBattle(bool isHealing)
    {
        // CurrentRaidBattleDto must be set. The retry reads it again through
        // LoadRestartRaidBattle.
        var battleDto = CurrentRaidBattleDto;
        // The deck that joined this raid is the one the battle is loaded with.
        DeckId = battleDto.BattleMemberDtos.First(x => x.JoinUid == GlobalObject.Instance.UserInfo.Uid).DeckId;
        var parameter = new RestartRaidBattleParameter
        {
            RaidId = battleDto.RaidId,
            StageId = battleDto.StageId,
            TypeId = battleDto.TypeId,
            AreaId = battleDto.AreaId,
            IsContinued = isHealing
        };

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        this.StartCoroutineContinue(
            ConnectPhotonLobby(),
            ObservableAPI.PostApiAsync<RestartRaidBattleParameter, BattleApiModel>("api/RaidBattleApi/RestartRaidBattle", parameter)
                .StartAsCoroutine(
                    response => OnSuccessRestart(response, battleDto),
                    ex =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                        ApiUtil.OnFail(ex, () => LoadRestartRaidBattle(isHealing));
                    }));
    }

    /// <summary>
    /// 攻略済みのレイドの報酬（リザルト）を受け取る
    /// </summary>
    public void GetResultData(UserRaidBattleDto battleDto)
    {
        // The raid's RaidId is sent as BattleId, and QuestType marks the request as a raid.
        var parameter = new QuestResultParameter
        {
            BattleId = battleDto.RaidId,
            QuestType = QuestType.レイド,
            StageId = battleDto.StageId,
            AreaId = battleDto.AreaId,
            TypeId = battleDto.TypeId
        };

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        // This method does not close loading after a successful reply.
        ObservableAPI.PostApiAsync<QuestResultParameter, RaidBattleResultDto>("api/RaidBattleApi/RaidBattleResult", parameter)
            .Subscribe(
                OnSuccessRaid,
                ex =>
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                    ApiUtil.OnFail(ex, () => GetResultData(battleDto));
                });
    }
}
