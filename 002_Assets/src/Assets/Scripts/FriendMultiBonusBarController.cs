/*
 * Animates a Slider whose maximum Awake sets to 10000. Set jumps to a value at once, while
 * OnSlideAsync is a coroutine that moves the current value to a target over 0.8 seconds and
 * reports to an observer. The observer gets one OnNext then OnCompleted when the slide ends or the
 * target is zero, OnError if a step throws, and nothing if cancelled.
 */
using System;
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts
{
    /// <summary>
    /// マルチプレイヤーでのボーナスバーコントローラー
    /// </summary>
    public class FriendMultiBonusBarController : MonoBehaviour
    {
        /// <summary>
        /// アニメーションする時間
        /// </summary>
        private const float AnimationTime = 0.8f;

        /// <summary>
        /// スライダー
        /// </summary>
        public Slider Slider;
        
        /// <summary>
        /// 初期化
        /// </summary>
        private void Awake()
        {
            // Unity's Slider clamps values to this range, so targets above 10000 show as a full
            // bar.
            this.Slider.maxValue = 10000;
        }
        
        public void Set(int value)
        {
            this.Slider.value = value;
        }

        /// <summary>
        /// スライダーをアニメーションしながら進める
        /// </summary>
        /// <param name="observer"></param>
        /// <param name="cancel"></param>
        public IEnumerator OnSlideAsync(IObserver<Unit> observer, CancellationToken cancel, int afterValue)
        {
            // A zero target ends at once without touching the slider, which keeps whatever value
            // it had.
            if (afterValue == 0)
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
                yield break;
            }

            var startTime = Time.time;
            // currentTime is then advanced by Time.deltaTime each frame rather than re-read from
            // Time.time.
            var currentTime = Time.time;
            var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);
            
            // 開始時のスライダーの値
            var beforeValue = this.Slider.value;
                
            // Example: after 0.4 seconds of summed frame time the percentage is 0.4 / 0.8 = 0.5.
            while (currentTime < startTime + FriendMultiBonusBarController.AnimationTime)
            {
                if (cancel.IsCancellationRequested)
                {
                    // A cancelled slide leaves the bar at its in-between value and never signals
                    // the observer.
                    yield break;
                }

                try
                {
                    // 経過時間の割合
                    var percentage = (currentTime - startTime) / FriendMultiBonusBarController.AnimationTime;
                    var value = easingFunction.Calculate(beforeValue, afterValue, percentage);

                    this.Slider.value = value;

                    currentTime += Time.deltaTime;
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }
                
            // 終了値になったら強制的に設定する
            if (this.Slider)
            {
                // The last loop step uses a percentage below 1, so the exact target is set here;
                // the check skips a destroyed slider.
                this.Slider.value = afterValue;
            }
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
    }
}
