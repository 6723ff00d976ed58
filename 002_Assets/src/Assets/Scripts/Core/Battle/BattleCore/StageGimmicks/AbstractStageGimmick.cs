/*
 * Base class for stage gimmicks, declaring the hooks the battle calls at battle start, at each
 * player or enemy turn change, on a death, on extinction and around attacks. Subclasses must
 * supply the turn routines, the attack delegates, the death and extinction handlers and the
 * capability flags. The countdown and send/receive members do nothing by default, and the receive
 * routines end on their first step, so a subclass overrides only the ones it uses. Two protected
 * helpers share the on-screen slice-in and battle-log output for a gimmick starting and ending.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks
{
    /// <summary>
    /// ステージギミックのAbstractクラス
    /// </summary>
    public abstract class AbstractStageGimmick
    {
        protected bool IsExtinct { get; set; }
        /// <summary>
        /// Publicly settable, unlike the protected IsExtinct, so code outside the gimmick can mark
        /// it complete.
        /// </summary>
        public bool IsCompletedStageGimmick { get; set; }
        public abstract bool IsActivating { get; }

        public abstract bool CanExecuteForSkillAttackCalculation { get; }

        public abstract bool CanExecuteForSkillAttackResult { get; }

        /// <summary>
        /// Decided per target position, unlike the other capability checks, which are parameterless
        /// properties.
        /// </summary>
        public abstract bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition);

        public abstract bool CanExecuteSucceess { get; }

        public abstract IEnumerator OnBattleStart();

        /// <summary>
        /// プレイヤーのターン開始前チェック
        /// プレイヤーのカウントダウンを呼び出している場合、減らす。
        /// </summary>
        /// <param name="isBattleStart"></param>
        /// <param name="stageGimmickId"></param>
        /// <returns></returns>
        public abstract IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId);

        /// <summary>
        /// エネミーのターン開始前チェック
        /// エネミーのカウントダウンを呼び出している場合、減らす。
        /// </summary>
        /// <param name="stageGimmickId"></param>
        /// <returns></returns>
        public abstract IEnumerator OnChangeEnemyTurn(int? stageGimmickId);

        public virtual void SuccessCountDown(AbstractCharacterController countDown) { }

        public virtual void StopCountDown(AbstractCharacterController countDown, bool isForced) { }

        public abstract void OnExtinct(BattleConstBase.StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine);

        /// <summary>
        /// The four attack delegates are publicly readable, but only subclasses may assign them,
        /// through the protected setters.
        /// </summary>
        public abstract System.Action AttackStartAction { get; protected set; }

        public abstract System.Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

        public abstract System.Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType> AttackAddResultPredictAction { get; protected set; }

        public abstract System.Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType> AttackResultAction { get; protected set; }

        public abstract void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, BattleConstBase.PlayerType targetType, bool isMine);

        /// <summary>
        /// Has no default body, unlike the Receive routines, so every gimmick must implement its
        /// own turn-change sending; the observer and cancellation token are handed to that
        /// implementation.
        /// </summary>
        public abstract IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType);

        /// <summary>
        /// The default ends at once with no work, so gimmicks without a received turn-change step
        /// need not override it.
        /// </summary>
        public virtual IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution) { yield break; }

        public virtual void ReceiveCompleteStageGimmick() { }

        public virtual void SendSuccessCountDown(DeckPosition deckPosition) { }

        public virtual void SendStopCountDown(DeckPosition deckPosition) { }

        public virtual void ReceiveCountDownSuccess(DeckPosition deckPosition) { }

        public virtual void ReceiveCountDownStop(DeckPosition deckPosition) { }

        public virtual IEnumerator ReceiveExecuteTarget(StageGimmickExecution stageGimmickExecution) { yield break; }

        protected void OnExecutionGimmickSliceIn(BattleConstBase.PlayerType playerType, string effectText, int? characterId = null, DeckPosition? deckPosition = null, bool positive = false)
        {
            // Shows a slice-in with a fixed title and effectText as the body, then logs effectText
            // as a gimmick start; when omitted, characterId and deckPosition are null and positive
            // is false.
            SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(playerType, "ギミック発動", effectText, characterId, deckPosition, positive, true, true);
            SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogStageGimmickStart(effectText);
        }

        protected void OnExtinctionGimmickSliceIn(BattleConstBase.PlayerType playerType, string effectText, int? characterId, DeckPosition? deckPosition, bool positive = true, bool isMine = true)
        {
            // Unlike the activation helper, this slice-in gets a fixed title and no body text,
            // effectText reaches only the battle log as a gimmick end, and positive defaults to
            // true.
            SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(playerType, "ギミック消滅！", null, characterId, deckPosition, positive, true, true);
            SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogStageGimmickEnd(effectText);
        }
    }
}
