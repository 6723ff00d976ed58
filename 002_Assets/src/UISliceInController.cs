/*
 * Queues slice-in banners for the player and enemy sides and releases them one at a time, at most
 * one per CreateIntervalTime. CreateSliceIn enqueues a closure, and Update runs one closure when
 * no banner has been made yet or the interval has passed. Each closure takes a hidden banner from
 * its side's pool or instantiates the prefab, then starts it. It also sets CompleteAction, which
 * hides the banner and returns it to that pool. Character sprites come from a UISliceInMotion that
 * the battle activator creates once BattleManager is available.
 */
using System;
using Assets.Scripts.Components.BattleScene.UIControllers;
using Assets.Scripts.Components.Common;
using static Assets.Scripts.Core.Battle.BattleCore.BattleActivator;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UISliceInController : MonoBehaviour {
	/// <summary>
	/// スライスイン生成のインターバル時間
	/// </summary>
	private const float CreateIntervalTime = 1.0f;

	public GameObject PlayerGameObject;
	public GameObject EnemyGameObject;
	/// <summary>
	/// Time.time of the last banner creation. It stays 0 until the first one, so the first queued
	/// banner is released immediately.
	/// </summary>
	private float _lastCreateSliceInTime;

	/// <summary>
	/// Hidden banners waiting for reuse, one pool per side, refilled by CompleteAction.
	/// </summary>
	private readonly Queue<UISliceInPrefabController> _usedPlayerQueue = new Queue<UISliceInPrefabController>();
	private readonly Queue<UISliceInPrefabController> _usedEnemyQueue = new Queue<UISliceInPrefabController>();
	/// <summary>
	/// スライスイン生成用キュー
	/// </summary>
	private readonly Queue<Action> _createSliceQueue = new Queue<Action>();
	/// <summary>
	/// Null until Start finishes waiting for BattleManager. GetCharacterImage depends on it being
	/// set.
	/// </summary>
	private UISliceInMotion UISliceInMotion;

	private readonly Vector3 _playerSlicePosition = new Vector3(1490f, 0f);
	private readonly Vector3 _enemySlicePosition = new Vector3(-1490f, 0f);

	private IEnumerator Start() {
		while(!SingletonMonoBehaviour<BattleManager>.Exists || SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator == null) yield return null;

		UISliceInMotion = (UISliceInMotion) SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator.CreateInstance(InstanceType.UISliceInMotion, this);
	}

	private void Update() {
		// An exception thrown by a queued action is swallowed, and since that action was already
		// dequeued it is not retried.
		try {
			if(_createSliceQueue.Count > 0) {
				// Example: the last banner was made at Time.time 10.0, so at 10.8 the sum 11.0 >=
				// 10.8 and it waits, while at 11.05 it dequeues. At most one action runs per
				// frame.
				if(Mathf.Approximately(_lastCreateSliceInTime, 0f) || !(_lastCreateSliceInTime + CreateIntervalTime >= Time.time)) {
					Action queue = _createSliceQueue.Dequeue();
					if(queue != null) {
						queue();
					}
				}
			}
		} catch(Exception) {
		}
	}

	/// <summary>
	/// スライスイン生成処理
	/// </summary>
	/// <param name="playerType"></param>
	/// <param name="firstLineText"></param>
	/// <param name="secondLineText"></param>
	/// <param name="characterId"></param>
	/// <param name="deckPosition"></param>
	/// <param name="positive"></param>
	/// <param name="isMine"></param>
	/// <param name="shouldShowCharacter"></param>
	public void CreateSliceIn(BattleConstBase.PlayerType playerType, string firstLineText, string secondLineText, int? characterId, DeckPosition? deckPosition, bool positive, bool isMine, bool shouldShowCharacter = true) {
		if(playerType == BattleConstBase.PlayerType.Player) {
			// Player banners do not take deckPosition, and null is passed on in its place.
			CreatePlayerSliceIn(playerType, firstLineText, secondLineText, characterId, positive, isMine, shouldShowCharacter);
		} else {
			CreateEnemySliceIn(playerType, firstLineText, secondLineText, characterId, deckPosition, positive, shouldShowCharacter);
		}
	}

	/// <summary>
	/// 他のプレイヤーの攻撃やスキルのスライスイン（レイド・聖戦）。そのプレイヤーのリーダーを出す
	/// </summary>
	public void CreateSliceIn(BattleConstBase.PlayerType playerType, string firstLineText, string secondLineText, int? characterId) {
		// Shortcut for other players' banners: it passes no deck position, positive, and isMine
		// false, so FriendIcon shows.
		CreateSliceIn(playerType, firstLineText, secondLineText, characterId, null, true, false);
	}

	#region プレイヤースライス生成処理関連

	private void CreatePlayerSliceIn(BattleConstBase.PlayerType playerType, string firstLineText, string secondLineText, int? characterId, bool positive, bool isMine, bool shouldShowCharacter) {
		_createSliceQueue.Enqueue(() => {
										UISliceInPrefabController playerController = Spawn(_usedPlayerQueue, PlayerGameObject, _playerSlicePosition);
										playerController.UISliceInController = this;
										// SliceInStart schedules completion 2 s later, so
										// assigning CompleteAction after it still takes effect.
										playerController.SliceInStart(playerType, firstLineText, secondLineText, characterId, null, positive, isMine, shouldShowCharacter);
										// CompleteAction runs once, from the banner's 2 s Invoke.
										playerController.CompleteAction = () => {
																										playerController.gameObject.SetActive(false);
																										AddUsedPlayerQueue(playerController);
																									};
										// The time is stamped when the banner is actually shown,
										// not when it was queued, so the interval counts from
										// display.
										_lastCreateSliceInTime = Time.time;
									});
	}

	#endregion プレイヤースライス生成処理関連

	#region 敵スライス生成処理関連

	private void CreateEnemySliceIn(BattleConstBase.PlayerType playerType, string firstLineText, string secondLineText, int? characterId, DeckPosition? deckPosition, bool positive, bool shouldShowCharacter) {
		_createSliceQueue.Enqueue(() => {
										UISliceInPrefabController playerController = Spawn(_usedEnemyQueue, EnemyGameObject, _enemySlicePosition);
										playerController.UISliceInController = this;
										// Enemy banners always pass isMine true, so their
										// FriendIcon is hidden.
										playerController.SliceInStart(playerType, firstLineText, secondLineText, characterId, deckPosition, positive, true, shouldShowCharacter);
										playerController.CompleteAction = () => {
																										playerController.gameObject.SetActive(false);
																										AddUsedEnemyQueue(playerController);
																									};
										_lastCreateSliceInTime = Time.time;
									});
	}

	#endregion  敵スライス生成処理関連

	private UISliceInPrefabController Spawn(Queue<UISliceInPrefabController> usedQueue, GameObject prefab, Vector3 position) {
		GameObject spawnedObject = null;

		UISliceInPrefabController playerController;
		// A pooled banner is reused when one exists; otherwise the side's prefab is instantiated.
		if(usedQueue.Count > 0) {
			playerController = usedQueue.Dequeue();
			playerController.gameObject.SetActive(true);
			playerController.transform.position = position;
		} else {
			spawnedObject = (GameObject) Instantiate(prefab, position, prefab.transform.rotation);
			playerController = spawnedObject.GetComponent<UISliceInPrefabController>();
		}

		playerController.transform.SetParent(transform, false);
		// Last sibling draws the newest banner above any earlier banners still showing.
		playerController.transform.SetAsLastSibling();

		return playerController;
	}

	/// <summary>
	/// May return null while an icon is still downloading or when none exists.
	/// </summary>
	public Sprite GetCharacterImage(Image characterImage, BattleConstBase.PlayerType playerType, int? characterId, DeckPosition? deckPosition) {
		return UISliceInMotion.GetCharacterImage(characterImage, playerType, characterId, deckPosition);
	}

	private void AddUsedPlayerQueue(UISliceInPrefabController prefabController) {
		_usedPlayerQueue.Enqueue(prefabController);
	}

	private void AddUsedEnemyQueue(UISliceInPrefabController prefabController) {
		_usedEnemyQueue.Enqueue(prefabController);
	}
}
