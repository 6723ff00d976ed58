/*
 * Reports unhandled Unity exceptions to a logging endpoint and sends the player back to the top
 * scene. Each exception passes filters and a one-second throttle. It is then grouped by a key in a
 * static table, so repeats are counted instead of posted every time. After that, a notice offers a
 * way back to TopScene.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Configuration;
using Burst.Shared.NotGaming.Dto;
using UniRx;
using UnityEngine;

using Application = UnityEngine.Application;
using Object = UnityEngine.Object;

[DisallowMultipleComponent]
public class UnhandledLogCollector : MonoBehaviour
{
	private static readonly Dictionary<string, UnityUnhandledExceptionDto> ExceptionDtos = new Dictionary<string, UnityUnhandledExceptionDto>();
	private static DateTime _lastLogingTime = DateTime.Now;
	private const int SendBufferCount = 10;

	private void Start()
	{
		DontDestroyOnLoad(gameObject);

		Application.logMessageReceived += (condition, trace, type) =>
			{
				if (type != LogType.Exception)
				{
					return;
				}

				if (string.IsNullOrEmpty(condition) || string.IsNullOrEmpty(trace))
				{
					return;
				}
				//下記ケースはエラーなので何もしない
				if (trace.StartsWith("UnityEngine.UI.Selectable.OnPointerDown"))
				{
					return;
				}

				if (trace.StartsWith("UnityEngine.UI.InputField.KeyPressed"))
				{
					return;
				}

				var nowDate = DateTime.Now;
				// An exception within one second of the last accepted one is dropped entirely,
				// neither counted nor noticed; the timestamp moves only for accepted ones.
				if (nowDate - _lastLogingTime < TimeSpan.FromSeconds(1))
				{
					return;
				}

				_lastLogingTime = nowDate;
				var loadedLevelName = Application.loadedLevelName;
				int? loginUid = null;
				if (GlobalObject.Instance)
				{
					if (GlobalObject.Instance.Uid.HasValue)
					{
						loginUid = GlobalObject.Instance.Uid.Value;
					}
				}

				// Only the first 40 characters of the trace go into the key, so traces that differ
				// further down share one entry.
				var traceSubString = trace;
				if (traceSubString.Length > 40)
				{
					traceSubString = traceSubString.Substring(0, 40);
				}

				var key = $"{condition}-{traceSubString}-{loadedLevelName}-{loginUid ?? 0}";

				// The first hit of a key posts with Count 1. Repeats raise the count and post
				// again when it reaches 10. The next repeat fails the below-10 test and starts a
				// fresh entry at 1, which posts at once. For example, 11 hits post on hits 1, 10
				// and 11.
				if (ExceptionDtos.TryGetValue(key, out var dto) && dto.Count < SendBufferCount)
				{
					if (dto.Count != null)
					{
						dto.Count++;
					}
					if (dto.Count == SendBufferCount)
					{
						ObservableAPI.PostNotGamingApiAsync("api/unityunhandledlog", dto).Subscribe();
					}
				}
				else
				{
					dto = new UnityUnhandledExceptionDto
					{
						Count = 1,
						DeviceModel = GlobalObject.DeviceModel,
						OperatingSystem = GlobalObject.OperatingSystem,
						AppVersion = ClientSettings.GetAppVersion(),
						AppEnvironment = ClientSettings.GetEnvironment(),
						Platform = GlobalObject.Platform.ToString(),
						Uid = loginUid,
						SceneName = loadedLevelName,
						Condition = condition,
						Trace = trace
					};

					ExceptionDtos[key] = dto;
					ObservableAPI.PostNotGamingApiAsync("api/unityunhandledlog", dto).Subscribe();
				}

				// Ends any loading in progress, then shows a notice whose button loads TopScene.
				if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance)
				{
					if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading)
					{
						SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
					}
					NoticeManager.Instance.CreateNotice("エラーが発生しました。",
						"エラーが発生しました。TOPへ戻ります。",
						$"TOPへ",
						() =>
						{
							GlobalNavigatorController.Instance.LoadScene("TopScene");
						});
				}
			};
	}
}
