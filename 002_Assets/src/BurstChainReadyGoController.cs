/*
 * Hidden at start; when its animation ends, it starts the battle manager's burst chain countdown
 * and then hides itself.
 */
using UnityEngine;
using Assets.Scripts.Components.Common;

/// <summary>
/// バーストアタック・ゴーコントローラー
/// </summary>
public class BurstChainReadyGoController : MonoBehaviour
{
	private void Start()
	{
		gameObject.SetActive(false);
	}

	// アニメーションの完了に同期して呼び出される
	void OnAnimationEnd()
	{
		SingletonMonoBehaviour<BattleManager>.Instance.BurstChain.OnExecuteCountDown();
		gameObject.SetActive(false);
	}
}
