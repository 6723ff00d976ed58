using System;
using Assets.Scripts.Common.Tool;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.Common.Animations;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Common.Tool;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class RecruiterSearchConditionLongController : NoticeLongController
{
	public void Create()
	{
		this.IsShowOKButton = true;
		// The buttons are made visible but stay disabled. Create never enables them, and Show only
		// enables them as well because both IsShow flags are set.
		this.OKButton.enabled = false;
		this.OKButton.gameObject.SetActive(true);
		this.OKButtonAction = () =>
		{
			// Skipped when the recruitment board manager isn't present, such as after leaving that
			// scene.
			if (!SingletonMonoBehaviour<RecruitmentBoardManager>.Instance)
			{
				return;
			}
			SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.GetRecruiter(OrderType.InitialAppearance);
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
			SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.GetRecruiter(OrderType.Update);
		};

		this.Show();
	}
}
