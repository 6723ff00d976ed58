/*
 * Shows burst chain results. SetBurstChainResult writes the roll count and damage and activates
 * the object. Activation triggers OnEnable, which zooms the camera and schedules End two seconds
 * later. End finishes the burst chain if it is still executing and then hides the panel.
 */
using UnityEngine;
using Assets.Scripts.Components.Common;
using System;
using UniRx;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Login;
using Object = System.Object;


/// <summary>
/// バーストアタック・リザルトコントローラー
/// </summary>
public class BurstChainResultController : MonoBehaviour
{
	/// <summary>ロール数</summary>
	public UnityEngine.UI.Text RollCount;
	/// <summary>ダメージ増減値</summary>
	public UnityEngine.UI.Text DamageStatus;

	private void Start()
	{
		gameObject.SetActive(false);
	}

	// リザルトを割り当てる
	public void SetBurstChainResult(int rollCount, int damageStatus)
	{
		RollCount.text = rollCount.ToString();
		DamageStatus.text = damageStatus.ToString();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 有効状態なった時イベント　リザルト後、カメラのズームを戻す
	/// </summary>
	void OnEnable()
	{
		var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
		// Enabling the panel before the battle manager is ready skips both the zoom and the
		// scheduled End.
		if (!battleManager.IsReady) return;
		var cameraController = SingletonMonoBehaviour<CameraController>.Instance;
		cameraController.OnZoomBurstChain();
		// Invoke finds End by its name, so renaming End would stop the delayed finish from
		// running.
		Invoke("End", 2f);
	}

	/// <summary>
	/// 遅延終了処理　バースト鎖を終了する
	/// </summary>
	void End()
	{
		var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
		if (!battleManager.IsReady) return;
		var burstChain = battleManager.BurstChain;
		// バーストチェインが終了するタイミング同期アニメーション終了に同期しリザルトエンドが発火して正常終了処理を行う
		if (battleManager.BurstChainState.IsExecuting.Value == true)
		{
			battleManager.BurstAttackState.ResetHistory();
			burstChain.OnEndAnimationEvent();
		}
		gameObject.SetActive(false);
	}
}
