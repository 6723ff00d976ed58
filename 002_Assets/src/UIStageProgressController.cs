/*
 * Shows stage titles, a battle counter, and a progress bar with a player icon across a quest's
 * battles. SetTextData fills the texts and falls back to the country type and quest name when no
 * stage or area name was selected. OnSlideProgress(bool) picks the battle index and starts a
 * coroutine. When advancing, that coroutine animates the fill and icon from the previous battle to
 * the current one over 0.7 s, pauses, and then calls Battle.NextStart.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.EasingFunctions;
using static Burst.Shared.Common.AppCode;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class UIStageProgressController : MonoBehaviour {
	/// <summary>相対的に移動させる、移動中心</summary>
	private const float OffSetPos = 400f;

	/// <summary>移動量</summary>
	private const float RelativePos = 800f;

	/// <summary>プレイヤーアイコンの移動量、開始時/// </summary>
	private const float PlayerOffSetStart = 320f;

	/// <summary>プレイヤーアイコンの移動量、終了時/// </summary>
	private const float PlayerOffSetEnd = -320f;

	/// <summary>プレイヤーアイコンのy軸/// </summary>
	private const float PlayerOffSetHeight = -50f;

	/// <summary>ステージアニメーションの時間/// </summary>
	private const float ProcTime = 0.7f;

	public Image StageProgresSlider;
	public RectTransform PlayerIcon;

	public Text StageTitle;
	public Text StageSubTitle;

	public Text StageCounText1;
	public Text StageCounText2;

	// A field, so the scene assigns the banner (nothing sets it in code: as a property every boss wave threw)
	public BossEncountController BossController;

	private BattleManager _battleManager;

	private BattleManager BattleManager => _battleManager ?? (_battleManager = SingletonMonoBehaviour<BattleManager>.Instance);

	private readonly IEasingFunction EasingFunction = EasingFunctionFactory.Create(EaseType.Linear);

	public void SetTextData(bool nextFlg) {
		var questMaster = BattleManager.QuestMaster;
		var title = SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedStageName;
		StageTitle.text = !string.IsNullOrEmpty(title) ? title : ((CountryType)questMaster.CountryId).ToString();
		var subTitle = SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedAreaName;
		StageSubTitle.text = !string.IsNullOrEmpty(subTitle) ? subTitle : questMaster.QuestName;

		// With nextFlg set, the counter shows one ahead, for the battle about to start.
		var currentBattleCount = !nextFlg ? BattleManager.Battle.Count.Value : BattleManager.Battle.Count.Value + 1;
		var battleMasterCount = questMaster.BattleMasters.Length;

		StageCounText1.text = string.Format("{0}", currentBattleCount);
		StageCounText2.text = string.Format("{0}", battleMasterCount);
	}

	private IEnumerator OnSlideProgress(int currentBattleCount, bool nextFlg) {
		// The number of steps between battles: with 4 battles it is 3, so the fill is index / 3.
		var totalBattleCount = BattleManager.QuestMaster.BattleMasters.Length - 1;
		// 画面効果
		yield return BattleYielders.WaitForSeconds(0.2f);
		if(nextFlg) {
			var startTime = Time.realtimeSinceStartup;
			var currentTime = Time.realtimeSinceStartup;
			while(currentTime < startTime + ProcTime) {
				// Example with currentBattleCount 2 and total 3: the value moves from 1 toward 2,
				// the fill goes from 1/3 toward 2/3, and posX goes from 133.3 toward -133.3.
				float previousBattleCount = currentBattleCount - 1;
				var percentage = (currentTime - startTime) / ProcTime;
				previousBattleCount += EasingFunction.Calculate(0, 1, percentage);

				StageProgresSlider.fillAmount = previousBattleCount / totalBattleCount;

				var posX = OffSetPos - (RelativePos / totalBattleCount * previousBattleCount);
				// Clamped to the range -320 to 320: at index 0, posX is 400 and the icon is drawn
				// at 320.
				PlayerIcon.localPosition = posX > 0 ? new Vector2(Mathf.Min(posX, PlayerOffSetStart), PlayerOffSetHeight) : new Vector2(Mathf.Max(posX, PlayerOffSetEnd), PlayerOffSetHeight);

				// This amounts to setting currentTime to the current realtime, so the slide does
				// not depend on Time.timeScale.
				currentTime += Time.realtimeSinceStartup - currentTime;
				yield return null;
			}
			// The loop ends before percentage reaches 1, so only the last battle snaps the bar
			// completely full.
			if(currentBattleCount == totalBattleCount) {
				StageProgresSlider.fillAmount = 1;
			}
		}
		yield return BattleYielders.WaitForSeconds(0.5f);
		if (!nextFlg) yield break;
		BattleManager.Battle.NextStart();
	}

	public void OnSlideProgress(bool nextFlg) {
		// With nextFlg false, the coroutine only waits 0.2 s and 0.5 s, then ends without moving
		// anything or starting the next battle.
		var currentBattleCount = !nextFlg ? BattleManager.Battle.Count.Value - 1 : BattleManager.Battle.Count.Value;
		StartCoroutine(OnSlideProgress(currentBattleCount, nextFlg));
	}
}
