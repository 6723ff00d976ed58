/*
 * Every heal interval, while one of the listed scenes is loaded and Enable is set, asks the server
 * to apply time-based action point recovery. It then copies the returned point count and last heal
 * time into the shared user info.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;

[DisallowMultipleComponent]
public class ActionPointHealer : SingletonMonoBehaviour<ActionPointHealer>
{
	/// <summary>
	/// Checked against the loaded scene name; in any other scene the tick does nothing.
	/// </summary>
	private static readonly string[] EnableScenes = { "HomeScene", "HelpScene", "LegalText", "TalkListScene", "TalkScene", "ContactScene" };

	/// <summary>
	/// Starts false, so no request is sent until other code sets it.
	/// </summary>
	public static bool Enable { get; set; }

	/// <summary>
	/// Asks once every heal interval, the time one point takes to come back.
	/// </summary>
	private void Start()
	{
		Observable.Interval(Burst.Shared.Common.AppCode.ActionPointHealIntervalTimeSpan)
			.Subscribe(_ => HealActionPointByTime())
			.AddTo(this);
	}

	private static void HealActionPointByTime()
	{
		if (GlobalObject.Instance == null)
		{
			return;
		}

		if (GlobalObject.Instance.UserInfo == null)
		{
			return;
		}

		if (!EnableScenes.Contains(Application.loadedLevelName))
		{
			return;
		}

		if (!Enable)
		{
			return;
		}

		// A reply later than five seconds, or any error, is dropped, and the stored values stay as
		// they were.
		ObservableAPI.GetApiAsync<ActionPointHealResponse>("api/UserInfoApi/HealActionPointByTime")
			.Timeout(TimeSpan.FromSeconds(5))
			.Subscribe(
				x =>
				{
					GlobalObject.Instance.UserInfo.ActionPoint = x.NowActionPoint;
					GlobalObject.Instance.UserInfo.ActionPointLastHealTime = x.ActionPointLastHealTime;
				}
				, ex => { });
	}
}
