/*
 * Base class for the raid mode screens. On enable, each screen reports its display to
 * UIRaidModeManager. Outside the RaidTop tutorial, it starts its voice lines after DelayVoice
 * seconds, passing SpanVoice as well. Disabling the screen disposes the playback subscription.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;

using UniRx;

public abstract class UIAbstractRaidModeController : MonoBehaviour
{
    private const float DelayVoice = 3f;
    private const float SpanVoice = 0.7f;

    public abstract string Title { get; }
    public abstract string SubTitle { get; }
    public abstract UIAbstractRaidModeController NextController { get; }
    public abstract UIAbstractRaidModeController PreviousController { get; }
    public abstract UnityEngine.Events.UnityAction BackButtonAction { get; }
    public abstract UIRaidModeManager.RaidDisplay CurrentDisplay { get; }
    public abstract Voice[] CurrentVoice { get; }

    private IDisposable Voice { get; set; }

    public void OnEnable()
    {
        Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display = CurrentDisplay;
        // During the RaidTop tutorial no voice is played.
        if (Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidState == RaidTutorialState.RaidTop)
        {
            return;
        }
        if (CurrentVoice != null)
        {
            // Errors are swallowed, and the subscription is kept so OnDisable can stop playback.
            Voice = gameObject.PlayVoiceAsync(CurrentVoice, DelayVoice, SpanVoice).Subscribe(_ => { }, ex => { });
        }
    }

    private void OnDisable()
    {
        if (Voice == null)
        {
            return;
        }
        Voice.Dispose();
    }
}
