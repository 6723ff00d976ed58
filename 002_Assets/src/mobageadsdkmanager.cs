/*
 * On start, adds an ad event reporter to this object, sets the player-level payload, sends a start
 * event and retries queued events. Each resume from pause repeats the payload, a resume event and
 * the retry, skipping when the global object, device GUID or reporter is missing; stream errors
 * are ignored.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Mobage.Ad;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

[DisallowMultipleComponent]
public class MobageAdSdkManager : MonoBehaviour
{
	private AdEventReporterHelper _eventReporterHelper;

	private IEnumerator Start()
	{
		_eventReporterHelper = gameObject.AddComponent<AdEventReporterHelper>();

		SetPayload();
		_eventReporterHelper.SendStartEvent();
		_eventReporterHelper.TryToResendQueuedEvents();

		this.OnApplicationPauseAsObservable()
			.Where(pauseStatus => !pauseStatus)
			.Subscribe(_ =>
			{
				if (SingletonMonoBehaviour<GlobalObject>.Instance == null ||
					SingletonMonoBehaviour<GlobalObject>.Instance.DeviceGuid == null ||
					_eventReporterHelper == null)
				{
					return;
				}
				SetPayload();	// プレイヤのレベルが変わっている可能性もあるのでResumeイベント送出時にセットしておく.
				_eventReporterHelper.SendResumeEvent();
				_eventReporterHelper.TryToResendQueuedEvents();
			}, ex => { });
		yield break;
	}

	private void SetPayload()
	{
		if (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo != null)
		{
			// The payload is the player's Rank as text under player_level; with no UserInfo,
			// nothing is set.
			_eventReporterHelper.SetPayload(new System.Collections.Generic.Dictionary<string, string> { { "player_level", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Rank.ToString() } });
		}
	}
}
