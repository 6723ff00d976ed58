/*
 * Runs a character's normal attack as a chain of taps, each tap consuming one attack motion.
 * Execute picks the targets, moves a motion from MotionQueue to MotionExecuteQueue and records a
 * predicted remaining hit point on each target. PrepareMotion then makes the first queued motion
 * the current Motion. Animation events drive the hits: each hit event computes results through
 * Calculate and applies them in AddResult. The end event hands control to a burst attack, starts
 * the next queued motion, or ends the attack. Count, both queues and Result are shared state,
 * reset through InitializeCount, InitializeQueue and ResetMotionQueue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore
{
	public class Attack : IAttack
	{
		protected readonly AbstractCharacterController CharacterController;
		protected readonly Character Character;
		protected readonly CharacterAnimation CharacterAnimation;
		protected readonly BattleManager BattleManager;

		/// <summary>
		/// Motions in the order InitializeQueue enqueues them. Execute finds the motion for a tap
		/// by matching AttackCount against Count + 1, so AttackCount values are 1-based.
		/// </summary>
		private readonly AttackMotion[] _attackMotions;

		public readonly int MaxCount;
		public readonly IReadOnlyReactiveProperty<int> RestCount;

		public AttackMotion Motion { get; protected set; }
		public Queue<AttackMotion> MotionQueue { get; protected set; }
		public Queue<AttackMotion> MotionExecuteQueue { get; protected set; }
		public List<AttackResultDto> Result { get; protected set; }
		/// <summary>
		/// Target positions of the most recent hit, overwritten on every hit event.
		/// </summary>
		public List<DeckPosition> LastTargetDeckPositions;
		public IReactiveProperty<int> Count { get; protected set; }
		/// <summary>
		/// 1-based index of the hit within Motion. It is incremented before each hit is calculated
		/// and reset to 0 when a motion's animation ends.
		/// </summary>
		public int CurrentHitCount { get; protected set; }
		public int LastAttackFrameCount { get; protected set; }
		public float LastAttackEndTime { get; protected set; }
		/// <summary>
		/// Guarding blocks new taps even when taps remain.
		/// </summary>
		public bool CanExecute => Character.IsAlive.Value && RestCount.Value > 0 && !CharacterController.IsGuard;
		/// <summary>
		/// Stays true from the first queued tap until the last motion's end event clears Motion and
		/// the animation leaves its attack state.
		/// </summary>
		public bool IsExecuting => MotionExecuteQueue.Count > 0 || CharacterAnimation.IsAttack || Motion != null;
		public AttackMotion[] AttackMotions
		{
			get { return _attackMotions; }
		}

		public Attack(AbstractCharacterController characterController, CharacterAnimation characterAnimation, AttackMotion[] attackMotions)
		{
			CharacterController = characterController;
			Character = characterController.Character;
			CharacterAnimation = characterAnimation;
			BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
			_attackMotions = attackMotions;
			// One tap per motion: RestCount falls from MaxCount to 0 as Count rises.
			MaxCount = attackMotions.Length;
			Count = new ReactiveProperty<int>(0);
			RestCount = Count.Select(x => MaxCount - x).ToReadOnlyReactiveProperty();
			MotionQueue = new Queue<AttackMotion>();
			MotionExecuteQueue = new Queue<AttackMotion>();
			Result = new List<AttackResultDto>();
			LastTargetDeckPositions = new List<DeckPosition>();
			InitializeQueue();
		}

		/// <summary>
		/// Only the counter is reset. Execute dequeues from MotionQueue whenever RestCount is above
		/// zero, so the queue must also be refilled with InitializeQueue before tapping again.
		/// </summary>
		public virtual void InitializeCount()
		{
			Count.Value = 0;
		}

		public void InitializeQueue()
		{
			MotionQueue.Clear();

			_attackMotions.ForEach(x => MotionQueue.Enqueue(x));
			// Clearing Result also clears the record Calculate uses to reject a hit that was
			// already applied.
			Result.Clear();
		}

		public void ResetMotionQueue()
		{
			// Setting Count to MaxCount drops RestCount to 0, so CanExecute and Execute refuse
			// further taps until InitializeCount runs.
			Count.Value = MaxCount;
			MotionQueue.Clear();
			MotionExecuteQueue.Clear();
		}

		public void SetLastTime()
		{
			LastAttackEndTime = Time.time;
		}

		/// <summary>
		/// 演出サイクル開始準備
		/// </summary>
		public void PrepareMotion()
		{
			SingletonMonoBehaviour<CameraController>.Instance.OnExecuteAttack(CharacterController.PlayerType);
			// Queue.Dequeue throws on an empty queue, so this must only be called after Execute
			// has queued at least one motion.
			Motion = MotionExecuteQueue.Dequeue();
		}

		/// <summary>
		/// ターゲットの予測残りHP値を取得する
		/// </summary>
		public int PredictRestTargetHitPoint(AttackMotion motion, AbstractCharacterController targetCharacter)
		{
			// Accumulates the EffectPoint of every hit of the motion. Damage is negative, so the
			// sum lowers the starting hit point.
			var predictHitPoint = 0;
			for (var hitCount = 1; hitCount <= motion.HitCount; hitCount++)
			{
				// The prediction always assumes no critical hit and no burst attack, and it fixes
				// ShieldBreakRate at 1.
				var arithmeticParameter = new BattleArithmeticParameter
				{
					AttackerType = Character.PlayerType,
					DeckPosition = Character.DeckPosition,
					ElementType = Character.ElementType,
					AttackMotion = motion,
					AttackPower = Character.AttackPower.Get(),
					CurrentHitCount = hitCount,
					IsBurstAttack = false,
					DamagePercentage = motion.DamagePercentage,
					IsCritical = false,
					AttackPowerBuff = Character.AttackPowerBuff,
					AttackFrameCount = Time.frameCount,
					TargetDeckPosition = targetCharacter.Character.DeckPosition,
					TargetElementType = targetCharacter.Character.ElementType,
					TargetCurrentTotalDamage = targetCharacter.CurrentTotalDamage,
					TargetDefense = targetCharacter.Character.Defense.Get(),
					TargetMaxHitPoint = targetCharacter.Character.MaxHitPoint.Get(),
					IsTargetDied = targetCharacter.IsDied,
					DefenseBuff = targetCharacter.Character.DefenseBuff,
					IsGuard = targetCharacter.IsGuard,
					IsTargetShieldBreak = targetCharacter.Character.IsShieldBreak.Value,
					ShieldBreakRate = 1,
					ComboCount = BattleManager.Combo.Count.Value,
					IsPlayerTurn = BattleManager.Turn.IsPlayer.Value
				};

				// The limit gimmick adjusts the parameters first, then the stage gimmick, before
				// the result is computed.
				arithmeticParameter = BattleManager.Battle.LimitGimmick.ExecuteAttackCalculateAction(arithmeticParameter);
				arithmeticParameter = BattleManager.Battle.StageGimmick.ExecuteAttackCalculateAction(arithmeticParameter);

				var attackResult = BattleArithmetic.GetAttackResultModel(arithmeticParameter);
				var isLastHit = hitCount == motion.HitCount;
				attackResult = BattleManager.Battle.StageGimmick.ExecuteAttackAddResultPredictAction(attackResult, true, isLastHit, CharacterAttackType.通常攻撃);

				// The barrier, perfect defense and reflection states are applied in this order,
				// matching the order AddResult uses for real hits.
				if (targetCharacter.Character.HasAbnormalState(CharacterAbnormalState.属性バリア))
				{
					var abnormalState = targetCharacter.Character.GetAbnormalState(CharacterAbnormalState.属性バリア);
					if (abnormalState != null)
					{
						var attackCharacterController = SingletonMonoBehaviour<BattleManager>.Instance.GetAttackCharacterController(Character.DeckPosition);
						attackResult = targetCharacter.Character.CalculateElementBarrier(attackResult, attackCharacterController);
					}
				}

				if (targetCharacter.Character.HasAbnormalState(CharacterAbnormalState.絶対防御))
				{
					var perfectDefenseAbnormalState = targetCharacter.Character.GetAbnormalState(CharacterAbnormalState.絶対防御);
					if (perfectDefenseAbnormalState != null)
					{
						attackResult = targetCharacter.Character.ExecutePerfectDefense(attackResult, targetCharacter);
					}
				}

				if (targetCharacter.Character.HasAbnormalState(CharacterAbnormalState.反射))
				{
					var reflectionAbnormalState = targetCharacter.Character.GetAbnormalState(CharacterAbnormalState.反射);
					if (reflectionAbnormalState != null)
					{
						double returnDamagePercentage;
						attackResult = targetCharacter.Character.CalculateReflection(reflectionAbnormalState.Value, CharacterAbnormalState.反射, attackResult, out returnDamagePercentage);
					}
				}

				predictHitPoint += attackResult.EffectPoint;
			}

			// Example: HP 1000 and hits of -50 and -70 return 880. If another queued attack
			// already predicted 300 remaining, the result is 180, so predictions chain across
			// queued attacks.
			if (!targetCharacter.PredictRestHitPoints.Any())
			{
				return targetCharacter.Character.HitPoint + predictHitPoint;
			}

			var lastPredictRestHitPoint = targetCharacter.PredictRestHitPoints.LastOrDefault();
			return lastPredictRestHitPoint.RestHitPoint + predictHitPoint;
		}

		public virtual bool Execute()
		{
			// A tap is refused without touching any state when no taps remain or the attacker is
			// dead.
			if (RestCount.Value <= 0 || !Character.IsAlive.Value)
			{
				return false;
			}

			var targets = BattleManager.TargetSelector(BattleManager.GetTargetCharacterController(), false);
			var abstractCharacterControllers = targets as AbstractCharacterController[] ?? targets.ToArray();
			if (!abstractCharacterControllers.Any())
			{
				return false;
			}

			// Only the first successful tap of a turn disables the menu and marks the attack as
			// started.
			if (!BattleManager.Turn.IsAttackStart)
			{
				BattleManager.Turn.IsShow = false;
				BattleManager.Turn.IsAttackStart = true;
				SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuDisable();
			}

			// With Count at 2, the motion with AttackCount 3 is chosen. If no motion has that
			// count, the tap is refused before any queue changes.
			var motion = AttackMotions.FirstOrDefault(x => x.AttackCount == Count.Value + 1);
			if (motion == null)
			{
				return false;
			}

			AbstractCharacterController[] targetCharacterControllers;
			if (motion.IsAllTarget)
			{
				// An all-target motion hits every living opponent, so the retargeting below
				// applies only to single-target motions.
				targetCharacterControllers = BattleManager.GetTargetCharacterController(x => x.Character.IsAlive.Value).ToArray();
			}
			else
			{
				var targetDeckPosition = BattleManager.TargetDeckPosition.Value;
				var targetCharacterController = BattleManager.GetTargetCharacterController(targetDeckPosition);
				// A dead current target is replaced. If no new target can be set, the tap is
				// refused.
				if (!targetCharacterController.Character.IsAlive.Value)
				{
					if (!BattleManager.TrySetTargetDeckPosition())
					{
						return false;
					}

					targetDeckPosition = BattleManager.TargetDeckPosition.Value;
					targetCharacterController = BattleManager.GetTargetCharacterController(targetDeckPosition);
				}

				// Earlier queued attacks may already be predicted to finish off this target. When
				// another candidate exists, the tap is redirected so it is not spent on a target
				// predicted to reach 0.
				if (targetCharacterController.PredictRestHitPoints.Any())
				{
					var candidates = BattleManager.TargetSelector(BattleManager.GetTargetCharacterController(), false).ToArray();
					if (candidates.Count() > 1)
					{
						var lastPredictRestHitPoint = targetCharacterController.PredictRestHitPoints.LastOrDefault();
						if (lastPredictRestHitPoint.RestHitPoint <= 0)
						{
							if (BattleManager.Turn.IsPlayer.Value)
							{
								// On the player's turn the first other candidate is taken and
								// becomes the shared target position for later taps.
								var nextTarget = candidates.FirstOrDefault(x => x.Character.DeckPosition != targetDeckPosition);
								BattleManager.TrySetTargetDeckPosition(nextTarget.Character.DeckPosition);
								targetCharacterController = BattleManager.GetTargetCharacterController(nextTarget.Character.DeckPosition);
							}
							else
							{
								var newTargets = candidates.Where(x => x.Character.DeckPosition != targetDeckPosition).Select(x => x.Character.DeckPosition);
								// On the enemy's turn the new target is drawn by weight from
								// EnemyTargetingRate, limited to the other candidates' positions,
								// and the shared target position is left unchanged.
								var target = BattleConst.EnemyTargetingRate.Where(x => newTargets.Contains(x.Key)).WeightedSample(x => x.Value).First();
								targetCharacterController = candidates.First(x => x.Character.DeckPosition == target.Key);
							}
						}
					}
				}

				targetCharacterControllers =
					new AbstractCharacterController[]
					{
						targetCharacterController
					};
			}

			// The queue head gets the chosen targets. Count then rises, which lowers RestCount by
			// one.
			var newAttackMotion = MotionQueue.Dequeue();
			newAttackMotion.TargetCharacters = targetCharacterControllers;
			MotionExecuteQueue.Enqueue(newAttackMotion);
			Count.Value++;

			// Each target is reserved and given a predicted rest hit point keyed by attacker
			// position and AttackCount. Later taps read this prediction in
			// PredictRestTargetHitPoint and in the retargeting above.
			for (var i = 0; i < newAttackMotion.TargetCharacters.Length; i++)
			{
				var predictTargetHitPoint = PredictRestTargetHitPoint(newAttackMotion, newAttackMotion.TargetCharacters[i]);
				newAttackMotion.TargetCharacters[i].AddReserveTarget(false, Character.DeckPosition, newAttackMotion.AttackCount);
				newAttackMotion.TargetCharacters[i].AddPredictRestHitPoint(Character.DeckPosition, newAttackMotion.AttackCount, predictTargetHitPoint);
			}

			return true;
		}

		public AttackResultDto[] Calculate()
		{
			// Returns null once the hit index passes the motion's HitCount, so extra hit events do
			// nothing.
			if (Motion.HitCount < CurrentHitCount)
			{
				return null;
			}

			// A hit already stored for this AttackCount and hit index is not fired again. This
			// stops a repeated animation event from applying damage twice.
			if (Result.Any(x => x.AttackCount == Motion.AttackCount && x.CurrentHitCount == CurrentHitCount))
			{
				return null;
			}

			var attackResults = Motion.Fire(CharacterController, Motion, CurrentHitCount);
			return attackResults;
		}

		public void AddResult(AttackResultDto[] attackResults)
		{
			if (attackResults == null)
			{
				return;
			}

			// All results in one call come from a single hit of one motion, so the first element
			// gives the attack count and hit index for the whole batch. The sound plays once per
			// call.
			var attackCount = attackResults.First().AttackCount;
			var motion = AttackMotions.First(x => x.AttackCount == attackCount);
			var isLastHit = motion.HitCount == attackResults.First().CurrentHitCount;
			SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayAttackSe(motion.SoundEffectId);
			attackResults = attackResults.Select(x => BattleManager.Battle.StageGimmick.ExecuteAttackResultAction(x, true, isLastHit, CharacterAttackType.通常攻撃)).ToArray();
			for (var i = 0; i < attackResults.Length; i++)
			{
				var targetCharacter = BattleManager.GetTargetCharacterController(attackResults[i].TargetDeckPosition);
				// Extra burst gauge rate, 0 unless the attacker's passive skill asks to add on.
				var burstGaugeAddOnRate = Character.PassiveSkill == null
					// 패시브 스킬 설정이 되어 있지 않으면 증가시키지 않는다
					|| !Character.PassiveSkill.ShouldAddOnBurstGauge
					? 0
					// 패시브 스킬의 증가량을 가져옴
					: Character.PassiveSkill.GetBurstGaugeAddOnRate;
				// Result is stored after the stage gimmick but before the passive, barrier,
				// defense, reflection and aura changes below. The log total and the duplicate
				// check therefore use these values.
				Result.Add(attackResults[i]);
				if (isLastHit)
				{
					// The total of this attack's hits on this target is negated because EffectPoint
					// is negative for damage. For example, hits of -50 and -70 are logged as 120.
					var damage = -Result.Where(x => x.AttackCount == attackCount && x.TargetDeckPosition == attackResults[i].TargetDeckPosition).Sum(x => x.EffectPoint);
					SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAttack(Character.CharacterName, targetCharacter.Character.CharacterName, damage, Character.PlayerType == PlayerType.Player);
				}

				// The target's passive skill runs before the attacker's, then the barrier, perfect
				// defense, reflection and aura effects, each working on the previous output.
				if (targetCharacter.Character.PassiveSkill != null && targetCharacter.Character.PassiveSkill.ShouldExeucteAttackResultEffect)
				{
					attackResults[i] = targetCharacter.Character.PassiveSkill.ExeucteAttackResultEffect(attackResults[i]);
				}

				if (Character.PassiveSkill != null && Character.PassiveSkill.ShouldExeucteAttackResultEffect)
				{
					attackResults[i] = Character.PassiveSkill.ExeucteAttackResultEffect(attackResults[i]);
				}

				if (targetCharacter.Character.HasAbnormalState(CharacterAbnormalState.属性バリア))
				{
					attackResults[i] = targetCharacter.Character.ExecuteElementBarrier(attackResults[i], CharacterController);
				}

				if (targetCharacter.Character.HasAbnormalState(CharacterAbnormalState.絶対防御))
				{
					attackResults[i] =targetCharacter.Character.ExecutePerfectDefense(attackResults[i], targetCharacter);
				}

				if (targetCharacter.Character.HasAbnormalState(CharacterAbnormalState.反射))
				{
					attackResults[i] = targetCharacter.Character.ExecuteReflection(CharacterAbnormalState.反射, attackResults[i]);
				}

				attackResults[i] = BattleManager.AuraGimmick.OnExeucteAttackResultEffect(CharacterController, targetCharacter, attackResults[i], isLastHit);

				if (isLastHit)
				{
					// The reservation made in Execute is released only on the motion's last hit.
					targetCharacter.RemoveReserveTarget(false, attackResults[i].DeckPosition, attackResults[i].AttackCount);
                }
                targetCharacter.CharacterMotion.Damage(attackResults[i], CharacterAttackType.通常攻撃);
				// Each target that is shield-broken after the damage adds one combo and a combo
				// bonus, so one hit on several such targets adds several.
				if (targetCharacter.Character.IsShieldBreak.Value)
				{
					BattleManager.Combo.Increment();
					BattleManager.BurstAttackState.BurstGauge.IncrementComboBonus(BattleManager.Combo.Count.Value, burstGaugeAddOnRate);
				}

				// A critical hit can turn on the chase chance when the chase judgement for that
				// target succeeds.
				if (attackResults[i].IsCritical && BattleManager.ChaseAction.JudgeChanceSucceed(attackResults[i].TargetDeckPosition))
				{
					BattleManager.ChaseAction.ChangeChanceSucceed(true);
				}

				if (attackResults[i].IsCritical)
				{
					BattleManager.BurstAttackState.BurstGauge.IncrementCriticalBonus(burstGaugeAddOnRate);
					Character.CriticalCount += 1;
				}

				if (attackResults[i].IsOverKill)
				{
					BattleManager.BurstAttackState.BurstGauge.IncrementOverKillBonus(burstGaugeAddOnRate);
				}

				if (attackResults[i].ElementAffinityType == ElementAffinityType.有利)
				{
					BattleManager.BurstAttackState.BurstGauge.IncrementElementBonus(burstGaugeAddOnRate);
				}
            }

			// The hit-count bonus is added once per call, not per target, and only when the summed
			// EffectPoint is non-zero.
			var attackResult = attackResults.Sum(x => x.EffectPoint);
			if (attackResult != 0)
			{
				var burstGaugeAddOnRate = Character.PassiveSkill == null
					// 패시브 스킬 설정이 되어 있지 않으면 증가시키지 않는다
					|| !Character.PassiveSkill.ShouldAddOnBurstGauge
					? 0
					// 패시브 스킬의 증가량을 가져옴
					: Character.PassiveSkill.GetBurstGaugeAddOnRate;
				BattleManager.BurstAttackState.BurstGauge.IncrementHitCountBonus(burstGaugeAddOnRate);
			}
		}

		public virtual void OnExecuteAnimationEvent()
		{
			// 라스트 모션 직후에 또 버튼을 누른 경우를 대비해서
			// 없으면 즉시 리턴
			if (Motion == null)
			{
				return;
			}

			// The counter advances before Calculate, so the first hit event of a motion fires hit
			// 1.
			CurrentHitCount++;
			var attackResults = Calculate();
			if (attackResults == null)
			{
				return;
			}

			// The frame count is read from the first result only.
			LastAttackFrameCount = attackResults.First().AttackFrameCount;
			LastTargetDeckPositions = attackResults.Select(x => x.TargetDeckPosition).ToList();
			AddResult(attackResults);
		}

		public virtual void OnEndAnimationEvent()
		{
			// The hit index is reset before the null check, so a stray end event still starts the
			// next motion at hit 1.
			CurrentHitCount = 0;
			if (Motion == null)
			{
				return;
			}

			// 모션이 종료됐을때 버스트 어택에서 명령 입력이 들어왔으면
			if (CharacterController.BurstAttack != null && CharacterController.BurstAttack.IsInputCommand)
			{
				//버스트어택으로 넘긴다.
				CharacterController.BurstAttack.Execute();
				// The normal attack is closed out here because the burst attack takes over.
				// Motions left in MotionExecuteQueue stay queued.
				CharacterAnimation.AttackEnd();
				Motion = null;
			}
			else if (MotionExecuteQueue.Count > 0)
			{
				// The next queued tap starts from idle through AttackerMain, with the hit index
				// already reset above.
				Motion = MotionExecuteQueue.Dequeue();
				CharacterAnimation.Idle();
				CharacterController.AttackerMain();
			}
			else
			{
				CharacterAnimation.AttackEnd();
				Motion = null;
			}

			SetLastTime();
		}

		/// <summary>
		/// Here and in the members below, the base class throws NotImplementedException, so any
		/// caller needs a subclass that overrides the member.
		/// </summary>
		public virtual bool SendExecute(bool isForced = false)
		{
			throw new NotImplementedException();
		}

		public virtual void ReceiveExecute(AbstractCharacterController[] targetCharacters)
		{
			throw new NotImplementedException();
		}

		public virtual void SendCalculate()
		{
			throw new NotImplementedException();
		}

		public virtual void ReceiveCalculate(AttackResultDto[] attackResults)
		{
			throw new NotImplementedException();
		}

		public virtual void ExecuteAuto()
		{
			throw new NotImplementedException();
		}
	}
}
