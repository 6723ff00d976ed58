/*
 * Shows a full-screen cut-in for a character's attack and passes the animation's start and end
 * moments to subscribers. SetCharacter sets the background label and tint, plays a sound effect
 * and then activates the object. The two private event methods push Unit into subjects that are
 * created lazily when someone subscribes. On destroy, both subjects are completed.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Battle.BattleCore;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class ObservableFullCutInAnimationTrigger : ObservableTriggerBase
{
    public Image BackGroundImage;

    public Text BackGroundText;

    Subject<Unit> _onCutInStartAnimationEvent;

    Subject<Unit> _onCutInEndAnimationEvent;

    /// <summary>
    /// Maps an attack type to its label text. Only these three keys exist, so every lookup must
    /// stay behind the switch below.
    /// </summary>
    private readonly Dictionary<BattleConstBase.CharacterAttackType, string> _backGroundTexts =
        new Dictionary<BattleConstBase.CharacterAttackType, string>
        {
            {BattleConstBase.CharacterAttackType.バーストアタック, "BURST ATTACK"},
            {BattleConstBase.CharacterAttackType.リミットアタック, "LIMIT ATTACK"},
            {BattleConstBase.CharacterAttackType.リミットアタックmax, "MAX LIMIT"},
        };

    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    private BattleManager BattleManager { get; set; }

    public void SetCharacter(Character character, DeckPosition deckPosition, string attackName, BattleConstBase.CharacterAttackType attackType)
    {
        // The types in the map show their label and any other type hides it, so an unlisted type
        // never reaches the dictionary and never throws KeyNotFoundException.
        switch (attackType)
        {
            case BattleConstBase.CharacterAttackType.リミットアタック:
            case BattleConstBase.CharacterAttackType.リミットアタックmax:
            case BattleConstBase.CharacterAttackType.バーストアタック:
                BackGroundText.text = _backGroundTexts[attackType];
                BackGroundText.enabled = true;
                break;

            default:
                BackGroundText.enabled = false;
                break;
        }


        // The background tint is looked up by the character's element type.
        BackGroundImage.color = BattleConst.FullCutInColor[character.ElementType];

        SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayCutInSe();
        // The object is activated last, after the text, color and sound are set.
        gameObject.SetActive(true);
    }

    public IObservable<Unit> OnCutInStartAnimationEventAsObservable()
    {
        // The subject is created on the first request, and later calls return the same one, so all
        // subscribers share it.
        return _onCutInStartAnimationEvent ??
               (_onCutInStartAnimationEvent = new Subject<Unit>());
    }

    public IObservable<Unit> OnCutInEndAnimationEventAsObservable()
    {
        return _onCutInEndAnimationEvent ??
               (_onCutInEndAnimationEvent = new Subject<Unit>());
    }

    public void Start()
    {
        BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
    }

    void OnCutInStartAnimationEvent()
    {
        // Before anyone subscribes the subject is null, so the event is dropped.
        if (_onCutInStartAnimationEvent != null) _onCutInStartAnimationEvent.OnNext(Unit.Default);
    }

    void OnCutInEndAnimationEvent()
    {
        if (_onCutInEndAnimationEvent != null) _onCutInEndAnimationEvent.OnNext(Unit.Default);
    }

    protected override void RaiseOnCompletedOnDestroy()
    {
        _disposable.Dispose();

        // Completing the subjects runs subscribers' OnCompleted handlers and ends their
        // subscriptions.
        if (_onCutInStartAnimationEvent != null) _onCutInStartAnimationEvent.OnCompleted();
        if (_onCutInEndAnimationEvent != null) _onCutInEndAnimationEvent.OnCompleted();
    }
}
