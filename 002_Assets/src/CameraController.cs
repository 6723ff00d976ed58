/*
 * Moves, zooms and shakes the battle camera by running CameraAnimation coroutines as UniRx
 * observables. Each motion request that proceeds disposes the subscription held in _disposable, so
 * only one camera motion runs at a time. Any error snaps the camera back to CameraBasePosition
 * with home zoom. The boss, burst-attack and forward requests clear CanDispose, and their
 * completion sets it again. While CanDispose is false, shake and home requests are ignored, so
 * they cannot cut those motions short. CanShake, loaded from PlayerPrefs in Start, gates the shake
 * motions.
 */
using UnityEngine;
using System.Collections;
using System;
using Assets.Scripts.Components.Common;
using UniRx;
using Assets.Scripts.Core;
using Burst.Shared.Common;
using BattleCore = Assets.Scripts.Core.Battle.BattleCore;
using Burst.Shared.Dto.Battle.Const;
using Assets.Scripts.Extensions;
using DeckPosition = Burst.Shared.Common.AppCode.DeckPosition;

/// <summary>
/// バトルカメラ制御
/// </summary>
public class CameraController : SingletonMonoBehaviour<CameraController>
{

	/// <summary>カメラ位置のベース</summary>
	public Vector3 CameraBasePosition { get; private set; }
	/// <summary>プレイヤー陣地のカメラ位置</summary>
	public Vector3 CameraBasePositionPlayerSide { get; private set; }
	/// <summary>敵陣地のカメラ位置</summary>
	public Vector3 CameraBasePositionEnemySide { get; private set; }
	/// <summary>カメラアニメーション</summary>
	private BattleCore.CameraAnimation CameraAnimation { get; set; }
	/// <summary>カメラアニメーションが終了したかの判定、前の運動が終わらない場合は破棄をしない</summary>
	private bool CanDispose { get; set; }
	/// <summary>シェイクエフェクトの有効化・無効化管理</summary>
	public bool CanShake { get; private set; }
	/// <summary>直前のアニメーションを解除するため、変数に格納しておく</summary>
	private IDisposable _disposable;
	/// <summary>
	/// 初期化
	/// </summary>
	private IEnumerator Start()
	{
		CameraAnimation = new BattleCore.CameraAnimation(this);
		// The positions and CanDispose are set only after one end-of-frame wait. Until then
		// CanDispose is false, so shake and home requests made during that frame are ignored.
		yield return BattleCore.Yielder.BattleYielders.WaitForEndOfFrame();
		// Both side positions come from the Position5 slot of each side's position table.
		CameraBasePositionPlayerSide = BattleConst.PlayerSidePositions[DeckPosition.Position5];
		CameraBasePositionEnemySide = BattleConst.EnemySidePositions[DeckPosition.Position5];
		// The camera starts at x 0, y 0.7, z -10, and every error handler returns it to this same
		// point.
		CameraBasePosition = new Vector3(0f, 0.7f, -10f);
		GetComponent<Camera>().transform.position = CameraBasePosition;
		// Shaking defaults to on when the preference key has never been saved; otherwise the
		// stored int decides through ToBool.
		ChangeCanShake(!PlayerPrefs.HasKey(")9Vevm8XW#zH:p33") || PlayerPrefs.GetInt(")9Vevm8XW#zH:p33").ToBool());
		// CanDispose is set last, which marks initialisation as complete.
		CanDispose = true;
	}
	/// <summary>
	/// シェイクエフェクト有効化・無効化の切り替え
	/// </summary>
	public void ChangeCanShake(bool isEnabled)
	{
		CanShake = isEnabled;
	}
	/// <summary>
	/// キャラアタック
	/// カメラの移動を行わないことになったため、移動アニメーションは廃止
	/// </summary>
	/// <param name="playerType">プレイヤータイプ</param>
	public void OnExecuteAttack(BattleConstBase.PlayerType playerType)
	{
	}
	/// <summary>
	/// ボス登場
	/// </summary>
	/// <param name="position">キャラの座標</param>
	public void OnEncountBoss(Vector3 position)
	{
		// Disposing the previous subscription cancels its running coroutines, so the new motion
		// starts from wherever the camera stopped.
		if (_disposable != null) _disposable.Dispose();
		// Clearing the flag keeps shake and home requests from interrupting the boss focus until
		// both coroutines finish.
		CanDispose = false;
		// WhenAll runs the zoom and the move together and completes only after both have
		// completed. Only then does CanDispose return to true.
		_disposable = Observable.WhenAll(
			// ズームイン
			Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.ZoomCameraAsync(observer, cancel: cancel, typeMotion:BattleCore.CameraAnimation.MotionType.EncountBoss)),
			// ボス登場時のカメラ位置に移動
			Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.ForcusBossEncountAsync(observer, cancel: cancel, bossPosition: position))
		).Subscribe(_ => {},
			ex =>
			{
				// This error path resets the camera but does not touch CanDispose; only completion
				// sets it back to true.
				transform.position = CameraBasePosition;
				CameraAnimation.ZoomHomeCamera();
			},
			() => { CanDispose = true; }  // 完了したら破棄できる
		);
	}
	/// <summary>
	/// バーストアタック・フォーカス
	/// </summary>
	/// <param name="position">キャラの座標</param>
	public void OnExecuteBurstAttack(Vector3 position)
	{
		// Follows the same pattern as OnEncountBoss, using the BurstAttack zoom motion and the
		// burst-attack focus move.
		if (_disposable != null) _disposable.Dispose();
		CanDispose = false;
		_disposable = Observable.WhenAll(
			// ズームイン
			Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.ZoomCameraAsync(observer, cancel: cancel, typeMotion:BattleCore.CameraAnimation.MotionType.BurstAttack)),
			// バーストアタック時のカメラ位置に移動
			Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.ForcusBurstAttackAsync(observer, cancel: cancel, position: position))
		).Subscribe(_ => { },
			ex =>
			{
				transform.position = CameraBasePosition;
				CameraAnimation.ZoomHomeCamera();
			},
			() => { CanDispose = true; }  // 完了したら破棄できる
		);
	}
	/// <summary>
	/// 前方に移動
	/// </summary>
	public void OnForwardPosition()
	{
		if (_disposable != null) _disposable.Dispose();
		// Shake and home requests are blocked until the forward move completes.
		CanDispose = false;
		_disposable = Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.ForwardPositionAsync(observer, cancel)
			).Subscribe(_ => {},
			ex =>
			{
				transform.position = CameraBasePosition;
				CameraAnimation.ZoomHomeCamera();
			},
			() => { CanDispose = true; }  // 完了したら破棄できる
		);
	}
	/// <summary>
	/// 後方に移動
	/// </summary>
	/// <param name="playerType">プレイヤータイプ</param>
	public void OnBackwardPosition(BattleConstBase.PlayerType playerType)
	{
		if (_disposable != null) _disposable.Dispose();
		// CanDispose is left unchanged while this move runs, so shake and home requests may
		// replace it; its completion still sets CanDispose to true.
		_disposable = Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.BackwardPositionAsync(observer, cancel: cancel,playerType: playerType)
			).Subscribe(_ => {},
			ex =>
			{
				transform.position = CameraBasePosition;
				CameraAnimation.ZoomHomeCamera();
			},
			() => { CanDispose = true; }  // 完了したら破棄できる
		);
	}

	/// <summary>
	/// バーストチェインズーム
	/// </summary>
	public void OnZoomBurstChain()
	{
		if (_disposable != null) _disposable.Dispose();
		// This zoom has no completion handler and does not check CanDispose, so it never changes
		// that flag.
		_disposable = Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.ZoomBurstChainAsync(observer, cancel)
			).Subscribe(_ => {},
			ex =>
			{
				transform.position = CameraBasePosition;
				CameraAnimation.ZoomHomeCamera();
			}
		);
	}

	/// <summary>
	/// 縦揺れ
	/// </summary>
	/// <param name="isVerticalShake">縦揺れするかしないか</param>
	public void OnVerticalShake(bool isVerticalShake)
	{
		// Returning before the dispose leaves a running focus or forward motion untouched.
		if (!CanDispose) return;  // 未完了なら実行されない
		if (_disposable != null) _disposable.Dispose();
		// 揺れる
		if (isVerticalShake)
		{
			// CanShake is checked after the dispose, so with shaking off the previous motion is
			// still cancelled and the camera stays where it stopped.
			if (!CanShake) return;
			_disposable = Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.VerticalShakeAsync(observer, cancel: cancel)
				).Subscribe(_ => { },
					ex =>
					{
						transform.position = CameraBasePosition;
						CameraAnimation.ZoomHomeCamera();
					}
			);
		}
		else // 通常モードへ
		{
			// The CanDispose check above already passed, so the check inside OnHomePosition passes
			// too.
			OnHomePosition();
		}
	}
	/// <summary>
	/// 固定縦揺れ
	/// </summary>
	public void OnVerticalFixedShake()
	{
		if (!CanDispose) return;  // 未完了なら実行されない
		if (_disposable != null) _disposable.Dispose();
		// シェイクが不要な場合は抜ける
		if (!CanShake) return;
		// Same as the vertical shake, but there is no flag and no fallback to the home position.
		_disposable = Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.VerticalFixedShakeAsync(observer, cancel: cancel)
			).Subscribe(_ => { },
				ex =>
				{
					transform.position = CameraBasePosition;
					CameraAnimation.ZoomHomeCamera();
				}
		);
	}
	/// <summary>
	/// 横揺れ
	/// </summary>
	/// <param name="isHorizontalShake">横揺れするかしないか</param>
	public void OnHorizontalShake(bool isHorizontalShake)
	{
		if (!CanDispose) return;  // 未完了なら実行されない
		if (_disposable != null) _disposable.Dispose();
		// 揺れる
		if (isHorizontalShake)
		{
			if (!CanShake) return;
			_disposable = Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.HorizontalShakeAsync(observer,cancel:cancel)
				).Subscribe(_ => { },
					ex =>
					{
						transform.position = CameraBasePosition;
						CameraAnimation.ZoomHomeCamera();
					}
			);
		}
		else // 通常モードへ
		{
			OnHomePosition();
		}
	}
	/// <summary>
	/// 固定横揺れ
	/// </summary>
	public void OnHorizontalFixedShake()
	{
		if (!CanDispose) return;  // 未完了なら実行されない
		if (_disposable != null) _disposable.Dispose();
		// シェイクが不要な場合は抜ける
		if (!CanShake) return;
		// Horizontal counterpart of OnVerticalFixedShake, using the same gating order.
		_disposable = Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.HorizontalFixedShakeAsync(observer, cancel: cancel)
			).Subscribe(_ => { },
				ex =>
				{
					transform.position = CameraBasePosition;
					CameraAnimation.ZoomHomeCamera();
				}
		);
	}
	/// <summary>
	/// 固定縦横揺れ
	/// </summary>
	public void OnVerticalHorizontalFixedShake(BattleCore.CameraAnimation.ShakeType shakeType)
	{
		if (!CanDispose) return;  // 未完了なら実行されない
		if (_disposable != null) _disposable.Dispose();
		// シェイクが不要な場合は抜ける
		if (!CanShake) return;
		// The given shakeType is passed unchanged to the combined vertical and horizontal shake
		// coroutine.
		_disposable = Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.VerticalHorizontalFixedShakeAsync(observer, cancel: cancel, shakeType: shakeType)
		).Subscribe(_ => { },
				ex =>
				{
					transform.position = CameraBasePosition;
					CameraAnimation.ZoomHomeCamera();
				}
			);
	}
	/// <summary>
	/// カメラのホームポジション
	/// </summary>
	public void OnHomePosition(bool isForced = false)
	{
		// Even a forced return is ignored while CanDispose is false.
		if (!CanDispose) return;  // 未完了なら実行されない
		if (_disposable != null) _disposable.Dispose();
		// 強制移動フラグが立っている場合は実行
		if (isForced)
		{
			// A forced return snaps the position and zoom at once, with no coroutine running
			// afterwards.
			transform.position = CameraBasePosition;
			CameraAnimation.ZoomHomeCamera();
			return;
		}
		// The Default zoom and the move home run together.
		_disposable = Observable.WhenAll(
			// ズーム
			Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.ZoomCameraAsync(observer, cancel : cancel,typeMotion: BattleCore.CameraAnimation.MotionType.Default)),
			// ホームポジション
			Observable.FromCoroutine<Unit>((observer, cancel) => CameraAnimation.HomePositionAsync(observer, cancel: cancel))
		).Subscribe(_ => {},
			ex => {
				transform.position = CameraBasePosition;
				CameraAnimation.ZoomHomeCamera();
				}
		);
	}
	/// <summary>
	/// 終了処理
	/// </summary>
	protected override void OnDestroy()
	{
		// Base teardown runs first, and then any running camera motion is cancelled.
		base.OnDestroy();
		if (_disposable != null) _disposable.Dispose();
	}
}
