/*
 * Runs the first-round result scene: Start copies the result from the data holder into ResultDto,
 * fills the title, header and clear-time labels, then hands a list of coroutines to
 * StartCoroutineContinue, whose completion callback reveals the OK button. OnDestroy cleans up the
 * holder and unused assets.
 */
using System.Collections;
using Burst.Shared.Dto.GvG;
using Assets.Scripts;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.UI;

public class UIGvGFirstRoundResultManager : SingletonMonoBehaviour<UIGvGFirstRoundResultManager> {
	public Text TitleText;
	public Text ClearTimeLabel;
	public Button OkButton;
	public GvGHeaderTitlePrefabController TitlePrefabController;

	public UIGvGFirstRoundResultController ResultController;


	public GvGFirstRoundBattleResultDto ResultDto { get; set; }

	void Start() {

		// History is reset and the back key disabled, so the way out is the OK button, which loads
		// the GvG top scene.
		GlobalSceneHistory.Reset();
		SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = false;

		OkButton.OnClickResistOverlapAction( () => {
			SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene( "GvGTopScene" );
			BgmController.Play( BGM.聖戦ホームテーマ );
		});
		ResultDto = SingletonMonoBehaviour<GvGFirstRoundResultDataHolder>.Instance.FirstRoundResult;
		TitleText.text = ResultDto.GvGQuestTitle;
		TitlePrefabController.Set( "↓参加したチームメンバー↓" );
		ClearTimeLabel.text = string.Format( "{0} 時点で討伐成功", ResultDto.SuccessDateTime.ToString("HH：mm") );

		// Given in this order: build the member list, show the scene, wait one second, then
		// animate the holy point counter.
		this.StartCoroutineContinue(
			new IEnumerator[] {
				ResultController.CreateView(),
				SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene(),
				this.WaitCoroutine( new WaitForSeconds( 1.0f ), null ),
				ResultController.IncrementDecrementHolyPoint( 
					ResultDto.BeforeTotalHolyPoint, ResultDto.AfterTotalHolyPoint, 
					ResultDto.AfterTotalHolyPoint - ResultDto.BeforeTotalHolyPoint
				)
			}, () => {
				OkButton.GetComponent<CanvasGroup>().alpha = 1f;
				OkButton.interactable = true;
		});
	}


	public void OnDestroy() {
		GlobalSceneHistory.AddHistory( "HomeScene", null );
		// Destroying the holder's object drops the stored result when this scene ends.
		if( SingletonMonoBehaviour<GvGFirstRoundResultDataHolder>.Instance  ) {Destroy (SingletonMonoBehaviour<GvGFirstRoundResultDataHolder>.Instance.gameObject);}
		Resources.UnloadUnusedAssets();
		base.OnDestroy();
	}
}
