/*
 * Drives the burst chain countdown display. Start looks up the battle manager and animator and
 * spawns a smoke object. OnDrawRestRollingTime seeds and shows the starting number. The
 * OnCountDownAnimationStart coroutine lowers that number while rolling continues.
 * OnCountDownAnimationEnd hides the count and passes the totals to the result controller.
 * OnComeInEnd shows the "Ready Go" object, and OnGoOutEnd publishes to subscribers of
 * OnGoOutEndAsObservable.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using UniRx;

/// <summary>
/// バーストアタック・カウントダウンのコントローラー
/// </summary>
public class BurstChainCountDownController : MonoBehaviour
{
	/// <summary>「Ready Go!」</summary>
	public GameObject ReadyGo;
	/// <summary>煙</summary>
	public GameObject Smoke { get; private set; }
	/// <summary>カウント表示用テキスト</summary>
	public Text CountText; // GOのアサイン
	/// <summary>開始カウント数</summary>
	int StartCount { get; set; }
	/// <summary>バトルマネージャー</summary>
	BattleManager BattleManager { get; set; }
	/// <summary>アニメーター</summary>
	public Animator SelfAnimator;
	public BurstChainResultController BurstChainResult;
	/// <summary>
	/// Created lazily by OnGoOutEndAsObservable; while it is null, OnGoOutEnd publishes nothing.
	/// </summary>
	private Subject<Unit> _onGoOutEnd;
	/// <summary>
	/// ゴーアウト終了通知
	/// </summary>
	/// <returns>ゴーアウト終了</returns>
	public IObservable<Unit> OnGoOutEndAsObservable()
	{
		// The subject is created on first request, so every subscriber shares one subject, and
		// subscribing before Start runs still works.
		return _onGoOutEnd ?? (_onGoOutEnd = new Subject<Unit>());
	}
	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Start()
	{
		// Start must run before the countdown coroutine, because the coroutine reads BattleManager
		// on every frame.
		BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
		SelfAnimator = GetComponent<Animator>();
		var resourceManager = SingletonMonoBehaviour<BattleResourceManager>.Instance;
		Smoke = SingletonMonoBehaviour<BattleResourceManager>.Instance.Spawn(
			resourceManager.ChainSmokePrefab,
			resourceManager.ChainSmokeParent
		);
	}
	/// <summary>
	/// バースト鎖のカウント数を表示
	/// </summary>
	/// <param name="restChainTime">残りバースト鎖時間</param>
	public void OnDrawRestRollingTime(float restChainTime)
	{
		// The cast truncates toward zero: a remaining time of 3.7 shows 3, and 0.5 shows 0.
		StartCount = (int) restChainTime;
		CountText.text = StartCount.ToString();
		// The text's parent is the count panel. It is shown here and hidden again in
		// OnCountDownAnimationEnd.
		CountText.transform.parent.gameObject.SetActive(true);
	}
	/// <summary>
	/// 着全イベント：「Ready Go!」表示
	/// </summary>
	void OnComeInEnd()
	{
		ReadyGo.SetActive(true);
	}
	/// <summary>
	/// 出全イベント
	/// </summary>
	void OnGoOutEnd()
	{
		if (_onGoOutEnd != null) _onGoOutEnd.OnNext(Unit.Default);
	}
	/// <summary>
	/// カウントダウン開始
	/// </summary>
	/// <returns>列挙子</returns>
	public IEnumerator OnCountDownAnimationStart()
	{
		// The coroutine counts down on a local copy, so StartCount keeps the seeded value.
		var startCount = StartCount;
		// バースト鎖中に実行
		while (BattleManager.BurstChainState.IsRolling.Value)
		{
			// The count drops at most one step per frame. With a seed of 5 and RestRollingTime at
			// 2.4, successive frames show 4, 3 and 2, and then the count stops because 2 is not
			// greater than 2.4.
			if (startCount > BattleManager.BurstChainState.RestRollingTime)
			{ // 残りバースト鎖数より多い場合のみ更新
				startCount--;
				CountText.text = startCount.ToString();
			}
			// Yielding once per frame means IsRolling is checked again each frame, so the loop
			// ends on the first frame after rolling stops.
			yield return null;
		}
	}

	/// <summary>
	/// カウントダウン終了：カウントを消してリザルトを表示
	/// </summary>
	/// <param name="rollCount">ロール数</param>
	/// <param name="damage">ダメージ合計</param>
	public void OnCountDownAnimationEnd(int rollCount, int damage)
	{
		// The count panel is hidden before the result controller activates itself.
		CountText.transform.parent.gameObject.SetActive(false);
		BurstChainResult.SetBurstChainResult(rollCount, damage);
	}

	private void OnDestroy()
	{
		// Completing the subject tells subscribers that no further go-out events will come.
		if (_onGoOutEnd != null) _onGoOutEnd.OnCompleted();
	}
}
