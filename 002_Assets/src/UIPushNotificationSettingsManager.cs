/*
 * Loads the user's push notification settings and lets them be edited and saved. Start requests
 * the config list, and each returned entry becomes a toggle row in the scroll view whose
 * controller is kept in _controllerList. The save button posts the ConfigDto of every kept
 * controller. A successful save copies two categories into local storage and then shows a notice.
 */
using System;
using Assets.Scripts.Core.Utility;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Burst.Shared.Common;
using Burst.Shared.Dto.User;
using System.Linq;
using UniRx;
using PushNotificationCategory = Burst.Shared.Common.AppCode.PushNotificationCategory;

public class UIPushNotificationSettingsManager : MonoBehaviour
{
	public Button Button;
	public UIScrollViewController UIScrollViewController;
	public GameObject SettingsTogglePrefab;
	/// <summary>
	/// Filled as rows are created, in the order of the returned configs. Both the save request and
	/// the local mirroring read it.
	/// </summary>
	readonly List<SettingsTogglePrefabController> _controllerList = new List<SettingsTogglePrefabController> ();

	void Start ()
	{
		// Settings are fetched as soon as the screen starts, and the save button is wired right
		// after.
		RequestApi ();
		Button.OnClickResistOverlapAction (RequestUpdateApi);
	}

	void RequestApi ()
	{
		// A failed fetch hands RequestApi to ApiUtil.OnFail as its retry.
		ObservableAPI.GetApiAsync<UserPushNotificationConfigDto[]> ("api/UserInfoApi/GetPushNotificationConfig")
			.Subscribe (OnSuccess, ex => ApiUtil.OnFail (ex, RequestApi));
	}

	/// <summary>
	/// Sends every category's setting as the toggles now hold it.
	/// </summary>
	void RequestUpdateApi ()
	{
		// If no rows were built, this posts an empty array. A failed post retries the whole
		// method, so it re-reads the toggles.
		var configs = _controllerList.Select (x => x.ConfigDto).ToArray ();
		ObservableAPI.PostApiAsync ("api/UserInfoApi/UpdatePushNotificationConfig", configs)
			.Subscribe (_ => OnSuccessUpdate (), ex => ApiUtil.OnFail (ex, RequestUpdateApi));
	}

	void OnSuccess (UserPushNotificationConfigDto[] datas)
	{
		// A null or empty response builds no rows and leaves _controllerList empty.
		if (datas == null || !datas.Any ()) {
			return;
		}

		StartCoroutine (UIScrollViewController.CreateScrollView (datas, SettingsTogglePrefab, SetDataToScrollView, ScrollViewType.Vertical));
	}

	void SetDataToScrollView (GameObject targetObj, UserPushNotificationConfigDto data, int index)
	{
		// Reuses a SettingsTogglePrefabController already on the row or adds one.
		var controller = targetObj.GetOrAddComponent<SettingsTogglePrefabController> ();
		_controllerList.Add (controller);
		controller.Set (data);
	}

	/// <summary>
	/// Only the ApFullRecovery and GvG toggles are mirrored locally after a successful update; a
	/// category that is absent leaves its stored value unchanged.
	/// </summary>
	void OnSuccessUpdate ()
	{
		var rewardNotification = _controllerList.FirstOrDefault (x => x.ConfigDto.Category == PushNotificationCategory.ApFullRecovery);
		if (rewardNotification != null) {
			// The bool is stored as an int through ToInt.
			PlayerPrefs.SetInt ("mgbDKTLwVynK=dUa", rewardNotification.ConfigDto.NotificationEnabled.ToInt ());
		}

		var gvgNotification = _controllerList.FirstOrDefault (x => x.ConfigDto.Category == PushNotificationCategory.GvG);
		if (gvgNotification != null) {
			var gvgNotificationEnabled = gvgNotification.ConfigDto.NotificationEnabled;
			PlayerPrefs.SetInt ("8u9gDdY83/mYR8a3", gvgNotificationEnabled.ToInt ());
			// The GvG value is also copied to GlobalObject, so the in-memory flag matches the
			// stored one.
			SingletonMonoBehaviour<GlobalObject>.Instance.IsGvGNotificationEnabled = gvgNotificationEnabled;
		}

		NoticeManager.Instance.CreateNoticeShort ("設定完了", string.Join (Environment.NewLine, new[] { "設定しました。" }), "OK");
	}
}
