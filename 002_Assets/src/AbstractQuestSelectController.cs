/*
 * Base class for quest-select screens. Each subclass supplies a title, a subtitle, the previous
 * controller, a back-button action and an optional voice. When enabled outside the quest tutorial,
 * the component plays that voice after VoiceDelayTime seconds (3 by default). The subscription is
 * kept in PlayingVoice and disposed of when the component is disabled.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class AbstractQuestSelectController : MonoBehaviour
{
    public abstract string Title { get; }

    public abstract string SubTitle { get; }

    public abstract AbstractQuestSelectController PreviousController { get; }

    public abstract UnityAction BackButtonAction { get; }

    protected IDisposable PlayingVoice;

    public virtual int VoiceDelayTime => 3;

    /// <summary>
    /// Null means no voice is played; a subclass overrides this to pick one.
    /// </summary>
    protected virtual Voice? PlayVoice => null;

    protected void OnEnable()
    {
        // クエストチュートリアル中はボイスの再生を行わない
        if (SingletonMonoBehaviour<QuestSelectManager>.Instance.IsQuestTutorial)
        {
            return;
        }

        // 遊び手:ロッタの声を再生 (OnEnable時、VoiceDelayTime秒遅延）※メインスレッド
        var voice = PlayVoice;
        if (voice.HasValue)
        {
            PlayingVoice = this.gameObject.PlayVoiceAsync(PlayVoice.Value, VoiceDelayTime)
                .First()
                .Subscribe(_ => { }, ex => { });
        }
    }

    protected void OnDisable()
    {
        PlayingVoice?.Dispose();
    }
}
