/*
 * Vibrates the handheld device for a span of seconds when the player's vibration setting, kept in
 * PlayerPrefs, is on.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;

public class VibrateController : SingletonMonoBehaviour<VibrateController>
{
	private IDisposable _disposable;
	private bool _settingVibrateActive;

	private void Start()
	{
		// A missing key counts as off.
		_settingVibrateActive = PlayerPrefs.HasKey("6_1kw@jAbf*ur") && PlayerPrefs.GetInt("6_1kw@jAbf*ur").ToBool();
	}

	public void Vibrate(float seconds = 0.5f)
	{
		if (!_settingVibrateActive)
		{
			return;
		}
		// A new call stops any vibration still running before starting its own.
		if (_disposable != null)
		{
			_disposable.Dispose();
		}
		// Calls Handheld.Vibrate on every frame until the timer fires after the given seconds.
		_disposable = Observable.EveryUpdate()
		                        .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(seconds)))
		                        .Subscribe(
			                        x =>
			                        {
										Handheld.Vibrate();
			                        }
			                        , ex => { });
	}

	public bool SettingVibrateActive
	{
		get { return _settingVibrateActive; }
		set
		{
			if (value)
			{
				PlayerPrefs.SetInt("6_1kw@jAbf*ur", 1);
				_settingVibrateActive = true;
			}
			else
			{
				PlayerPrefs.SetInt("6_1kw@jAbf*ur", 0);
				_settingVibrateActive = false;
			}
		}
	}

	private void OnDestroy()
	{
		// Runs the base singleton teardown, then stops any vibration still running.
		base.OnDestroy();
		if (_disposable != null)
		{
			_disposable.Dispose();
		}
	}
}
