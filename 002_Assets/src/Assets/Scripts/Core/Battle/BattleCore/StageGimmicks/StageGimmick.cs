/*
 * Holds up to two stage gimmick masters for a battle, builds one active gimmick object from them,
 * and forwards battle events to that object. Create() must run after construction to fill
 * ActivatingStageGimmick, because every forwarding method checks that object first and does
 * nothing without it. Turn, battle-start and attack hooks pass through here as coroutines or as
 * delegates the gimmick may leave null. Initialize() clears both the masters and the active
 * gimmick, so a later Create() builds nothing. The multiplayer send and receive members at the end
 * throw on this class.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks
{
	/// <summary>ステージギミック基礎</summary>
	public class StageGimmick
	{
		/// <summary>
		/// Captured once in the constructor from the singleton, so the BattleManager that exists at
		/// construction is the one ExecuteTurnChangeRoutine uses.
		/// </summary>
		protected readonly BattleManager BattleManager;

		/// <summary>ステージギミックのマスター情報を保持するクラス</summary>
		public StageGimmickMasterDto[] StageGimmickMasters { get; private set; }

		/// <summary>発動しているステージギミック</summary>
		public AbstractStageGimmick ActivatingStageGimmick { get; protected set; }

		/// <summary>発動中か確認する</summary>
		public virtual bool IsActivating { get { return ActivatingStageGimmick != null && ActivatingStageGimmick.IsActivating; } }

		public StageGimmick(StageGimmickMasterDto stageGimmickMaster01, StageGimmickMasterDto stageGimmickMaster02)
		{
			BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
			// A second master is kept only if there is a first: (A, null) gives [A], (A, B) gives
			// [A, B], and (null, B) gives null, so Create() then builds no gimmick.
			StageGimmickMasters = (stageGimmickMaster01 != null)
				? (stageGimmickMaster02 != null) ? new[] { stageGimmickMaster01, stageGimmickMaster02 } : new[] { stageGimmickMaster01 }
				: null;
		}

		/// <summary>初期化処理</summary>
		public void Initialize()
		{
			// Clearing the masters as well as the active gimmick means a Create() call after this
			// leaves ActivatingStageGimmick null.
			ActivatingStageGimmick = null;
			StageGimmickMasters = null;
		}

		/// <summary>ターン開始後の処理</summary>
		public virtual IEnumerator ExecuteTurnChangeRoutine(PlayerType playerType)
		{
			// Reaches the gimmick through BattleManager.Battle.StageGimmick rather than this
			// instance, so the call runs on whatever StageGimmick that battle currently holds.
			if (playerType == PlayerType.Player)
			{
				if (BattleManager.Battle.StageGimmick.IsActivating)
					yield return BattleManager.StartCoroutine(BattleManager.Battle.StageGimmick.ExecuteChangePlayerTurn(null));
			}
			else
			{
				if (BattleManager.Battle.StageGimmick.IsActivating)
					yield return BattleManager.StartCoroutine(BattleManager.Battle.StageGimmick.ExecuteChangeEnemyTurn(null));
			}
		}

		/// <summary>攻撃開始前の処理</summary>
		public IEnumerator ExecuteChangePlayerTurn(int? stageGimmickId)
		{
			// The player-turn hook runs only if some attacker is alive and not paralysed;
			// with none left the gimmick is skipped for this turn.
			if (IsActivating)
			{
				//攻撃可能なキャラクターが存在しているか確認する
				var hasAttacker = SingletonMonoBehaviour<BattleManager>.Instance.GetAttackCharacterController(x =>
					x.Character.IsAlive.Value && !x.Character.HasAbnormalState(CharacterAbnormalState.麻痺)).Any();
				// The hook is skipped for this turn unless at least one attacker is alive and not
				// paralysed; the false argument is passed unchanged to OnChangePalyerTurn.
				if (hasAttacker)
					yield return SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine(ActivatingStageGimmick.OnChangePalyerTurn(false, stageGimmickId));
			}
		}

		/// <summary>敵の起動前の処理</summary>
		public IEnumerator ExecuteChangeEnemyTurn(int? stageGimmickId)
		{
			if (IsActivating)
			{
				yield return SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine(ActivatingStageGimmick.OnChangeEnemyTurn(stageGimmickId));
			}
		}

		/// <summary>攻撃計算を行う前の加算処理</summary>
		public BattleArithmeticParameter ExecuteAttackCalculateAction(BattleArithmeticParameter parameter)
		{
			// The delegate may be null on gimmicks that do not change attack calculation, so it is
			// checked along with IsActivating.
			if (IsActivating && ActivatingStageGimmick.AttackCalculateAction != null)
				ActivatingStageGimmick.AttackCalculateAction(parameter);
			// Returns the object it was given, so the delegate can change the result only by
			// changing that object.
			return parameter;
		}

		/// <summary>攻撃計算を行う前の加算処理（スキル攻撃用）</summary>
		public BattleArithmeticParameter ExecuteSkillAttackCalculateAction(BattleArithmeticParameter parameter)
		{
			// Skill calculations also need the gimmick's CanExecuteForSkillAttackCalculation flag;
			// when it is false, the parameter comes back without the gimmick touching it.
			if (IsActivating && ActivatingStageGimmick.CanExecuteForSkillAttackCalculation && ActivatingStageGimmick.AttackCalculateAction != null)
				ActivatingStageGimmick.AttackCalculateAction(parameter);
			return parameter;
		}

		/// <summary>攻撃を行う前の加算処理</summary>
		public void ExecuteAttackStartAction()
		{
			if (IsActivating && ActivatingStageGimmick.AttackStartAction != null)
				ActivatingStageGimmick.AttackStartAction();
		}

		/// <summary>攻撃を行った後の加算処理</summary>
		public AttackResultDto ExecuteAttackResultAction(AttackResultDto attackResult, bool isAffected, bool isLastHit, CharacterAttackType attackType)
		{
			// Uses AttackResultAction, the same delegate that ExecuteSkillAttackResultAction
			// calls, but passes the caller's attack type instead of fixing it to a skill attack.
			if (IsActivating && ActivatingStageGimmick.AttackResultAction != null)
				ActivatingStageGimmick.AttackResultAction(attackResult, isAffected, isLastHit, attackType);
			return attackResult;
		}

		/// <summary>攻撃を行った後の加算処理</summary>
		public AttackResultDto ExecuteAttackAddResultPredictAction(AttackResultDto attackResult, bool isAffected, bool isLastHit, CharacterAttackType attackType)
		{
			// Uses the separate AttackAddResultPredictAction delegate, so the prediction path can
			// differ from the real result path in ExecuteAttackResultAction.
			if (IsActivating && ActivatingStageGimmick.AttackAddResultPredictAction != null)
				ActivatingStageGimmick.AttackAddResultPredictAction(attackResult, isAffected, isLastHit, attackType);
			return attackResult;
		}

		/// <summary>攻撃を行った後の加算処理（スキル攻撃用）</summary>
		public AttackResultDto ExecuteSkillAttackResultAction(AttackResultDto attackResult, bool isAffected, bool isLastHit)
		{
			// Skill results are always reported to the gimmick as skill attacks.
			if (IsActivating && ActivatingStageGimmick.CanExecuteForSkillAttackResult && ActivatingStageGimmick.AttackResultAction != null)
				ActivatingStageGimmick.AttackResultAction(attackResult, isAffected, isLastHit, CharacterAttackType.攻撃スキル);
			return attackResult;
		}

		/// <summary> 戦闘開始時の処理 </summary>
		public IEnumerator BattleStartRoutine()
		{
			if (IsActivating)
			{
				yield return SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine(ActivatingStageGimmick.OnBattleStart());
			}
		}

		/// <summary>修羅・死亡座標を指定するギミックで使用する</summary>
		public void ExecuteDeadAction(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, PlayerType targetType, bool isMine)
		{
			// Checks only that a gimmick exists, not IsActivating, so deaths are still reported to
			// a gimmick that is no longer active.
			if (ActivatingStageGimmick != null)
				ActivatingStageGimmick.Dead(attackerCharacterId, attackerDeckPosition, targetDeckPosition, targetType, isMine);
		}

		/// <summary>鏡、身代わり、分散で使用、条件満たしてたらギミック解除</summary>
		public void ExecuteExtinction(StageGimmickCategory stageGimmickCategory, int attackCharacterId, DeckPosition? deckPosition, bool isMine)
		{
			if (IsActivating)
			{
				ActivatingStageGimmick.OnExtinct(stageGimmickCategory, attackCharacterId, deckPosition, isMine);
			}
		}

		/// <summary>カウントダウンを成功させる</summary>
		public void Success(AbstractCharacterController countDown)
		{
			// Needs both IsActivating and the gimmick's CanExecuteSucceess flag; otherwise the
			// countdown success is ignored.
			if (IsActivating && ActivatingStageGimmick.CanExecuteSucceess)
			{
				ActivatingStageGimmick.SuccessCountDown(countDown);
			}
		}

		/// <summary>シールドブレイク値を減算可能か。true : 可能、false : 不可能</summary>
		public bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
		{
			// The gimmick decides only while it is active.
			if (IsActivating)
				return ActivatingStageGimmick.CanDecrementShieldBreakRate(targetDeckPosition);
			// With no active gimmick, shield break decrements are allowed.
			return true;
		}

		/// <summary>ギミッククラスを作成する</summary>
		public void Create()
		{
			// Passes null as the second master when only one was stored, which selects the
			// single-gimmick branch in the overload below.
			if (StageGimmickMasters != null)
				ActivatingStageGimmick = Create(StageGimmickMasters[0], StageGimmickMasters.Length <= 1 ? null : StageGimmickMasters[1]);
		}

		/// <summary>ギミッククラスを作成する</summary>
		public virtual AbstractStageGimmick Create(StageGimmickMasterDto stageGimmickMaster01, StageGimmickMasterDto stageGimmickMaster02 = null)
		{
			// The branch is chosen by the first master's category alone. Example: with
			// [A(カウントダウン)], this returns GimmickCountDown(A); with [A(カウントダウン), B], it returns
			// GimmickMultiplyGimmick(A, B) whatever B's category is.
			switch (stageGimmickMaster01.GimmickCategory)
			{
				case StageGimmickCategory.エネミーリンク:
					// A single enemy-link master is told apart by its effect type; an effect type
					// not listed falls out of the inner switch.
					if (stageGimmickMaster02 == null)
					{
						switch (stageGimmickMaster01.GimmickEffectType)
						{
							case StageGimmickEffectType.ダメージ無し: return new EnemyLink.GimmickGuardianLink(stageGimmickMaster01);
							case StageGimmickEffectType.AttackDefenseバフ: return new EnemyLink.GimmickBufferLink(stageGimmickMaster01);
							case StageGimmickEffectType.BurstAttackバフ: return new EnemyLink.GimmickBurstLink(stageGimmickMaster01);
						}
					}
					else
					{
						return new Multiply.GimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
					}
					// Reached only for a single enemy-link master with an unlisted effect type,
					// which ends in the null return below.
					break;
				case StageGimmickCategory.カウントダウン:
					if (stageGimmickMaster02 == null)
					{
						return new CountDown.GimmickCountDown(stageGimmickMaster01);
					}
					else
					{
						return new Multiply.GimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
					}
				case StageGimmickCategory.インビジブル:
					if (stageGimmickMaster02 == null)
					{
						return new Invisible.GimmickInvisible(stageGimmickMaster01);
					}
					else
					{
						return new Multiply.GimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
					}
				case StageGimmickCategory.マーキング:
					if (stageGimmickMaster02 == null)
					{
						return new Marking.GimmickMarking(stageGimmickMaster01);
					}
					else
					{
						return new Multiply.GimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
					}
				case StageGimmickCategory.エリアエフェクト:
					if (stageGimmickMaster02 == null)
					{
						return new AreaEffect.GimmickAreaEffect(stageGimmickMaster01);
					}
					else
					{
						return new Multiply.GimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
					}
				case StageGimmickCategory.シール:
					if (stageGimmickMaster02 == null)
					{
						return new Seal.GimmickSeal(stageGimmickMaster01);
					}
					else
					{
						return new Multiply.GimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
					}
				case StageGimmickCategory.スフィア:
					if (stageGimmickMaster02 == null)
					{
						return new Sphere.GimmickSphere(stageGimmickMaster01);
					}
					else
					{
						return new Multiply.GimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
					}
				case StageGimmickCategory.バリア:
					if (stageGimmickMaster02 == null)
					{
						return new Barrier.GimmickFullBarrier(stageGimmickMaster01);
					}
					else
					{
						return new Multiply.GimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
					}
				case StageGimmickCategory.フェーズチェンジ:
					if (stageGimmickMaster02 == null)
					{
						return new PhaseChange.GimmickPhaseChange(stageGimmickMaster01);
					}
					else
					{
						return new Multiply.GimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
					}
			}
			// Categories not listed in the switch also return null, which leaves IsActivating
			// false, so the hooks above do nothing.
			return null;
		}

		// ↓↓↓　マルチ用処理　↓↓↓

		/// <summary>入室待ちか確認する</summary>
		public virtual bool IsPreparingReady { get; set; }

		/// <summary>ギミック発動の送信</summary>
		public virtual void SendExecuteTurnChangeRoutine(int stageGimmickId, PlayerType playerType, int[] masterDeckPositions = null, bool isFlag = false)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>ターンチェンジ時の受信</summary>
		public virtual IEnumerator ReceiveExecuteTurnChangeRoutine(Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion.StageGimmickExecution stageGimmickExecution)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>発動終了を通知する</summary>
		public virtual void SendReadyStageGimmick(int stageGimmickId)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>発動終了を受け取る</summary>
		public virtual void ReceiveReadyStageGimmick(int readyUserId, int stageGimmickId)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>ホストが発動終了判定をする</summary>
		public virtual void ReceiveReadyStageGimmick()
		{
			throw new System.NotImplementedException();
		}

		/// <summary>ホストが判定終了の通知を送る</summary>
		public virtual void SendCompleteStageGimmick()
		{
			throw new System.NotImplementedException();
		}

		/// <summary>ゲストがホストの判定終了の通知を受け取る</summary>
		public virtual void ReceiveCompleteStageGimmick()
		{
			throw new System.NotImplementedException();
		}

		/// <summary>カウントダウンギミック発動時</summary>
		public virtual void ReceiveCountDownSuccess(DeckPosition deckPosition)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>カウントダウンギミック発動が停止</summary>
		public virtual void ReceiveCountDownStop(DeckPosition deckPosition)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>発動されたステージギミックの処理を実行する</summary>
		public virtual void ReceiveExecuteTarget(Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion.StageGimmickExecution stageGimmickExecution)
		{
			throw new System.NotImplementedException();
		}
	}
}
