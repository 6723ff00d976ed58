/*
 * Shows a dialog with the paid and free diamond counts from the shared user info when the button
 * on this object is clicked.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(Button))]
public class ConfirmDiamondButton : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		GetComponent<Button>().OnClickResistOverlapAction(() =>
		{
			// Both counts are read when the click happens, so the dialog shows the values held at
			// that moment.
			NoticeManager.Instance.CreateNotice
				("ダイヤ内訳確認",
					string.Join(System.Environment.NewLine, new[]
					{
						string.Format("<color=yellow>購入分 {0}個</color>",SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.PaidDiamond),
						string.Format("<color=yellow>無料配布分 {0}個</color>",SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.FreeDiamond),
						string.Empty,
						"ダイヤは無料配布分から使用されます。"
					})
					, "閉じる");

		}, 0.5f);
	}
}
