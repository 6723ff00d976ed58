/*
 * Runs the marking gimmick's turn-change step in a multiplayer room and keeps both sides in step
 * through a handshake that the host drives. On the sending side, the host plays the marking for
 * the current turn side and broadcasts it. The caller, host or guest, then polls
 * IsCompletedStageGimmick until the completion notice arrives. On the receiving side, a guest
 * plays the same marking from the received data, and either role then reports ready through the
 * stage gimmick. ReceiveCompleteStageGimmick sets the flag that ends the poll, after which the
 * observer is completed.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Marking;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using System.Collections;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Marking
{
	/// <summary>
	/// ターン変更時のギミック発動のマーキング取り巻きのセットをマルチプレイ用に実装したクラス
	/// </summary>
	public class MultiGimmickMarking : GimmickMarking
	{
		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="stageGimmickMaster">ステージギミックマスタ</param>
		public MultiGimmickMarking(StageGimmickMasterDto stageGimmickMaster)
			: base(stageGimmickMaster)
		{
		}

		#endregion コンストラクタ

		#region Public, Protected

		/// <summary>
		/// ターンチェンジ時の送信
		/// </summary>
		/// <param name="observer">コンプリートのObserver</param>
		/// <param name="cancel">キャンセル用トークン</param>
		/// <param name="playerType">味方なら0, 敵なら1</param>
		public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
		{
			var stageGimmick = BattleManager.Battle.StageGimmick;
			//ホストの場合
			if (SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
			{
				if (playerType == BattleConstBase.PlayerType.Player)
				{
					//プレイヤーターンだったら、ギミックが出しているマーキング
					yield return BattleManager.StartCoroutine(stageGimmick.ExecuteChangePlayerTurn(StageGimmickMaster.Id));
				}
				//敵のターンだったら、ギミックを受けている味方のマーキング
				else
				{
					yield return BattleManager.StartCoroutine(stageGimmick.ExecuteChangeEnemyTurn(StageGimmickMaster.Id));
				}
				// Checked after the marking finishes so that a cancelled turn change is not
				// broadcast to the other side.
				if (cancel.IsCancellationRequested) { yield break; }

				//	発動を相手に通知
				stageGimmick.SendExecuteTurnChangeRoutine(StageGimmickMaster.Id, playerType, null, false);
			}

			// Guests skip straight to here. The loop ends only when ReceiveCompleteStageGimmick
			// sets the flag, or when cancellation is requested, in which case the observer is
			// never signalled.
			while (!IsCompletedStageGimmick)
			{
				if (cancel.IsCancellationRequested)
				{
					yield break;
				}
				yield return BattleYielders.WaitForSeconds(0.1f);
			}
			// Reset so that the next turn change waits for a fresh completion notice instead of
			// passing straight through.
			IsCompletedStageGimmick = false;

			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		/// <summary>
		/// ターンチェンジ時の受信
		/// </summary>
		/// <param name="stageGimmickExecution">ステージギミックの発動にまつわるデータ</param>
		public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
		{
			// A host skips the marking here but still reports ready, because the host's readiness
			// check expects an entry from every player in the room.
			var stageGimmick = BattleManager.Battle.StageGimmick;
			//ゲストの場合
			if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
			{
				if (stageGimmickExecution.PlayerType == BattleConstBase.PlayerType.Player)
				{
					//プレイヤーターンだったら、ギミックが出しているマーキング
					yield return BattleManager.StartCoroutine(BattleManager.Battle.StageGimmick.ExecuteChangePlayerTurn(StageGimmickMaster.Id));
				}
				//敵のターンだったら、ギミックを受けている味方のマーキング
				else
				{
					yield return BattleManager.StartCoroutine(BattleManager.Battle.StageGimmick.ExecuteChangeEnemyTurn(StageGimmickMaster.Id));
				}
			}
			//ギミック発動完了を相手に通知
			stageGimmick.SendReadyStageGimmick(StageGimmickMaster.Id);
		}

		/// <summary>
		/// ステージギミック発動終了の受信
		/// </summary>
		public override void ReceiveCompleteStageGimmick()
		{
			IsCompletedStageGimmick = true;
		}
		#endregion Public, Protected
	}
}
