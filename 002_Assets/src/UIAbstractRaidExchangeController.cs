/*
 * Base class for the raid exchange screens. Subclasses supply the title, navigation targets, back
 * action, display id and voice lines. Each time a screen is enabled, it reports its display to
 * UIRaidExchangeManager and, outside the RaidExchange tutorial, starts its voice lines after
 * DelayVoice seconds. The playback subscription is kept so that disabling the screen disposes it.
 */
using System;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

public abstract class UIAbstractRaidExchangeController : MonoBehaviour
{
    private const float DelayVoice = 3f;

    public abstract string Title { get; }
    public abstract string SubTitle { get; }
    public abstract UIAbstractRaidExchangeController NextController { get; }
    public abstract UIAbstractRaidExchangeController PreviousController { get; }
    public abstract UnityEngine.Events.UnityAction BackButtonAction { get; }
    public abstract UIRaidExchangeManager.RaidDisplay CurrentDisplay { get; }
    public abstract Voice[] CurrentVoice { get; }
    private IDisposable Voice { get; set; }

    public void OnEnable()
    {
        Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.Display = CurrentDisplay;
        if (Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.RaidState == RaidTutorialState.RaidExchange)
        {
            //チュートリアル時は音声なし
            return;
        }
        if (CurrentVoice != null)
        {
            // Errors from playback are swallowed by the empty handler, and the handle is kept for
            // OnDisable.
            Voice = gameObject.PlayVoiceAsync(CurrentVoice, DelayVoice).Subscribe(_ => { }, ex => { });
            ;
        }
    }

    private void OnDisable()
    {
        // Voice is null when playback was never started, for example during the tutorial or when a
        // screen has no voice.
        if (Voice == null)
        {
            return;
        }
        Voice.Dispose();
    }
}
