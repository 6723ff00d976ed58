/*
 * Turns VoiceController coroutines into UniRx observables. A coroutine starts on subscription, and
 * disposing the subscription reaches PlayAsync through its cancel token.
 */
using System;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Extensions
{
    /// <summary>
    /// 画面から音声を流す。再生は VoiceController が行い、購読を破棄すると止まる
    /// </summary>
    public static class VoiceExtensions
    {
        /// <summary>
        /// delay 秒後に音声を流し、言い終えたら一度だけ通知する
        /// </summary>
        public static IObservable<Unit> PlayVoiceAsync(this GameObject gameObject, Voice voice, float delay = 0f)
        {
            return Observable.FromCoroutine<Unit>((observer, cancel) => VoiceController.PlayAsync(observer, cancel, voice, delay));
        }

        /// <summary>
        /// 音声を順に流す。最初は delay 秒後、以降は span 秒ごと
        /// </summary>
        public static IObservable<Unit> PlayVoiceAsync(this GameObject gameObject, Voice[] voices, float delay = 0f, float span = 0f)
        {
            return Observable.FromCoroutine<Unit>((observer, cancel) => VoiceController.PlayAsync(observer, cancel, voices, delay, span));
        }

        /// <summary>
        /// 音声を一度流す。止めるのは StopVoice
        /// </summary>
        public static void PlayVoiceOneShot(this GameObject gameObject, Voice voice)
        {
            // Empty handlers swallow errors instead of letting UniRx rethrow them. The
            // subscription is not kept, so no caller can dispose it.
            gameObject.PlayVoiceAsync(voice).Subscribe(_ => { }, ex => { });
        }

        public static void StopVoice(this GameObject gameObject)
        {
            VoiceController.Stop();
        }
    }
}
