/*
 * Turn banner: OnShow writes the turn number as two digits (7 shows as "07", above 99 shows "--")
 * and starts the IsTurn animation after 0.1 s.
 */
using Assets.Scripts.Components.Common;

using UnityEngine;
using UnityEngine.UI;

public class UITurnController : MonoBehaviour {
	public Text TurnText;
	public Animator SelfAnimator;

	private void Move() {
		SelfAnimator.SetBool("IsTurn", true);
	}

	public void OnShow() {
		Invoke("Move", 0.1f);
		var count = SingletonMonoBehaviour<BattleManager>.Instance.Turn.Count.Value;
		TurnText.text = (count <= 99) ? string.Format("{0:00}", count) : "--";
	}

	public void OnHide() {
		SelfAnimator.SetBool("IsTurn", false);
	}
}
