/*
 * Runs a stage gimmick that puts the abnormal state named by GimmickEffectType on every alive
 * player character at battle start, using BattleConst.InfinityTurn as the duration. At each enemy
 * turn change, it lifts that state from a player whose same-DeckPosition enemy is shield-broken.
 * The constructor reads two effect ids from the master data, and both are played through
 * StageGimmickSpawner. The gimmick counts as activating until OnExtinct sets IsExtinct. The
 * count-down, death and online overrides do nothing, so callers waiting on them continue at once.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Seal
{
	public class GimmickSeal : AbstractStageGimmick
	{
		protected readonly StageGimmickMasterDto StageGimmickMaster;
		protected readonly BattleManager BattleManager;
		/// <summary>
		/// Taken from the first effect master with DetailId 1, or left at the int default when none
		/// exists. It is spawned on players at battle start and passed twice to AddAbnormalState.
		/// </summary>
		private readonly int _executionEffectId;
		/// <summary>
		/// Taken from the first effect master with DetailId 2. It is spawned on each player whose
		/// state is lifted in OnChangeEnemyTurn.
		/// </summary>
		private readonly int _healEffectId;

		public GimmickSeal(StageGimmickMasterDto stageGimmickMaster)
		{
			StageGimmickMaster = stageGimmickMaster;
			BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
			// FirstOrDefault keeps only the first match, so any later entries with the same
			// DetailId are ignored.
			var executionEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 1);
			if (executionEffect != null)
			{
				_executionEffectId = executionEffect.EffectId;
			}

			var healEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 2);
			if (healEffect != null)
			{
				_healEffectId = healEffect.EffectId;
			}
		}

		/// <summary>
		/// Stays true from construction until OnExtinct runs.
		/// </summary>
		public override bool IsActivating
		{
			get { return !IsExtinct; }
		}

		protected bool CanExecute(DeckPosition deckPosition)
		{
			return true;
		}

		#region オーバーライド禁止の抽象

		/// <summary>
		/// These hooks are sealed so subclasses cannot override them, and this class never assigns
		/// them.
		/// </summary>
		public sealed override System.Action AttackStartAction { get; protected set; }
		public sealed override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }
		public sealed override Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType> AttackAddResultPredictAction { get; protected set; }
		public sealed override Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType> AttackResultAction { get; protected set; }

		#endregion

		/// <summary>
		/// Returns true for every target position, whatever the gimmick's state.
		/// </summary>
		public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
		{
			return true;
		}

		/// <summary>
		/// These three flags are fixed at false and do not depend on IsExtinct.
		/// </summary>
		public override bool CanExecuteSucceess
		{
			get { return false; }
		}

		public override bool CanExecuteForSkillAttackCalculation
		{
			get { return false; }
		}
		
		public override bool CanExecuteForSkillAttackResult
		{
			get { return false; }
		}

		public override IEnumerator OnBattleStart()
		{
			// The slice-in uses the first alive enemy's id and position, and it is skipped
			// entirely when no enemy is alive.
			var aliveCharacter = BattleManager.Enemies.FirstOrDefault(x => x.Character.IsAlive.Value);
			if(aliveCharacter!=null)
			{
				OnExecutionGimmickSliceIn(BattleConstBase.PlayerType.Enemy
					, StageGimmickMaster.SliceTitle
					, aliveCharacter.Character.CharacterId
					, aliveCharacter.Character.DeckPosition
					, true);
			}

			// The effect is spawned on every player, including dead ones, unlike the alive-only
			// filter used for the states below.
			BattleManager.Players.ForEach(x => StageGimmickSpawner.Instance.SpawnEffect(_executionEffectId, x, Vector3.zero));
			
			// The states are added only after this two-second wait, so they land after the
			// slice-in and effect start.
			yield return BattleYielders.WaitForSeconds(2f);

			// Any GimmickEffectType other than these three cases adds no state.
			switch (StageGimmickMaster.GimmickEffectType)
			{
				case BattleConstBase.StageGimmickEffectType.スキル封印:
					BattleManager.Players.Where(x => x.Character.IsAlive.Value)
					.ForEach(x => x.Character.AddAbnormalState(
						BattleConstBase.CharacterAbnormalState.スキル封印
						, BattleConstBase.PlayerType.Enemy
						, BattleConst.InfinityTurn
						, 0
						, _executionEffectId
						, _executionEffectId));
					break;
				case BattleConstBase.StageGimmickEffectType.バースト封印:
					BattleManager.Players.Where(x => x.Character.IsAlive.Value)
					.ForEach(x => x.Character.AddAbnormalState(
						BattleConstBase.CharacterAbnormalState.バースト封印
						, BattleConstBase.PlayerType.Enemy
						, BattleConst.InfinityTurn
						, 0
						, _executionEffectId
						, _executionEffectId));
					break;
				case BattleConstBase.StageGimmickEffectType.沈黙:
					BattleManager.Players.Where(x => x.Character.IsAlive.Value)
					.ForEach(x => x.Character.AddAbnormalState(
						BattleConstBase.CharacterAbnormalState.沈黙
						, BattleConstBase.PlayerType.Enemy
						, BattleConst.InfinityTurn
						, 0
						, _executionEffectId
						, _executionEffectId));
					break;
			}

			// Waits one more frame before the coroutine ends.
			yield return null;
		}

		/// <summary>
		/// Does nothing on player turns, so the seal is applied only at battle start and removed
		/// only on enemy turns.
		/// </summary>
		public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId)
		{
			yield break;
		}

		public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId)
		{
			// Each alive player is paired with the enemy at the same DeckPosition. For example, if
			// the enemy at that position is shield-broken and the player has the state, the state
			// is removed and the heal effect plays. If no enemy shares the position, the player
			// stays sealed.
			switch (StageGimmickMaster.GimmickEffectType)
			{
				case BattleConstBase.StageGimmickEffectType.スキル封印:
					SingletonMonoBehaviour<BattleManager>.Instance.Players.Where(x => x.Character.IsAlive.Value)
					.ForEach(player =>
					{
						var enemy = this.BattleManager.Enemies.FirstOrDefault(e => e.Character.DeckPosition == player.Character.DeckPosition);
						if (enemy != null && enemy.Character.IsShieldBreak.Value && player.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.スキル封印))
						{
							player.Character.RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.スキル封印, false, false);
							StageGimmickSpawner.Instance.SpawnEffect(_healEffectId, player, Vector3.zero);
						}
					});
					break;
				case BattleConstBase.StageGimmickEffectType.バースト封印:
					SingletonMonoBehaviour<BattleManager>.Instance.Players.Where(x => x.Character.IsAlive.Value)
					.ForEach(player =>
					{
						var enemy = this.BattleManager.Enemies.FirstOrDefault(e => e.Character.DeckPosition == player.Character.DeckPosition);
						if (enemy != null && enemy.Character.IsShieldBreak.Value && player.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.バースト封印))
						{
							player.Character.RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.バースト封印, false, false);
							StageGimmickSpawner.Instance.SpawnEffect(_healEffectId, player, Vector3.zero);
						}
					});
					break;
				case BattleConstBase.StageGimmickEffectType.沈黙:
					SingletonMonoBehaviour<BattleManager>.Instance.Players.Where(x => x.Character.IsAlive.Value)
					.ForEach(player =>
					{
						var enemy = this.BattleManager.Enemies.FirstOrDefault(e => e.Character.DeckPosition == player.Character.DeckPosition);
						if (enemy != null && enemy.Character.IsShieldBreak.Value && player.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.沈黙))
						{
							player.Character.RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.沈黙, false, false);
							StageGimmickSpawner.Instance.SpawnEffect(_healEffectId, player, Vector3.zero);
						}
					});
					break;
			}

			// The 1.2-second wait runs even when no state was removed.
			yield return BattleYielders.WaitForSeconds(1.2f);
		}

		/// <summary>
		/// Deaths do not change this gimmick.
		/// </summary>
		public override void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, BattleConstBase.PlayerType targetType, bool isMine)
		{
		}

		/// <summary>
		/// Count-down events do not affect this gimmick.
		/// </summary>
		public override void SuccessCountDown(AbstractCharacterController countDown)
		{
		}

		public override void StopCountDown(AbstractCharacterController countDown,bool isForced)
		{
		}
		
		/// <summary>
		/// IsExtinct is set first, so IsActivating already reads false when the slice-in is shown.
		/// </summary>
		public override void OnExtinct(BattleConstBase.StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
		{
			IsExtinct = true;
			this.OnExtinctionGimmickSliceIn(BattleConstBase.PlayerType.Player
				, StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, true, isMine);
		}

		#region オンライン

		/// <summary>
		/// The online routines below finish immediately, so a caller yielding on them moves on at
		/// once.
		/// </summary>
		public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<UniRx.Unit> observer, UniRx.CancellationToken cancel, BattleConstBase.PlayerType playerType)
		{
			yield break;
		}

		public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
		{
			yield break;
		}

		/// <summary>
		/// The online receive and send hooks below do nothing for this gimmick.
		/// </summary>
		public override void ReceiveCompleteStageGimmick()
		{
		}

		public override void SendSuccessCountDown(DeckPosition deckPosition)
		{
		}

		public override void SendStopCountDown(DeckPosition deckPosition)
		{
		}

		public override void ReceiveCountDownSuccess(DeckPosition deckPosition)
		{
		}

		public override void ReceiveCountDownStop(DeckPosition deckPosition)
		{
		}

		public override IEnumerator ReceiveExecuteTarget(StageGimmickExecution stageGimmickExecution)
		{
			yield break;
		}

		#endregion オンライン
	}
}
