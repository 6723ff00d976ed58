/*
 * Requests battle start data from the server for single, multiplayer and tutorial quests, then
 * prepares the move into the battle scene. OnLoad and OnLoadMultiQuest take a
 * CreateBattleParameter (built by CreateBattleParameter from the quest-selection singleton),
 * record an action-log entry and start a server coroutine on the global navigator; OnTutorialLoad
 * sends only the tutorial flag. All three success callbacks go through OnSuccess, which turns
 * server error codes into dialogs or screen changes, or, for a multiplayer host, broadcasts the
 * parameter and waits for every member. CreateBattleDataHolder then initialises asset bundles,
 * stores the result on a new BattleData object, unloads cached icon bundles and loads the
 * pre-battle scene. Awake must have run first, because these paths read the cached navigator and
 * quest manager fields.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.Battle.Core;
using MobageAdSDK.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// バトル関連API
/// </summary>
public class BattleApiController : MonoBehaviour
{
    #region クエスト関連API

    /// <summary>
    /// 再読み込みする際の時間間隔を返します
    /// </summary>
    private const float RetryInterval = 2f;

    /// <summary>
    /// バトルAPIの再読み込み処理で許容される限界値
    /// </summary>
    private const float MaxRetryInterval = 30f;

    /// <summary>
    /// グローバルナビゲータ
    /// </summary>
    private GlobalNavigatorController _globalNavigator;

    /// <summary>
    /// クエスト選択情報管理マネージャー
    /// </summary>
    private QuestSelectManager _questSelectManager;

    /// <summary>
    /// リトライ回数
    /// </summary>
    private int _retryCount;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // Both singletons are cached once here; CreateBattleParameter, OnLoad and OnSuccess read
        // them through these fields, so a call that runs before Awake finds them null.
        _globalNavigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
        _questSelectManager = SingletonMonoBehaviour<QuestSelectManager>.Instance;
    }

    /// <summary>
    /// マルチクエスト時にリトライする処理
    /// </summary>
    /// <param name="retryAction">リトライ時のアクション</param>
    private IEnumerator RetryLoadMultiQuest(UnityAction retryAction)
    {
        // リトライ回数に依存した待機時間を算出
        _retryCount++;
        // The wait grows with the square of the attempt count: with RetryInterval 2 the waits are
        // 2, 8 and 18 seconds, and the fourth failure gives 32, which exceeds MaxRetryInterval 30
        // and ends retrying. The counter is a field, so it carries over between calls on this
        // component.
        var waitSeconds = Mathf.Pow(_retryCount, 2) * RetryInterval;

        // 算出した待機時間が規定値を超えたら、ホーム画面に戻す
        if (waitSeconds > MaxRetryInterval)
        {
            // On giving up, the loading display is ended and the Photon manager component is
            // destroyed before the notice is shown; only the notice's OK button moves to
            // HomeScene.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

            // Photon接続をクローズする
            Destroy(SingletonMonoBehaviour<QuestSelectManager>.Instance.MultiQuestPhotonManager);

            // エラーメッセージ表示
            NoticeManager.Instance.CreateNotice(
                "エラーが発生しました",
                string.Format("エラーが発生しました。{0}HOMEへ戻ります。", Environment.NewLine),
                "OK",
                () =>
                {
                    // ホームへ
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
                });

            // Leaving here means retryAction is never invoked on the give-up path.
            yield break;
        }

        // Retries are delayed inside this coroutine, so the caller that started it is not blocked.
        yield return new WaitForSeconds(waitSeconds);

        // リトライ
        retryAction();
    }

    /// <summary>
    /// バトル開始パラメータをCreate
    /// </summary>
    /// <returns>バトル開始パラメータ</returns>
    public CreateBattleParameter CreateBattleParameter(bool isMultiQuest, Burst.Shared.Dto.Quest.QuestHelperDto helper = null)
    {
        // Deck and quest are read at call time, so a retry that calls this again uses the current
        // selection. SelectedQuest must be set, because its StageId, AreaId and EventNo are read
        // without a null check.
        var deckId = _questSelectManager.SelectedDeckId;
        var quest = _questSelectManager.SelectedQuest;
        Burst.Shared.Dto.Quest.QuestHelperDto questHelperDto = null;

        // マルチの場合、全員分の情報が必要
        Dictionary<DeckPosition, Burst.Shared.Dto.MultiQuest.RoomUserDto> roomUser;
        // Multiplayer sends every room member; single play sends no room users and at most one
        // helper.
        if (isMultiQuest)
        {
            // Each room user is copied into a new DTO under its DeckPosition key; the keys come
            // from an existing dictionary, so ToDictionary meets no duplicates. The nested
            // character's Uid is taken from the room user's Uid, not from the character DTO.
            roomUser = _questSelectManager.MultiQuestPhotonManager.RoomUsers.ToDictionary(x => x.Key, y => new Burst.Shared.Dto.MultiQuest.RoomUserDto
            {
                ConnectionId = y.Value.ConnectionId,
                RoomId = y.Value.RoomId,
                OrderNumber = y.Value.OrderNumber,
                SceneState = y.Value.SceneState,
                CanLoadBattleResult = y.Value.CanLoadBattleResult,
                IsReceivedBattleParameter = y.Value.IsReceivedBattleParameter,
                Uid = y.Value.Uid,
                UserName = y.Value.UserName,
                Rank = y.Value.Rank,
                ArenaRankName = y.Value.ArenaRankName,
                DeckPosition = y.Value.DeckPosition,
                UserCharacterDto = new Burst.Shared.Dto.Character.UserEquipCharacterDto
                {
                    Id = y.Value.UserCharacterDto.Id,
                    Uid = y.Value.Uid,
                    CharacterId = y.Value.UserCharacterDto.CharacterId,
                    Level = y.Value.UserCharacterDto.Level,
                    CharacterStatusType = y.Value.UserCharacterDto.CharacterStatusType,
                    Exp = y.Value.UserCharacterDto.Exp,
                    SkillLevel = y.Value.UserCharacterDto.SkillLevel,
                    HitPoint = y.Value.UserCharacterDto.HitPoint,
                    AttackPower = y.Value.UserCharacterDto.AttackPower,
                    Defense = y.Value.UserCharacterDto.Defense,
                    PlusHitPoint = y.Value.UserCharacterDto.PlusHitPoint,
                    PlusAttack = y.Value.UserCharacterDto.PlusAttack,
                    PlusDefense = y.Value.UserCharacterDto.PlusDefense,
                    PlusLuck = y.Value.UserCharacterDto.PlusLuck
                }
            });
        }
        else
        {
            // Single play sends no room users; OnSuccess relies on Helper rather than this field
            // for its friend-point step.
            roomUser = null;

            if (helper != null)
            {
                // The helper is copied only when both the helper and its LeaderCharacter exist;
                // otherwise Helper stays null and OnSuccess adds no friend points.
                if (helper.LeaderCharacter != null)
                {
                    // シングルの場合は、助っ人
                    questHelperDto = new Burst.Shared.Dto.Quest.QuestHelperDto
                    {
                        Rank = helper.Rank,
                        HelperUid = helper.HelperUid,
                        FriendPoint = helper.FriendPoint,
                        Nickname = helper.Nickname,
                        RelationType = helper.RelationType,
                        LeaderCharacter = new Burst.Shared.Dto.Character.UserEquipCharacterDto
                        {
                            Id = helper.LeaderCharacter.Id,
                            Uid = helper.LeaderCharacter.Uid,
                            CharacterId = helper.LeaderCharacter.CharacterId,
                            Level = helper.LeaderCharacter.Level,
                            CharacterStatusType = helper.LeaderCharacter.CharacterStatusType,
                            Exp = helper.LeaderCharacter.Exp,
                            SkillLevel = helper.LeaderCharacter.SkillLevel,
                            HitPoint = helper.LeaderCharacter.HitPoint,
                            AttackPower = helper.LeaderCharacter.AttackPower,
                            Defense = helper.LeaderCharacter.Defense,
                            PlusHitPoint = helper.LeaderCharacter.PlusHitPoint,
                            PlusAttack = helper.LeaderCharacter.PlusAttack,
                            PlusDefense = helper.LeaderCharacter.PlusDefense,
                            PlusLuck = helper.LeaderCharacter.PlusLuck
                        }
                    };
                }
            }
        }

        // IsTutorial reads the singleton through a null check, so a missing quest manager gives
        // false instead of an exception.
        var parameter = new CreateBattleParameter
        {
            QuestType = _questSelectManager.SelectedQuestType,
            StageId = quest.StageId,
            AreaId = quest.AreaId,
            EventNo = quest.EventNo,
            DeckId = deckId,
            Helper = questHelperDto,
            IsMultiQuest = isMultiQuest,
            RoomUsers = roomUser,
            IsTutorial = SingletonMonoBehaviour<QuestSelectManager>.Instance != null && SingletonMonoBehaviour<QuestSelectManager>.Instance.IsQuestTutorial
        };
        return parameter;
    }

    /// <summary>
    /// バトルAPI読み込み（シングルクエスト）
    /// </summary>
    /// <param name="helper">助っ人</param>
    public void OnLoad(Burst.Shared.Dto.Quest.QuestHelperDto helper = null)
    {
        var parameter = CreateBattleParameter(false, helper);
        // The retry calls OnLoad again with the same helper, which rebuilds the parameter and
        // overwrites the action log.
        var retryAction = new UnityAction(() => OnLoad(helper));

        // ActionsId joins quest type, then area or event, then stage or "0": with EventNo 0 it
        // carries AreaId and StageId, and with a positive EventNo it carries EventNo and "0", each
        // value converted by BurstToString.
        SingletonMonoBehaviour<JunkManager>.Instance.Mobage.CurrentParameters[MobageSdkConst.Resource.Battle] = new ActionLog
        {
            ResourceType = MobageSdkConst.ResourceSubType.StartBattle,
            ResourceSubType = ((QuestType)parameter.QuestType).GetQuestTypeName(),
            ResourceId = parameter.EventNo.ToString(),
            ActionsId = (parameter.QuestType.BurstToString()) + "," + (parameter.EventNo <= 0 ? parameter.AreaId.BurstToString() : parameter.EventNo.BurstToString()) + "," + (parameter.EventNo <= 0 ? parameter.StageId.BurstToString() : "0"),
        };

        // The server call runs as a coroutine on this component; the result goes to OnSuccess with
        // AP checks on, and an exception goes to ApiUtil.OnFail with the retry closure.
        StartCoroutine(
            _globalNavigator.CreateBattleParameterToServer(
                parameter,
                model => { OnSuccess(parameter, model); }, // 成功時
                ex => { ApiUtil.OnFail(ex, retryAction, false); })); // 失敗時
    }

    /// <summary>
    /// バトルAPI読み込み（マルチクエスト）
    /// </summary>
    /// <param name="parameter">バトル開始パラメータ</param>
    public void OnLoadMultiQuest(CreateBattleParameter parameter)
    {
        // Unlike OnLoad, the retry reuses the same parameter object rather than rebuilding it.
        var retryAction = new UnityAction(() => OnLoadMultiQuest(parameter));

        // The same log layout as OnLoad, with the Photon room name appended as a fourth
        // comma-separated field.
        JunkManager.Instance.Mobage.CurrentParameters[MobageSdkConst.Resource.Battle] = new ActionLog
        {
            ResourceType = MobageSdkConst.ResourceSubType.StartBattle,
            ResourceSubType = ((QuestType)parameter.QuestType).GetQuestTypeName(),
            ResourceId = parameter.EventNo.ToString(),
            ActionsId = (parameter.QuestType.BurstToString()) + "," + (parameter.EventNo <= 0 ? parameter.AreaId.BurstToString() : parameter.EventNo.BurstToString()) + "," + (parameter.EventNo <= 0 ? parameter.StageId.BurstToString() : "0") + "," + SingletonMonoBehaviour<QuestSelectManager>.Instance.MultiQuestPhotonManager.Room.RoomName,
        };

        StartCoroutine(
            _globalNavigator.CreateBattleParameterMultiQuestToServer(
                parameter,
                model => { OnSuccess(parameter, model); }, // 成功時
                ex =>
                {
                    // Only the host is offered a retry through ApiUtil.OnFail; other members retry
                    // automatically on the growing delay of RetryLoadMultiQuest until it gives up.
                    if (SingletonMonoBehaviour<QuestSelectManager>.Instance.MultiQuestPhotonManager.Room.IsHost)
                    {
                        // ホストの場合は、リトライ確認を表示
                        ApiUtil.OnFail(ex, retryAction, false);
                    }
                    else
                    {
                        // 成功するまでコルーチンで何度もリトライ
                        StartCoroutine(RetryLoadMultiQuest(retryAction));
                    }
                })); // 失敗時
    }

    /// <summary>
    /// バトルAPI読み込み（チュートリアルバトル）
    /// 戦うクエストはサーバーがチュートリアルの進み具合から決める
    /// </summary>
    public void OnTutorialLoad()
    {
        // Only IsTutorial is set; quest, deck and helper stay at their defaults, and the server
        // picks the quest.
        var parameter = new CreateBattleParameter { IsTutorial = true };
        var retryAction = new UnityAction(OnTutorialLoad);

        // Among the three load methods, only this one starts the loading display itself.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        StartCoroutine(
            _globalNavigator.CreateBattleParameterToServer(
                parameter,
                model => { OnSuccess(parameter, model, false); }, // 成功時
                ex => { ApiUtil.OnFail(ex, retryAction, true); })); // 失敗時
    }

    #endregion

    #region onSuccess

    /// <summary>
    /// 成功時のアクション
    /// </summary>
    /// <param name="parameter">バトル開始パラメータ</param>
    /// <param name="apiResult">APIの結果</param>
    /// <param name="canUseAp">APが使用できるか ※APを使用する場合はTrue</param>
    private void OnSuccess(CreateBattleParameter parameter, BattleApiModel apiResult, bool canUseAp = true)
    {
        // AP不足だった場合
        if (canUseAp && apiResult.ErrorCode == BattleApiErrorCode.スタミナ切れ)
        {
            // Each error branch ends the loading display before showing UI, since no scene change
            // will follow.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

            // Stamina shortage opens the AP recovery confirmation and stops; no battle data is
            // created.
            _questSelectManager.RecoverAp.ConfirmRecoveryAp();
            return;
        }

        // デッキエラーだった場合
        if (apiResult.ErrorCode == BattleApiErrorCode.データ不正)
        {
            // Checks run in order stamina, invalid data, out of time; a result matching none of
            // them continues to battle setup.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

            // MultiQuestのバトルパラメータ作成時にエラーとなったので、コネクションをクローズして、次回起動時に再接続する
            if (apiResult.IsMultiQuest)
            {
                // The Photon lobby is destroyed on failure, so a later multiplayer attempt
                // reconnects.
                Destroy(_questSelectManager.PhotonLobby);
            }

            // カスタムメッセージ表示して、シングルクエストならデッキ選択に戻る、マルチならマルチデッキ選択に戻る
            NoticeManager.Instance.CreateNoticeShort("クエスト失敗", apiResult.ErrorMessage, "OK",
                () =>
                {
                    // The panel that is hidden depends on mode: the recruit room in multiplayer,
                    // the deck selection in single play; either way the quest mode panel is shown
                    // and the footer re-enabled.
                    var disableObjects = apiResult.IsMultiQuest
                        ? new[] { _questSelectManager.MultiRecruitRoom.gameObject }
                        : new[] { _questSelectManager.QuestSelectDeckSelect.gameObject };

                    // バックボタンのアクション：クエストモード画面に切り替える
                    StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(disableObjects, new[] { _questSelectManager.QuestModeSelect.gameObject },
                         _questSelectManager.QuestModeSelect.Title, _questSelectManager.QuestModeSelect.SubTitle, _questSelectManager.QuestModeSelect.BackButtonAction,
                         () => { SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true; }));
                }
            );
            return;
        }

        // バトル開始パラメータ作成に失敗していた場合
        if (apiResult.ErrorCode == BattleApiErrorCode.時間外)
        {
            // Unlike invalid data, this error returns to the home scene instead of the quest mode
            // panel.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

            // MultiQuestのバトルパラメータ作成時にエラーとなったので、コネクションをクローズして、次回起動時に再接続する
            if (apiResult.IsMultiQuest)
            {
                Destroy(_questSelectManager.PhotonLobby);
            }

            // カスタムメッセージを表示して、ホームに戻る
            NoticeManager.Instance.CreateNoticeShort("クエスト失敗", apiResult.ErrorMessage, "OK",
                () =>
                {
                    // ホームへ
                    _globalNavigator.LoadScene("HomeScene");
                });
            return;
        }

        // マルチクエストかつホストだった場合は、全員にバトル開始パラメータを送信し、全員の受信を待つ
        if (apiResult.IsMultiQuest && _questSelectManager.MultiQuestPhotonManager.Room.IsHost)
        {
            // Only the host reaches this branch; BattleId and the enemy deck type per battle count
            // are written onto the shared parameter before it is sent, so members get the server's
            // values. BattleCount must be unique across BattleMasters, or ToDictionary throws.
            parameter.BattleId = apiResult.BattleId;

            // バトル回数ごとの敵デッキ種別を送信
            parameter.EnemyDeckTypes = apiResult.QuestMaster.BattleMasters.ToDictionary(x => x.BattleCount, y => y.EnemyDeckType);

            // The host sends the parameter, marks its own copy as received, then waits; battle
            // data is created only after ObserveReceivedBattleParameter calls back.
            _questSelectManager.MultiQuestPhotonManager.Events.SendLoadBattleScene(parameter);
            _questSelectManager.MultiQuestPhotonManager.Room.OnReceivedBattleParamter();

            StartCoroutine(_questSelectManager.ObserveReceivedBattleParameter(() =>
            {
                StartCoroutine(CreateBattleDataHolder(apiResult));
            }));
        }
        else
        {
            // 助っ人がいたらfriendpointに加算
            if (!apiResult.IsMultiQuest && parameter.Helper != null)
            {
                // Friend points are added only in single play with a helper; the sum is capped, so
                // any total above MaxGachaPoint becomes exactly MaxGachaPoint.
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint = (MaxGachaPoint >= SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint + parameter.Helper.FriendPoint) ? SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint + parameter.Helper.FriendPoint : MaxGachaPoint;
            }

            // Non-host multiplayer members and single play build battle data at once, without
            // waiting.
            StartCoroutine(CreateBattleDataHolder(apiResult));
        }
    }

    #endregion

    #region onFail

    /// <summary>
    /// バトルAPI失敗時（想定内の失敗時）
    /// </summary>
    /// <param name="message">警告メッセージ</param>
    /// <param name="retryAction">リトライ時のアクション</param>
    private void OnHandledFailMulti(string message, UnityAction retryAction)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

        // Ends loading and shows a retry dialog; the retry button calls retryAction, and the
        // cancel button has no callback here.
        NoticeManager.Instance.CreateNotice("エラー", "通信エラーが発生しました。\n電波の良い所で再度お試しください。", "リトライ", retryAction, "キャンセル");
    }

    /// <summary>
    /// バトルAPI失敗時（マルチクエスト・想定外の失敗時）
    /// </summary>
    /// <param name="www">W3クラス</param>
    /// <param name="retryAction">リトライ時のアクション</param>
    private void OnUnHandledFailMulti(WWW www, UnityAction retryAction)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

        NoticeManager.Instance.CreateNotice("エラー", "通信エラーが発生しました。\n電波の良い所で再度お試しください。", "リトライ", retryAction, "キャンセル");
    }
    #endregion


    #region BattleDataHolder

    /// <summary>
    /// バトルデータの保管用オブジェクトを作成する
    /// </summary>
    /// <param name="apiResult">結果のモデル</param>
    /// <returns>保管用オブジェクト</returns>
    public IEnumerator CreateBattleDataHolder(BattleApiModel apiResult)
    {
        // The settings from the result are stored before the first yield, so they are set even if
        // bundle initialisation fails.
        SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem = apiResult.FlexibleAppSettingsItem;
        // Initialisation is retried 3 times, 2 seconds apart; if it still fails, the error handler
        // can restart this whole coroutine, and this run then stops after the yield.
        var initFailed = false;
        yield return Assets.Scripts.AssetBundles.AssetBundleManager
                                .Initialize()
                                .OnErrorRetry((Exception ex) => { }, 3, TimeSpan.FromSeconds(2))
                                .StartAsCoroutine(
                                       _ => { }, // 成功処理
                                       ex => { initFailed = true; ApiUtil.OnFail(ex, () => { StartCoroutine(CreateBattleDataHolder(apiResult)); }, true); });
        //                                      ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ リトライさせる     
        if (initFailed)
        {
            yield break;
        }


        // The holder lives on a new GameObject named "BattleData" and receives the current user's
        // Uid together with the full API result.
        var userId = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
        var instance = new GameObject("BattleData");
        var battleDataHolder = instance.AddComponent<BattleDataHolder>();
        battleDataHolder.SetData(userId, apiResult);

        // 読み込んだアセットバンドルのキャッシュをクリア ＆ アンロード ※Objectの中身がアンロードされて空になるので、参照値も削除 ↑で作ったインスタンスは破壊しない
        Assets.Scripts.AssetBundles.CharacterAssetBundle.LoadedCharacterIcons.ForEach(x => Assets.Scripts.AssetBundles.AssetBundleManager.UnloadAssetBundle(x, unloadAllLoadedObjects: true, force: true));
        // The list is cleared only after its entries are unloaded, because it supplies the bundle
        // names; its objects are empty after unloading.
        Assets.Scripts.AssetBundles.CharacterAssetBundle.LoadedCharacterIcons.Clear();

        // キャッシュをクリア
        CharacterIconController.Cached.Clear();

        // 進化素材
        Assets.Scripts.AssetBundles.AssetBundleManager.UnloadAssetBundle("common/item/evolution", true, true);
        // Each item cache is cleared right after its bundle is unloaded with all loaded objects,
        // because the cached objects would otherwise point at unloaded assets.
        EvolutionItemPrefabController.Cached.Clear();
        // プラス素材
        Assets.Scripts.AssetBundles.AssetBundleManager.UnloadAssetBundle("common/item/plus", true, true);
        PlusItemIconPrefabController.Cached.Clear();
        // 入場チケット
        Assets.Scripts.AssetBundles.AssetBundleManager.UnloadAssetBundle("common/item/questticket", true, true);
        QuestTicketPrefabController.Cached.Clear();

        // シーン移動
        _globalNavigator.LoadScene("PreBattleScene");

        // マルチクエストだった場合、photonManagerを生存させる ※Objectはメモリ確保されてるだけで中身が無くなっちゃうので、参照が必要。
        if (apiResult.IsMultiQuest)
        {
            // Photon message handling is paused so messages are not processed while the scene
            // loads.
            PhotonNetwork.isMessageQueueRunning = false; // シーン読み込み中はメッセージ処理を停止する
            // The manager and its lobby, room and event parts are all kept across the scene
            // change, so the multiplayer session continues into battle.
            DontDestroyOnLoad(_questSelectManager.MultiQuestPhotonManager);
            DontDestroyOnLoad(_questSelectManager.MultiQuestPhotonManager.Lobby);
            DontDestroyOnLoad(_questSelectManager.MultiQuestPhotonManager.Room);
            DontDestroyOnLoad(_questSelectManager.MultiQuestPhotonManager.Events);
        }
    }

    #endregion
}
