/*
 * Connects the stage gimmick layer to a multiplayer room by creating the multiplayer variant of
 * each gimmick and relaying its network messages. Create picks a gimmick class from the first
 * master's category and switches to a combined gimmick whenever a second master is given.
 * ExecuteTurnChangeRoutine hands the turn change to the active gimmick and waits for it to finish.
 * The Send methods pass events to the Photon manager, and the Receive methods forward incoming
 * events to ActivatingStageGimmick. The host collects ready reports keyed by user and gimmick in
 * _readyDictionary. Once every player has reported for every gimmick, it clears the dictionary and
 * broadcasts completion.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.AreaEffect;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Barrier;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.CountDown;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.EnemyLink;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Invisible;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.PhaseChange;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Seal;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Sphere;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Marking;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks.Multiply;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks
{
	/// <summary>
	/// ステージギミックをマルチプレイ用に実装したクラス
	/// </summary>
	public class MultiStageGimmick : StageGimmick
	{
		#region フィールド

		/// <summary>
		/// Ready reports held by the host, keyed by (user Uid, stage gimmick Id). Only the presence
		/// of a key matters, since every stored value is true. A repeated report from the same user
		/// for the same gimmick overwrites its entry rather than counting twice.
		/// </summary>
		private readonly Dictionary<Tuple<int, int>, bool> _readyDictionary = new Dictionary<Tuple<int, int>, bool>();

		#endregion フィールド

		#region プロパティ

		/// <summary>
		/// 発動前の準備中かどうかを返す
		/// </summary>
		public override bool IsPreparingReady { get; set; }

		#endregion プロパティ

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="stageGimmickMaster01">ステージギミックマスタクラス</param>
		/// <param name="stageGimmickMaster02">ステージギミックマスタクラス</param>
		public MultiStageGimmick(StageGimmickMasterDto stageGimmickMaster01, StageGimmickMasterDto stageGimmickMaster02)
			: base(stageGimmickMaster01, stageGimmickMaster02)
		{
		}


		#endregion コンストラクタ

		#region Public, Protected, Private メソッド

		/// <summary>
		/// ターンチェンジ時のギミック発動
		/// </summary>
		/// <param name="playerType">味方なら0, 敵なら1</param>
		public override IEnumerator ExecuteTurnChangeRoutine(BattleConstBase.PlayerType playerType)
		{
			//発動中のギミックがなければ終了
			if (!BattleManager.Battle.StageGimmick.IsActivating)
			{
				// With no active gimmick, the turn change finishes at once and nothing is sent
				// over the network.
				yield break;
			}
			// FromCoroutine supplies the observer and the cancellation token. StartAsCoroutine
			// then waits until the gimmick's routine calls OnCompleted, which for the marking
			// gimmick happens only after the host's completion notice arrives.
			yield return Observable.FromCoroutine<Unit>((observer, cancel) => ActivatingStageGimmick.SendExecuteTurnChangeRoutine(observer, cancel, playerType))
				.StartAsCoroutine();
		}

		/// <summary>
		/// データを元にステージギミッククラスを生成する
		/// </summary>
		/// <param name="stageGimmickMaster01">ステージギミックマスタクラス</param>
		/// <param name="stageGimmickMaster02">ステージギミックマスタクラス</param>
		/// <returns>ステージギミック</returns>
		public override AbstractStageGimmick Create(
			StageGimmickMasterDto stageGimmickMaster01,
			StageGimmickMasterDto stageGimmickMaster02)
		{
			// Each listed category returns a combined gimmick when a second master is present;
			// otherwise it builds the single-gimmick class for that category.
			switch (stageGimmickMaster01.GimmickCategory)
			{
				//取り巻き
				case BattleConstBase.StageGimmickCategory.エネミーリンク:
					{
						// Only エネミーリンク also depends on the effect type, so this one category can
						// map to three different classes.
						if (stageGimmickMaster02 == null)
						{
							//ステージギミックマスタの効果カテゴリーの値によって、処理を変更する。
							switch (stageGimmickMaster01.GimmickEffectType)
							{
								//消えない守護者
								case BattleConstBase.StageGimmickEffectType.ダメージ無し:
									return new MultiGimmickGuardianLink(stageGimmickMaster01);
								//リンク保護
								case BattleConstBase.StageGimmickEffectType.AttackDefenseバフ:
									return new MultiGimmickBufferLink(stageGimmickMaster01);
								//リンクバースト
								case BattleConstBase.StageGimmickEffectType.BurstAttackバフ:
									return new MultiGimmickBurstLink(stageGimmickMaster01);
								// An effect type not listed here falls out of the switch, and
								// Create returns null.
								default:
									break;
							}
						}
						//複数ギミック生成
						else
						{
							return new MultiGimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
						}
					}
					break;
				//カウントダウン
				case BattleConstBase.StageGimmickCategory.カウントダウン:
					{
						if (stageGimmickMaster02 == null)
						{
							return new MultiGimmickCountDown(stageGimmickMaster01);
						}
            			//複数ギミック生成
						else
						{
							return new MultiGimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
						}
					}
					break;
				//見えざる守護者
				case BattleConstBase.StageGimmickCategory.インビジブル:
					{
						if (stageGimmickMaster02 == null)
						{
							return new MultiGimmickInvisible(stageGimmickMaster01);
						}
						//複数ギミック生成
						else
						{
							return new MultiGimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
						}
					}
					break;
				//マーキング
				case BattleConstBase.StageGimmickCategory.マーキング:
					{
						if (stageGimmickMaster02 == null)
						{
							return new MultiGimmickMarking(stageGimmickMaster01);
						}
						//複数ギミック生成
						else
						{
							return new MultiGimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
						}
					}
					break;
				//範囲効果
				case BattleConstBase.StageGimmickCategory.エリアエフェクト:
					{
						if (stageGimmickMaster02 == null)
						{
							return new MultiGimmickAreaEffect(stageGimmickMaster01);
						}
            			//複数ギミック生成
						else
						{
							return new MultiGimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
						}
					}
					break;
				//封印
				case BattleConstBase.StageGimmickCategory.シール:
					{
						if (stageGimmickMaster02 == null)
						{
							return new MultiGimmickSeal(stageGimmickMaster01);
						}
						//複数ギミック生成
						else
						{
							return new MultiGimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
						}
					}
					break;
				//再生スフィア付き
				case BattleConstBase.StageGimmickCategory.スフィア:
					{
						if (stageGimmickMaster02 == null)
						{
							return new MultiGimmickSphere(stageGimmickMaster01);
						}
						//複数ギミック生成
						else
						{
							return new MultiGimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
						}
					}
					break;
				//全員ガード
				case BattleConstBase.StageGimmickCategory.バリア:
					{
						if (stageGimmickMaster02 == null)
						{
							return new MultiGimmickFullBarrier(stageGimmickMaster01);
						}
						//複数ギミック生成
						else
						{
							return new MultiGimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
						}
					}
					break;
				case BattleConstBase.StageGimmickCategory.フェーズチェンジ:
					{
						if (stageGimmickMaster02 == null)
						{
							return new MultiGimmickPhaseChange(stageGimmickMaster01);
						}
						//複数ギミック生成
						else
						{
							return new MultiGimmickMultiplyGimmick(stageGimmickMaster01, stageGimmickMaster02);
						}
					}
				default:
					break;
			}
			// Reached for an unlisted category or an unmatched エネミーリンク effect type, so callers get
			// null rather than an exception.
			return null;
		}


		/// <summary>
		/// ギミック発動の送信
		/// </summary>
		/// <param name="stageGimmickId">ステージギミックのId</param>
		/// <param name="playerType">味方なら0, 敵なら1</param>
		/// <param name="masterDeckPositions">発動先のキャラのデッキ位置</param>
		/// <param name="isFlag">ギミックの発動が可能かの判定を何でやるか</param>
		public override void SendExecuteTurnChangeRoutine(
			int stageGimmickId, 
			BattleConstBase.PlayerType playerType, 
			int[] masterDeckPositions, 
			bool isFlag)
		{
			// The id, deck positions and flag pass through unchanged; the marking gimmick sends
			// null positions and false.
			SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendStageGimmickTurnChangeRoutine(stageGimmickId, playerType, masterDeckPositions, isFlag);
		}

		/// <summary>
		/// ターンチェンジ時の受信
		/// </summary>
		/// <param name="stageGimmickExecution">ステージギミックの発動にまつわるデータ</param>
		public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
		{
			// Waits for the active gimmick's own routine, which for the marking gimmick plays the
			// marking on a guest and then reports ready.
			yield return BattleManager.StartCoroutine(ActivatingStageGimmick.ReceiveExecuteTurnChangeRoutine(stageGimmickExecution));
		}

		/// <summary>
		/// 発動終了を通知する
		/// </summary>
		/// <param name="stageGimmickId">ステージギミックのId</param>
		public override void SendReadyStageGimmick(int stageGimmickId)
		{
			SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendReadyStageGimmick(stageGimmickId);
		}

		/// <summary>
		/// 発動終了を受け取る
		/// </summary>
		/// <param name="readyUserId">準備が完了したユーザーのId</param>
		/// <param name="stageGimmickId">ステージギミックのId</param>
		public override void ReceiveReadyStageGimmick(int readyUserId, int stageGimmickId)
		{
			//ゲストは受信しない
			if(!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
			{
				// Only the host tracks readiness, so on a guest reports are ignored and
				// _readyDictionary stays empty.
				return;
			}

			// Marks a readiness round as in progress from the first report until the check below
			// finds every required entry.
			IsPreparingReady = true;

			//ユーザーのIDとステージギミックIDを登録
			_readyDictionary[Tuple.Create(readyUserId, stageGimmickId)] = true;

			//ホストの発動終了判定を実行
			ReceiveReadyStageGimmick();
		}

		/// <summary>
		/// ホストが発動終了判定をする
		/// </summary>
		public override void ReceiveReadyStageGimmick()
		{
			// Builds every (user, gimmick) pair the host must have heard from. For example, two
			// distinct player Uids and gimmick Ids 10 and 11 give four required keys, so the round
			// completes only after the fourth distinct report.
			var stageGimmickIds = StageGimmickMasters.Select(x => x.Id).ToArray();
			// Without Distinct, a Uid listed twice would only repeat required keys, which the All
			// check below treats the same.
			var userIds = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.GetPlayerList()
				.Select(x => x.Uid).Distinct().ToArray();
			var userStageGimmickIds = userIds.SelectMany(x => stageGimmickIds.Select(y => Tuple.Create(x, y))).ToArray();

			//ギミック発動終了の条件を満たしていなかったら終了
			if(!userStageGimmickIds.All(key => _readyDictionary.ContainsKey(key)))
			{
				// Partial reports stay stored, so a later report can complete the round without
				// the earlier ones being resent.
				return;
			}

			//ギミック発動終了
			_readyDictionary.Clear();
			// Clearing before sending starts the next round from an empty set, so reports from
			// this turn cannot satisfy the next one.
			IsPreparingReady = false;

			//ギミック発動終了を相手に通知
			SendCompleteStageGimmick();
		}

		/// <summary>
		/// ホストが判定終了の通知を送る
		/// </summary>
		public override void SendCompleteStageGimmick()
		{
			SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendCompleteStageGimmick();
		}

		/// <summary>
		/// ゲストがホストの判定終了の通知を受け取る
		/// </summary>
		public override void ReceiveCompleteStageGimmick()
		{
			// For the marking gimmick, this sets the flag that its send routine is polling, which
			// lets it complete its observer.
			ActivatingStageGimmick.ReceiveCompleteStageGimmick();
		}

		/// <summary>
		/// カウントダウンギミック発動時
		/// </summary>
		/// <param name="deckPosition">キャラクターのデッキ位置</param>
		public override void ReceiveCountDownSuccess(DeckPosition deckPosition)
		{
			// Countdown results are passed to the active gimmick unchanged; handling them belongs
			// to that gimmick.
			ActivatingStageGimmick.ReceiveCountDownSuccess(deckPosition);
		}

		/// <summary>
		/// カウントダウンギミック発動が停止
		/// </summary>
		/// <param name="deckPosition">キャラクターのデッキ位置</param>
		public override void ReceiveCountDownStop(DeckPosition deckPosition)
		{
			ActivatingStageGimmick.ReceiveCountDownStop(deckPosition);
		}

		/// <summary>
		/// 発動されたステージギミックの処理を実行する
		/// </summary>
		/// <param name="stageGimmickExecution">ステージギミックの発動に関するデータ群</param>
		public override void ReceiveExecuteTarget(StageGimmickExecution stageGimmickExecution)
		{
			// Started without waiting, so this method returns before the target effect finishes.
			BattleManager.StartCoroutine(ActivatingStageGimmick.ReceiveExecuteTarget(stageGimmickExecution));
		}
		#endregion Public, Protected
	}
}
