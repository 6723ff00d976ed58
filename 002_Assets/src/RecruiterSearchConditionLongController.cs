/*
 * Search-condition variant of the long notice. Create presets both buttons, with OK asking
 * RecruitmentBoardManager for recruiters in 昇順 order and cancel in 降順 order, and then shows the
 * dialog.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class RecruiterSearchConditionLongController : NoticeLongController
{
	public void Create()
	{
		// Both buttons start disabled. Show enables them again because their flags are set to true
		// first.
		this.IsShowOKButton = true;
		this.OKButton.enabled = false;
		this.OKButton.gameObject.SetActive(true);
		this.OKButtonAction = () =>
		{
			// The action runs after the hide animation, so it checks that the board manager still
			// exists before using it.
			if (!SingletonMonoBehaviour<RecruitmentBoardManager>.Instance)
			{
				return;
			}
			SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.GetRecruiter(OrderType.昇順);
		};
		this.IsShowCancelButton = true;
		this.CancelButton.enabled = false;
		this.CancelButton.gameObject.SetActive(true);
		this.CancelButtonAction = () =>
		{
			if (!SingletonMonoBehaviour<RecruitmentBoardManager>.Instance)
			{
				return;
			}
			SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.GetRecruiter(OrderType.降順);
		};

		this.Show();
	}
}
