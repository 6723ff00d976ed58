/*
 * Drives the battle UI for a burst attack and for command buttons. MoveBurstOn shows the burst
 * alert and ring and starts a coroutine countdown that writes the seconds left into the alert
 * text. The countdown ends when its time runs out, when its subscription is disposed, or when the
 * shared cancel flag on the battle manager's burst state turns true. Dragging the ring down far
 * enough sets that same flag and turns the alert off through the UI root manager. The flick cursor
 * is placed at a slot picked by deck position and loops an eased vertical slide until disabled,
 * while the command animation maps state changes onto animator parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class UIBurstAlertMotion
    {
        /// <summary>
        /// Length of the countdown in seconds, and also the largest number the alert text shows.
        /// </summary>
        protected const float BurstCancelTime = 5f;
        /// <summary>
        /// Animator bool set true by MoveBurstOn and false by MoveBurstOff.
        /// </summary>
        private const string AnimatorParameter = "IsBurst";

        /// <summary>
        /// 戦場データ
        /// </summary>
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// 戦場アラートコントローラー
        /// </summary>
        protected readonly UIBurstAlertController AlertController;

        /// <summary>
        /// 戦場ゲージコントローラー
        /// </summary>
        protected readonly UIBurstGaugeController GaugeController;

        /// <summary>
        /// アニメーター
        /// </summary>
        protected readonly Animator Animator;

        /// <summary>
        /// タイマー管理
        /// </summary>
        private IDisposable _disposable;

        /// <summary>
        /// Number of countdowns started; a countdown whose number is no longer the last one has
        /// been replaced by a newer one.
        /// </summary>
        private int _countDownNumber;

        /// <summary>
        /// BattleManager is read from its singleton here, so that instance must already exist when
        /// this object is built.
        /// </summary>
        public UIBurstAlertMotion(UIBurstAlertController alertController, UIBurstGaugeController gaugeController)
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            AlertController = alertController;
            GaugeController = gaugeController;
            Animator = alertController.SelfAnimator;
        }

        /// <summary>
        /// Flags the burst state as checking for a cancel, shows the alert area and ring, and
        /// replaces any running countdown with a new one.
        /// </summary>
        public virtual void MoveBurstOn()
        {
            BattleManager.BurstAttackState.IsCheckingCancel = true;
            AlertController.BurstAlertArea.SetActive(true);
            SingletonMonoBehaviour<UIRootManager>.Instance.UiBurstRing.RingRectTransform.gameObject.SetActive(true);
            // Disposing the earlier subscription cancels its coroutine; the countdown number check
            // in CancelTimeCountAsync keeps that old coroutine from turning off the alert shown
            // here.
            _disposable?.Dispose();
            // Any error passed to OnError disposes the subscription, which raises the coroutine's
            // cancellation token so its next step takes the cancel branch.
            _disposable = Observable.FromCoroutine<Unit>(CancelTimeCountAsync).Subscribe(_ =>
            {
                // 成功
            }, ex =>
            {
                _disposable?.Dispose();
                // 失敗
            });
            Animator.SetBool(AnimatorParameter, true);
        }

        /// <summary>
        /// Clears the checking flag, stops the countdown and resets the animator bool; the gauge is
        /// turned off only when the burst was cancelled.
        /// </summary>
        public void MoveBurstOff()
        {
            BattleManager.BurstAttackState.IsCheckingCancel = false;
            _disposable?.Dispose();
            Animator.SetBool(AnimatorParameter, false);
            if (BattleManager.BurstAttackState.IsCancelBurstAttack.Value)
            {
                GaugeController.BurstGaugeOff();
            }
        }
        
        /// <summary>
        /// Runs once per frame under the subscription from MoveBurstOn and ends by cancellation, by
        /// time-out, or by the cancel flag turning true, and only that last case emits a value and
        /// completes.
        /// </summary>
        public IEnumerator CancelTimeCountAsync(IObserver<Unit> observer, CancellationToken cancel)
        {
            float cancelTime = 0f;
            // Pre-increment gives each countdown its own number: the first run gets 1; a second
            // MoveBurstOn starts one numbered 2 and makes the field 2, so the first no longer
            // matches.
            var countDownNumber = ++_countDownNumber;
            while (!BattleManager.BurstAttackState.IsCancelBurstAttack.Value)
            {
                // Disposing the subscription raises this token. The loop then turns the alert off,
                // unless a newer countdown has replaced this one and owns the alert, and stops
                // without completing the observer.
                if (cancel.IsCancellationRequested)
                {
                    try
                    {
                        if (countDownNumber == _countDownNumber)
                        {
                            MoveBurstOff();
                        }
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }
                    yield break;
                }

                try
                {
                    // Time.deltaTime is scaled by Time.timeScale, so a zero time scale stops the
                    // countdown.
                    cancelTime += Time.deltaTime;
                    // Worked values: at 0.3 s elapsed the text is "5", at 4.2 s it is "1", and
                    // from 5.0 s it is "0" until the time-out check below fires.
                    string displayTime = $"{BurstCancelTime - Math.Floor(cancelTime % 60f)}";

                    // Writes only when the shown number changes, so the text is not reassigned
                    // every frame.
                    if (!AlertController.CancelTime.text.Equals(displayTime))
                    {
                        AlertController.CancelTime.text = displayTime;
                    }
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }
                
                //　時間が経過したらキャンセルする
                if (cancelTime > BurstCancelTime)
                {
                    try
                    {
                        // Players whose BurstAttack is null are skipped; the burst is cancelled
                        // only when none of the rest has IsInputCommand set, and when no player
                        // has a burst attack, All is true, so it is cancelled.
                        if (BattleManager.Players
                            .Where(x => x.BurstAttack != null)
                            .All(x => !x.BurstAttack.IsInputCommand))
                        {
                            BattleManager.BurstAttackState.SetCancelBurstAttack(true);
                        }
                        
                        // Runs whether or not the burst was cancelled, which disposes this
                        // countdown's subscription and resets the animator.
                        MoveBurstOff();
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }
                    yield break;
                }
                // Resumes on the next frame.
                yield return null;
            }
            
            // Reached only when the cancel flag turned true before the time-out or cancellation
            // branches ran.
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
    }

    /// <summary>
    /// Places a flick cursor over a deck slot and repeats an eased slide of its image until
    /// disabled.
    /// </summary>
    public class UIBurstFlickCursorMotion
    {
        /// <summary>
        /// Each slide lasts ProcTime seconds and moves the image's local y from StartPos to EndPos.
        /// </summary>
        private const float ProcTime = 1f;
        private const float StartPos = -370f;
        private const float EndPos = 220f;

        private readonly UIBurstFlickCursorController _controller;
        private readonly Vector2 _position1 = new Vector2(32f, 500f);
        private readonly Vector2 _position2 = new Vector2(-318f, 290f);
        private readonly Vector2 _position3 = new Vector2(32f, 80f);
        private readonly Vector2 _position4 = new Vector2(382f, 290f);
        private readonly Vector2 _position5 = new Vector2(32f, 290f);
        /// <summary>
        /// Used for any deck position without its own slot and as the resting place when hidden.
        /// </summary>
        private readonly Vector2 _nonPosition = new Vector2(0f, -530f);

        public UIBurstFlickCursorMotion(UIBurstFlickCursorController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Moves the controller's own transform, so the whole cursor jumps, while the slide moves
        /// only FlickImage inside it.
        /// </summary>
        private void SetFlickObject(Vector3 position, bool isActive)
        {
            _controller.gameObject.transform.localPosition = position;
            _controller.FlickGameObject.SetActive(isActive);
        }

        /// <summary>
        /// フリックマークを表示
        /// </summary>
        /// <param name="deckPosition"></param>
        public void EnabledFlick(DeckPosition deckPosition)
        {
            switch (deckPosition)
            {
                case DeckPosition.Position1:
                    SetFlickObject(_position1, true);
                    break;
                case DeckPosition.Position2:
                    SetFlickObject(_position2, true);
                    break;
                case DeckPosition.Position3:
                    SetFlickObject(_position3, true);
                    break;
                case DeckPosition.Position4:
                    SetFlickObject(_position4, true);
                    break;
                case DeckPosition.Position5:
                    SetFlickObject(_position5, true);
                    break;
                // Unknown positions still show the flick, at _nonPosition.
                default:
                    SetFlickObject(_nonPosition, true);
                    break;
            }
            // The loop runs on the controller, so StopAllCoroutines in DisabledFlick ends it.
            _controller.StartCoroutine(StartFlickMove());
        }
        
        public virtual void DisabledFlick(bool isForce = false)
        {
            // Without isForce, nothing happens when the flick is already hidden; with isForce,
            // coroutines are stopped and the cursor reset anyway.
            if (!isForce && !_controller.FlickGameObject.activeSelf)
            {
                return;
            }

            _controller.StopAllCoroutines();
            SetFlickObject(_nonPosition, false);
        }
        
        private IEnumerator StartFlickMove()
        {
            while (true)
            {
                // realtimeSinceStartup is unaffected by Time.timeScale, so the slide keeps moving
                // when game time is paused.
                var startTime = Time.realtimeSinceStartup;
                var currentTime = Time.realtimeSinceStartup;
                var easingFunction = EasingFunctions.EasingFunctionFactory.Create(EasingFunctions.EaseType.EaseInOutCubic);
                while (currentTime < startTime + ProcTime)
                {
                    // Fraction of the slide done, from 0 toward 1; for example 0.25 s into a slide
                    // gives 0.25.
                    var percentage = (currentTime - startTime) / ProcTime;
                    var current = easingFunction.Calculate(StartPos, EndPos, percentage);
                    _controller.FlickImage.localPosition = new Vector2(0f, current);
                    // Adding the difference leaves currentTime equal to the clock's current
                    // reading.
                    currentTime += Time.realtimeSinceStartup - currentTime;
                    yield return null;
                }
                // 移動量をごまかすために強制で設定
                _controller.FlickImage.localPosition = new Vector2(0f, StartPos);
            }
        }
    }

    /// <summary>
    /// Lets the player drag the burst ring downward and cancels the burst when the drag ends far
    /// enough below its start.
    /// </summary>
    public class UIBurstRingMotion
    {
        /// <summary>
        /// Minimum downward drag, in screen units from PointerEventData.position, that cancels the
        /// burst.
        /// </summary>
        private const float CancelDistance = 120f;
        private float _startPos, _endPos;

        /// <summary>
        /// BurstRingオブジェクト
        /// </summary>
        protected readonly RectTransform RingRectTransform;

        public UIBurstRingMotion(RectTransform rectTransform)
        {
            RingRectTransform = rectTransform;
        }

        public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _startPos = eventData.position.y;
        }

        public virtual void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var nowPosition = eventData.position;
            // The ring follows only while the pointer is below the drag start; above it, the ring
            // keeps its last position.
            if (nowPosition.y - _startPos < 0)
            {
                RingRectTransform.localPosition = new Vector3(0, eventData.position.y - _startPos);
            }
        }

        public virtual void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _endPos = eventData.position.y;
            // Worked example: a drag from y 600 to 470 covers 130 and cancels; one ending at 500
            // covers 100 and does not.
            if (_startPos - _endPos >= CancelDistance)
            {
                // Sets the shared cancel flag that the alert countdown watches, then turns the
                // alert off.
                SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.SetCancelBurstAttack(true);
                SingletonMonoBehaviour<UIRootManager>.Instance.UiBurstAlert.MoveBurstOff();
            }
            // The ring snaps back to its origin whether or not the burst was cancelled.
            RingRectTransform.localPosition = new Vector3(0, 0);
        }
    }

    /// <summary>
    /// Wraps the command controller's Animator, sending named parameters and tracking burst, dead
    /// and enabled state alongside them.
    /// </summary>
    public class UICommandAnimation
    {
        public enum AnimationState
        {
            Normal,
            Disabled,
        }
        public bool IsBurstEffect { get; private set; }

        public bool IsNormal => State == AnimationState.Normal;

        public bool IsDead { get; private set; }
    
        public AnimationState State { get; private set; }
    
        enum AnimatorParameter
        {
            Damage,
            IsBurstFlg,
            IsDisabledFlg,
            IsAtkFlg,
            Normal,
            IsPoisonFlg,
            IsParalyFlg,
            IsDeadFlg,
            KeyUp,
        }

        private readonly Animator _animator;

        /// <summary>
        /// Maps each enum member to its own name, so the Animator's parameters must carry exactly
        /// these names.
        /// </summary>
        private readonly Dictionary<AnimatorParameter, string> _parameterStrings;

        public UICommandAnimation(UICommandController commandController)
        {
            _animator = commandController.GetComponent<Animator>();
            State = AnimationState.Normal;
            // Each name is parsed back to its member; for example "KeyUp" becomes the key
            // AnimatorParameter.KeyUp with value "KeyUp".
            _parameterStrings = Enum.GetNames(typeof(AnimatorParameter))
                .ToDictionary(x => (AnimatorParameter) Enum.Parse(typeof(AnimatorParameter), x), y => y);
        }

        public void KeyUp()
        {
            _animator.SetTrigger(_parameterStrings[AnimatorParameter.KeyUp]);
        }

        public void Damage()
        {
            _animator.SetTrigger(_parameterStrings[AnimatorParameter.Damage]);
        }

        public void BurstEffectStart()
        {
            // IsBurstEffect guards start and end, so repeated calls do not resend the bool.
            if(IsBurstEffect)
                return;
        
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsBurstFlg], true);
            IsBurstEffect = true;
        }

        public void BurstEffectEnd()
        {
            if(!IsBurstEffect)
                return;
        
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsBurstFlg], false);
            IsBurstEffect = false;
        }

        /// <summary>
        /// Unlike the burst effect, the dead flag is sent on every call with no guard.
        /// </summary>
        public void StateDeadStart()
        {
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsDeadFlg], true);
            IsDead = true;
        }

        public void StateDeadEnd()
        {
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsDeadFlg], false);
            IsDead = false;
        }
        

        public void StatePoisonStart()
        {
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsPoisonFlg], true);
        }

        public void StatePoisonEnd()
        {
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsPoisonFlg], false);
        }

        public void StateParalyStart()
        {
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsParalyFlg], true);
        }

        public void StateParalyEnd()
        {
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsParalyFlg], false);
        }
    
        public void AttackEnable()
        {
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsAtkFlg], true);
        }

        public void AttackDisable()
        {
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsAtkFlg], false);
        }

        /// <summary>
        /// Clears the disabled flag as well as setting Normal; Disable sets the disabled flag but
        /// leaves the Normal bool as it was.
        /// </summary>
        public void Normal()
        {
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsDisabledFlg], false);
            _animator.SetBool(_parameterStrings[AnimatorParameter.Normal], true);
            State = AnimationState.Normal;
        }

        public void Disable()
        {
            _animator.SetBool(_parameterStrings[AnimatorParameter.IsDisabledFlg], true);
            State = AnimationState.Disabled;
        }

        /// <summary>
        /// Sets the attack flag first, then returns the command to the normal state.
        /// </summary>
        public void CommandEnable()
        {
            AttackEnable();
            Normal();
        }

        public void CommandDisable()
        {
            AttackDisable();
            Disable();
        }
    }
}
