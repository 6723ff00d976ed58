/*
 * Runs an enemy-link stage gimmick in which enemies at master deck positions are shielded by
 * enemies at stakeholder positions. During the player's turn, a hit on a living master has its
 * damage and hit flags cleared, both in the predicted result and in the real one. On a real hit, a
 * damage action then plays either a passive-skill reaction or a ring effect on the master. At
 * battle start and at each player turn change, rings are spawned under living masters and lines
 * are drawn to every living stakeholder. These effects are hidden when an attack starts or when
 * the gimmick becomes extinct. A stakeholder death or OnExtinct shows the extinction slice-in
 * behind a flag that each player turn change resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.EnemyLink
{
	/// <summary>
	/// ステージギミック.
	/// </summary>
	public class GimmickGuardianLink : AbstractStageGimmick
	{
		/// <summary>
		/// Fixed at construction; when false, IsActivating is always false.
		/// </summary>
		private readonly bool _isTargetStageGimmick;

		/// <inheritdoc />
		public sealed override Action AttackStartAction { get; protected set; }

		/// <inheritdoc />
		public sealed override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

		/// <inheritdoc />
		public sealed override Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType> AttackAddResultPredictAction { get; protected set; }

		/// <inheritdoc />
		public sealed override Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType> AttackResultAction { get; protected set; }

		protected readonly BattleManager BattleManager;

		protected readonly StageGimmickMasterDto StageGimmickMaster;

		/// <summary>
		/// Deck positions whose MemberTypes value is Master; these are the enemies the link
		/// shields.
		/// </summary>
		private readonly DeckPosition[] _masters;

		/// <summary>
		/// Deck positions whose MemberTypes value is Stakeholder; a living one keeps the masters
		/// shielded.
		/// </summary>
		private readonly DeckPosition[] _stakeholders;

		private readonly int _enemyLinkLineEffectId;

		private readonly int _enemyLinkRingEffectId;

		private readonly int _enemyLinkEffectRingEffectId;

		/// <summary>
		/// Set once the extinction slice-in has been shown, so Dead and OnExtinct do not show it
		/// twice; cleared in OnChangePalyerTurn when a master is alive.
		/// </summary>
		private bool IsShowExtinctionGimmickSliceIn { get; set; }

		public GimmickGuardianLink(StageGimmickMasterDto stageGimmickMaster)
		{
			BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
			StageGimmickMaster = stageGimmickMaster;
			_isTargetStageGimmick = stageGimmickMaster.GimmickCategory == BattleConstBase.StageGimmickCategory.エネミーリンク;
			// MemberTypes maps a deck position to its role, so a position appears in at most one
			// of the two arrays.
			_masters = stageGimmickMaster.MemberTypes.Where(x => x.Value == BattleConstBase.StageGimmickMemberType.Master).Select(x => x.Key).ToArray();
			_stakeholders = stageGimmickMaster.MemberTypes.Where(x => x.Value == BattleConstBase.StageGimmickMemberType.Stakeholder).Select(x => x.Key).ToArray();

			// Detail ids 1 to 3 give the link line, the ring under a master and the ring shown on a
			// protected hit; a missing detail leaves its id at 0.
			var lineEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 1);
			if (lineEffect != null) _enemyLinkLineEffectId = lineEffect.EffectId;
			var ringEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 2);
			if (ringEffect != null) _enemyLinkRingEffectId = ringEffect.EffectId;
			var effectRingEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 3);
			if (effectRingEffect != null) _enemyLinkEffectRingEffectId = effectRingEffect.EffectId;

			// The links drawn for the turn are taken down when the attack starts.
			AttackStartAction = HideEnemyLinkEffects;
			AttackAddResultPredictAction = ExecuteAttackAddResultPredict;
			AttackResultAction = ExecuteAttackResult;
		}

		/// <summary>
		/// The gimmick does nothing of its own on a turn change sent this way.
		/// </summary>
		public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
		{
			yield break;
		}

		/// <inheritdoc />
		public override bool IsActivating => _isTargetStageGimmick && IsExtinct == false
			&& BattleManager.Enemies
				.Where(x => _stakeholders.Contains(x.Character.DeckPosition))
				.Where(x => x.Character.IsAlive.Value)
				.Any()
			&& BattleManager.Enemies
				.Where(x => _masters.Contains(x.Character.DeckPosition))
				.Where(x => x.Character.IsAlive.Value)
				.Any();

		/// <inheritdoc />
		public override bool CanExecuteForSkillAttackCalculation => false;

		/// <inheritdoc />
		public override bool CanExecuteForSkillAttackResult => false;

		/// <summary>
		/// Returns true only when all checks pass: it is the player's turn, the result is not null,
		/// and its target is a master that is still alive. In that case it zeroes the hit in place.
		/// It checks neither IsExtinct nor the stakeholders.
		/// </summary>
		private bool TryExecuteAddResult(AttackResultDto attackResult)
		{
			if (BattleManager.Turn.IsPlayer.Value == false)
			{
				return false;
			}

			if (attackResult == null)
			{
				return false;
			}

			if (_masters.Contains(attackResult.TargetDeckPosition) == false)
			{
				return false;
			}

			var master = BattleManager.Enemies
				.FirstOrDefault(x => x.Character.DeckPosition == attackResult.TargetDeckPosition);
			if (master == null || master.Character.IsAlive.Value == false)
			{
				return false;
			}

			// Clearing the point and every hit flag turns the hit into a no-damage,
			// no-shield-break result.
			attackResult.EffectPoint = 0;
			attackResult.IsShieldBreak = false;
			attackResult.IsOverKill = false;
			attackResult.IsCritical = false;
			attackResult.IsGuardShield = false;
			return true;
		}

		/// <summary>
		/// Reacts only to enemy deaths. It goes on only while some master lives, the dead enemy was
		/// a stakeholder, and IsActivating has already become false.
		/// </summary>
		public override void Dead(
			int? attackerCharacterId,
			DeckPosition? attackerDeckPosition,
			DeckPosition targetDeckPosition,
			BattleConstBase.PlayerType targetType,
			bool isMine)
		{
			if (targetType == BattleConstBase.PlayerType.Player)
			{
				return;
			}

			var masters = BattleManager.Enemies
				.Where(x => _masters.Contains(x.Character.DeckPosition))
				.Where(x => x.Character.IsAlive.Value)
				.ToArray();
			if (masters.Any() == false
				|| _stakeholders.Contains(targetDeckPosition) == false
				|| IsActivating)
			{
				return;
			}

			// Marks the gimmick extinct only when no stakeholder is alive; the links are hidden at
			// that moment.
			if (BattleManager.Enemies
				.Where(x => _stakeholders.Contains(x.Character.DeckPosition))
				.All(x => x.Character.IsAlive.Value == false))
			{
				IsExtinct = true;
				HideEnemyLinkEffects();
			}

			// The slice-in is shown for the Player side, whichever enemy died.
			if (IsShowExtinctionGimmickSliceIn)
			{
				return;
			}

			OnExtinctionGimmickSliceIn(BattleConstBase.PlayerType.Player, StageGimmickMaster.SliceTitle, attackerCharacterId, attackerDeckPosition, true, isMine);
			IsShowExtinctionGimmickSliceIn = true;
		}

		/// <summary>
		/// Returns false, so the shield-break rate is not lowered, only for a master while the
		/// gimmick is not extinct and a stakeholder lives. For example, a master hit with one
		/// stakeholder alive gives false, and a stakeholder hit gives true.
		/// </summary>
		public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
		{
			return !(_masters.Contains(targetDeckPosition) && IsExtinct == false
				&& BattleManager.Enemies
					.Where(x => _stakeholders.Contains(x.Character.DeckPosition))
					.Where(x => x.Character.IsAlive.Value)
					.Any());
		}

		/// <inheritdoc />
		public override bool CanExecuteSucceess => false;

		/// <inheritdoc />
		public override IEnumerator OnBattleStart()
		{
			var aliveMasters = BattleManager.Enemies
				.Where(x => _masters.Contains(x.Character.DeckPosition))
				.Where(x => x.Character.IsAlive.Value)
				.ToArray();
			if (aliveMasters.Any() == false)
			{
				yield break;
			}

			// The start slice-in uses the first living master as its character.
			var aliveMaster = aliveMasters.FirstOrDefault();
			if (aliveMaster != null)
			{
				OnExecutionGimmickSliceIn(
					BattleConstBase.PlayerType.Player,
					StageGimmickMaster.SliceTitle,
					aliveMaster.Character.CharacterId,
					aliveMaster.Character.DeckPosition,
					false);
			}

			// Runs the same link setup as a player turn change and waits for it, then waits 1.5
			// seconds more.
			yield return BattleManager.StartCoroutine(OnChangePalyerTurn(true));
			yield return BattleYielders.WaitForSeconds(1.5f);
		}

		/// <inheritdoc />
		public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId = null)
		{
			var aliveMasters = BattleManager.Enemies
				.Where(x => _masters.Contains(x.Character.DeckPosition))
				.Where(x => x.Character.IsAlive.Value)
				.ToArray();
			if (aliveMasters.Any() == false)
			{
				yield break;
			}

			// Resets the slice-in flag so an extinction later in this turn shows the slice-in
			// again.
			IsShowExtinctionGimmickSliceIn = false;
			var animations = new List<IEnumerator>();
			for (var i = 0; i < aliveMasters.Length; i++)
			{
				// エフェクト演出の生成
				StageGimmickSpawner.Instance.SpawnEnemyLinkRing(StageGimmickMaster.GimmickEffectType, _enemyLinkRingEffectId, aliveMasters[i]);
				// Living stakeholders are queried again for each master. Two masters and three
				// stakeholders give two rings and six lines.
				var stakeholders = BattleManager.Enemies
					.Where(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition))
					.ToArray();
				// AddRange enumerates the Select at once, so each line is spawned now with the
				// current master; only the OnShow routines run later.
				animations.AddRange(stakeholders
					.Select(x => StageGimmickSpawner.Instance
						.SpawnEnemyLinkLine(StageGimmickMaster.GimmickEffectType, _enemyLinkLineEffectId, aliveMasters[i], x)
						.OnShow()));
			}

			// Waits until all line-show animations have run in parallel.
			yield return BattleManager.StartCoroutineParallel(animations.ToArray());
		}

		/// <inheritdoc />
		public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId = null)
		{
			yield break;
		}

		/// <inheritdoc />
		public override void OnExtinct(BattleConstBase.StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
		{
			// OnExtinct always marks the gimmick extinct and hides the links; only the slice-in is
			// guarded by the flag.
			IsExtinct = true;
			HideEnemyLinkEffects();
			if (IsShowExtinctionGimmickSliceIn)
			{
				return;
			}

			OnExtinctionGimmickSliceIn(BattleConstBase.PlayerType.Player, StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, true, isMine);
			IsShowExtinctionGimmickSliceIn = true;
		}

		/// <summary>
		/// Clearing both spawner lists after hiding makes a second call a no-op until new links are
		/// spawned.
		/// </summary>
		private void HideEnemyLinkEffects()
		{
			var spawner = StageGimmickSpawner.Instance;
			if (spawner.EnemyLinkLines.Any())
			{
				var hideAnimations = spawner.EnemyLinkLines
					.Select(x => x.OnHide())
					.ToArray();
				// The parallel hide routine is started but not awaited; the list is cleared right
				// after.
				BattleManager.StartCoroutineParallel(hideAnimations);
				spawner.EnemyLinkLines.Clear();
			}

			if (spawner.EnemyLinkRings.Any())
			{
				spawner.EnemyLinkRings.ForEach(x => x.OnHide());
				spawner.EnemyLinkRings.Clear();
			}
		}

		/// <summary>
		/// Same zeroing as the prediction, plus a damage action that plays the hit reaction when
		/// the damage is applied.
		/// </summary>
		private void ExecuteAttackResult(AttackResultDto attackResult, bool isAffected, bool isLastHit, BattleConstBase.CharacterAttackType attackType)
		{
			if (TryExecuteAddResult(attackResult) == false)
			{
				return;
			}

			// First cannot miss here, because TryExecuteAddResult has already found this master
			// alive.
			var master = BattleManager.Enemies
				.First(x => x.Character.DeckPosition == attackResult.TargetDeckPosition);
			attackResult.AddDamageAction(isDied =>
			{
				// For a burst-chain attack the passive-skill check is skipped and the effect ring
				// always spawns.
				if (attackType != BattleConstBase.CharacterAttackType.バーストチェイン)
				{
					var attacker = BattleManager.GetAttackCharacterController(attackResult.DeckPosition);
					// When the attacker's passive skill reacts to this gimmick, it runs in place
					// of the ring effect.
					if (attacker.Character.PassiveSkill != null
						&& attacker.Character.PassiveSkill.ShouldExecuteStageGimmickAttackResult(StageGimmickMaster)
						&& attackResult.TargetDeckPosition == master.Character.DeckPosition)
					{
						attacker.Character.PassiveSkill.ExecuteStageGimmickAttackResult(StageGimmickMaster, attacker.Character.CharacterId, attacker.Character.DeckPosition, true);
						return;
					}
				}

				StageGimmickSpawner.Instance.SpawnEnemyLinkEffectRing(StageGimmickMaster.GimmickEffectType, _enemyLinkEffectRingEffectId, master);
			});
		}

		/// <summary>
		/// Applies the same zeroing to predicted results, so the forecast matches the real hit; no
		/// effect is spawned here.
		/// </summary>
		private void ExecuteAttackAddResultPredict(AttackResultDto attackResult, bool isAffected, bool isLastHit, BattleConstBase.CharacterAttackType attackType)
		{
			TryExecuteAddResult(attackResult);
		}
	}
}
