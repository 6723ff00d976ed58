/*
 * Exposes slider value changes as an observable stream and settles them.
 */
using System;
using UniRx;
using UnityEngine.UI;

namespace Assets.Scripts.Extensions
{
	public static class SliderExtensions
	{
		/// <summary>
		/// スライダーを動かした時の値のストリーム
		/// </summary>
		public static IObservable<float> WrapSlider(this Slider slider)
		{
			return slider.onValueChanged.AsObservable();
		}

		/// <summary>
		/// 動かし終えた値を一度だけ受け取る（0.3秒動かなければ確定）
		/// </summary>
		public static IDisposable SubscribeOnce(this IObservable<float> source, Action<float> onNext)
		{
			// Throttle calls onNext on the main thread after every 0.3 s pause, passing the last
			// value. For example, moving through 0.4, 0.5, 0.6 and then stopping gives 0.6.
			return source.Throttle(TimeSpan.FromSeconds(0.3), Scheduler.MainThread).Subscribe(onNext);
		}
	}
}
