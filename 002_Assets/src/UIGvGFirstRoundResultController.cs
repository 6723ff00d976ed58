/*
 * Drives the first-round result panel from the manager's ResultDto: Start shows the pre-round
 * total and the gain, CreateView fills a vertical list with member rows in rank order, and
 * IncrementDecrementHolyPoint counts the total up while the gain counts down to zero.
 */
using System.Linq;
using System.Collections;
using Burst.Shared.Dto.GvG;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;

public class UIGvGFirstRoundResultController : MonoBehaviour {
	private const float AnimationTime = 0.5f;

	public Text TotalHolyPoint;
	public Text PlusHolyPoint;
	public GameObject GvGFirstMemberResultPrefab;
	public UIScrollViewController ScrollViewController;

	void Start() {
		// Relies on the manager having already set ResultDto in its own Start.
		var result = SingletonMonoBehaviour<UIGvGFirstRoundResultManager>.Instance.ResultDto;
		SetValueText( result.BeforeTotalHolyPoint, result.AfterTotalHolyPoint - result.BeforeTotalHolyPoint );
	}

	public IEnumerator CreateView() {
		// Ascending order puts rank 1 at the top; SetDataToScrollView is passed as the per-row
		// callback.
		var members = SingletonMonoBehaviour<UIGvGFirstRoundResultManager>.Instance.ResultDto.FirstBattleMemberDtos.OrderBy( x => x.Ranking );
		yield return StartCoroutine(
			ScrollViewController.CreateScrollView(
				members,
				GvGFirstMemberResultPrefab,
				SetDataToScrollView,
				ScrollViewType.Vertical ) );
	}

	private static void SetDataToScrollView( GameObject targetObj, UserGvGFirstBattleMemberDto dto, int index ){
		var memberResultPrefabController = targetObj.GetComponent<GvGFirstMemberResultPrefabController>();
		memberResultPrefabController.Set( dto );
	}


	public IEnumerator IncrementDecrementHolyPoint( int fromValue, int toValue, int plusFromValue ) {
		var startTime = Time.time;
		var currentTime = Time.time;
		var easingFunction = EasingFunctionFactory.Create( EaseType.Linear );
		// Progress is summed from deltaTime, so the loop runs about AnimationTime seconds; the
		// last loop frame stays below 100 percent, so the closing call sets the exact end values.
		while( currentTime < (startTime + UIGvGFirstRoundResultController.AnimationTime) ) {
			var percentage = (currentTime - startTime) / UIGvGFirstRoundResultController.AnimationTime;
			var value     = (int)easingFunction.Calculate( fromValue,     toValue, percentage );
			var plusValue = (int)easingFunction.Calculate( plusFromValue, 0f, percentage );
			SetValueText( value, plusValue );
			currentTime += Time.deltaTime;
			yield return null;
		}
		SetValueText( toValue, 0 );
	}

	private void SetValueText( int holyValue, int plusValue ) {
		// A format made only of # turns zero into an empty string, so zero is written as "0";
		// 12345 shows as 12,345.
		TotalHolyPoint.text = ((holyValue != 0) ? holyValue.ToString ("##,###") : "0");
		PlusHolyPoint.text = string.Format("(+{0}pt)", (plusValue != 0) ? plusValue.ToString ("##,###") : "0");
	}
}
