/*
 * Handles the end of a quest battle. When the result animation finishes, OnAnimationEnd takes the
 * battle's stats from BattleManager and BattleDataHolder, builds a QuestResultParameter and posts
 * it to the quest result API. On success, OnSuccessResult merges the returned equipped characters
 * into GlobalObject, places the DTO on a new QuestResultDataHolder object and loads
 * PreBattleScene. On an API error code it shows a notice that leads back to QuestSelectScene
 * instead. UseApOrTicket is a separate request that spends stamina and flags BattleManager when
 * done; subclasses use the two virtual flags to choose when it runs, and override the BGM, result
 * and arena or GvG hooks.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Arena;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.Quest;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class Quest
    {
        /// <summary>
        /// Cached from the singleton in the constructor, so the BattleManager must be in place
        /// before any Quest is built; every member below reads quest and battle state through this
        /// reference.
        /// </summary>
        protected readonly BattleManager BattleManager;

        public Quest()
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        }

        /// <summary>
        /// 演出再生が終わったかどうか
        /// </summary>
        public bool IsEnd
        {
            // True once no battle master is still in バトル前 or バトル中, i.e. every wave has reached
            // some other status; an empty BattleMasters array also yields true.
            get { return !BattleManager.QuestMaster.BattleMasters.Any(x => x.BattleStatus == BattleConstBase.BattleStatus.バトル前 || x.BattleStatus == BattleConstBase.BattleStatus.バトル中); }
        }

        public virtual void PlayBgm()
        {
            // Only event, main and raid quests choose music here; any other quest type leaves the
            // current BGM playing unless a subclass overrides this. In each case the last area
            // selects the boss track.
            switch (BattleManager.QuestMaster.QuestType)
            {
                case QuestType.イベント:
                    BgmController.Play(BattleManager.QuestMaster.IsLastArea ? BGM.イベント用のバトルボス : BGM.イベント用のバトル, 3f);
                    break;
                case QuestType.メイン:
                    BgmController.Play(BattleManager.QuestMaster.IsLastArea ? BGM.通常バトルボス : BGM.通常バトル, 3f);
                    break;
                case QuestType.レイド:
                    BgmController.Play(BattleManager.QuestMaster.IsLastArea ? BGM.通常バトルボス : BGM.通常バトル, 3f);
                    break;
            }
        }

        /// <summary>
        /// 戦闘が終了したらスタミナ減らすかどうか
        /// </summary>
        public virtual bool ShouldUseApOrTicketByJudgedBattle { get { return true; } }

        /// <summary>
        /// 戦闘始まったらスタミナ消費させるかどうか
        /// </summary>
        public virtual bool ShouldUseApOrTicketByStartLoading { get { return false; } }

        /// <summary>
        /// Only this class and its subclasses can set it; nothing in this class assigns it.
        /// </summary>
        public UniRx.IReactiveProperty<TimeSpan> RestTime { get; protected set; }

        /// <summary>
        /// Builds the parameter at the moment the animation ends, so it must run while
        /// BattleDataHolder and the battle counters are still alive.
        /// </summary>
        public virtual void OnAnimationEnd()
        {
            var parameter = CreateQuestResultParameter();
            OnLoadResult(parameter);
        }

        public virtual void OnDestroy()
        {
            // Frees assets nothing references any more, then destroys the BattleDataHolder object;
            // the Unity object bool check skips a holder that is missing or already destroyed.
            Resources.UnloadUnusedAssets();
            if (SingletonMonoBehaviour<BattleDataHolder>.Instance)
            {
                UnityEngine.Object.Destroy(SingletonMonoBehaviour<BattleDataHolder>.Instance.gameObject);
            }
        }

        /// <summary>
        /// クリア時の報酬情報などを生成します
        /// </summary>
        /// <returns></returns>
        public virtual QuestResultParameter CreateQuestResultParameter()
        {
            // Quest identity and the multi-quest flag come from this holder, while the combo,
            // chain and turn counters come from BattleManager.
            var battleDataHolder = SingletonMonoBehaviour<BattleDataHolder>.Instance;

            // The combo metadata is only written while a recording session is active.
            if (Everyplay.IsRecording())
            {
                Everyplay.SetMetadata("max_combo_count", BattleManager.Combo.MaxCount);
            }

            return new QuestResultParameter
            {
                // 引数に渡すパラメータ達
                BattleId = battleDataHolder.BattleId,
                IsMultiQuest = battleDataHolder.IsMultiQuest,
                IsTutorial = SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial,
                QuestType = battleDataHolder.QuestType,
                StageId = battleDataHolder.QuestMaster.StageId,
                AreaId = battleDataHolder.QuestMaster.AreaId,
                TypeId = battleDataHolder.QuestMaster.TypeId,
                EventNo = battleDataHolder.QuestMaster.EventNo,
                Gold = SingletonMonoBehaviour<UIRootManager>.Instance.UiGoldCountController.Gold,
                TurnCount = BattleManager.Turn.Count.Value,
                MaxComboCount = BattleManager.Combo.MaxCount,
                MaxBurstAttackContinueCount = BattleManager.BurstAttackState.MaxContinueCount,
                MaxBurstChainRollCount = BattleManager.BurstChainState.MaxRollCount,
                TotalBurstChainCount = BattleManager.BurstChainState.TotalCount,
                TotalFullBurstChainCount = BattleManager.BurstChainState.TotalFullChainCount,
                TotalPerfectChaseActionCount = BattleManager.ChaseAction.TotalPerfectCount,
                TotalChaseActionExecutionCount = BattleManager.ChaseAction.ExecutionCount,
                AuraEffectCount = BattleManager.AuraGimmick.AuraEffectCounts,
                Players = BattleManager.Players.Select(x => x.Character.ConvertToResultCharacter()).ToArray(),
                Enemies = BattleManager.QuestMaster.BattleMasters.ToDictionary(x => x.BattleCount, y => y.Enemies.Select(x => x.ConvertToResultCharacter()).ToArray())
            };
        }

        /// <summary>
        /// ロード完了後にAPIから取得してきた情報を使う
        /// </summary>
        private void OnSuccessResult(QuestResultDto apiResult)
        {
            // Any code other than なし stops here. The notice shows the server's message, and its
            // button returns to QuestSelectScene with the home theme; no result holder is created
            // and global data is left unchanged.
            if (apiResult.ErrorCode != BattleApiErrorCode.なし)
            {
                // エラーメッセージをダイアログで表示
                NoticeManager.Instance.CreateNotice(
                    "エラー",
                    apiResult.ErrorMessage,
                    string.Format("クエスト{0}TOPへ", Environment.NewLine),
                    () => {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("QuestSelectScene");
                        BgmController.Play(BGM.ホームテーマ);
                    }
                );
                return;
            }

            // マークの方々のデータはリザルトで変更する可能性があるので更新しておく
            SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters
                .Where(x => apiResult.UserEquipCharacters.All(y => y.Id != x.Id))
                .Concat(apiResult.UserEquipCharacters)
                .ToArray();

            // ロード完了した情報を元にロードシーンを作成し、結果は次回のシーン遷移後に読み込むようにする
            var go = new GameObject { name = "QuestResultDataHolder" };
            // SetData runs before LoadScene below, so the holder already carries the result when
            // the transition starts.
            var loadResult = go.AddComponent<QuestResultDataHolder>();
            loadResult.SetData(apiResult);

            // リザルトデータホルダーの情報をもとにシーン遷移する（恒常的なデータは GlobalObject あたりを見てください）
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PreBattleScene");
        }

        /// <summary>
        /// WWWによって返ってきた処理失敗を処理する
        /// </summary>
        protected void OnHandledFail(string message, UnityEngine.Events.UnityAction retryAction)
        {
            // The loading overlay is closed before the notice opens so that its retry button can
            // be used; pressing the button runs retryAction.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
            NoticeManager.Instance.CreateNotice(
                "エラー",
                "通信エラーが発生しました。\n電波の良い所で再度お試しください。",
                "リトライ",
                retryAction
            );
        }

        /// <summary>
        /// WWWによって返ってきたエラー処理失敗を処理する
        /// </summary>
        protected void OnUnHandledFail(WWW www, UnityEngine.Events.UnityAction retryAction)
        {
            // Same dialog and overlay handling as OnHandledFail.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
            NoticeManager.Instance.CreateNotice(
                "エラー",
                "通信エラーが発生しました。\n電波の良い所で再度お試しください。",
                "リトライ",
                retryAction
            );
        }

        /// <summary>
        /// タイムアウト
        /// </summary>
        protected void OnTimeout(UnityEngine.Events.UnityAction retryAction)
        {
            // Same flow as the other failure handlers, but with a timeout title.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
            NoticeManager.Instance.CreateNotice(
                "タイムアウト",
                "通信エラーが発生しました。\n電波の良い所で再度お試しください。",
                "リトライ",
                retryAction
            );
        }

        /// <summary>
        /// スタミナ使用を行います
        /// </summary>
        public void UseApOrTicket(UnityEngine.Events.UnityAction completeAction)
        {
            // Opens the loading overlay; both the success callback and the failure callback close
            // it again.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
            // The offset is server time minus app time, floored to whole seconds. Example: server
            // 10:00:05.7 against app 10:00:00 gives 5.7 s, so 5; a server 2.3 s behind gives -2.3,
            // which floors to -3.
            var timestamp = (int)Math.Floor((SingletonMonoBehaviour<GlobalObject>.Instance.ServerTime - SingletonMonoBehaviour<GlobalObject>.Instance.AppTime).TotalSeconds);
            ApiUtil.Post(
                ApiUrl.UseApOrTicket(),
                new UseApOrTicketParameter(timestamp),
                (UseApOrTicketResultDto result) => {
                    // The flag is set and ActionPoint is refreshed before completeAction runs, so
                    // the callback already sees the stamina as spent.
                    BattleManager.IsUsedApOrTicket = true;
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                    SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.ActionPoint = result.ActionPoint;

                    if (completeAction != null)
                    {
                        completeAction();
                    }
                },
                ex => {
                    // The retry handed to ApiUtil.OnFail reopens the overlay (with false) and
                    // calls this method again with the same completeAction, so each retry computes
                    // a new timestamp.
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                    ApiUtil.OnFail(
                        ex,
                        () => {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
                            UseApOrTicket(completeAction);
                        }
                    );
                }
            );
        }

        /// <summary>
        /// API(サーバ)からリザルト結果を取得する
        /// </summary>
        public virtual void OnLoadResult(QuestResultParameter parameter)
        {
            // No overlay is started here. A retry reposts the same parameter object, so the battle
            // stats are not read again.
            ApiUtil.Post(
                ApiUrl.QuestResult(),
                parameter,
                dto => OnSuccessResult(dto),
                ex => ApiUtil.OnFail(ex, retryAction: () => OnLoadResult(parameter))
            );
        }

        /// <summary>
        /// 聖戦本戦結果用のパラメータ作成
        /// </summary>
        public virtual GvGSecondRoundBattleResultParameter CreateGvGSecondResultParameter()
        {
            // The base throws; a quest type that needs GvG results must override this and
            // OnLoadGvGSecondResult.
            throw new NotImplementedException();
        }

        /// <summary>
        /// API(サーバ)から聖戦本戦のリザルト結果を取得する
        /// </summary>
        public virtual void OnLoadGvGSecondResult(GvGSecondRoundBattleResultParameter parameter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// アリーナ結果用のパラメータ作成
        /// </summary>
        public virtual ArenaResultParameter CreateArenaResultParameter(BattleConstBase.BattleStatus battleStatus, bool isRetired = false)
        {
            // The base throws; arena battles must override this and OnLoadArenaResult before
            // either is called.
            throw new NotImplementedException();
        }

        /// <summary>
        /// API(サーバ)からアリーナのリザルト結果を取得する
        /// </summary>
        public virtual void OnLoadArenaResult(ArenaResultParameter parameter)
        {
            throw new NotImplementedException();
        }
    }
}
