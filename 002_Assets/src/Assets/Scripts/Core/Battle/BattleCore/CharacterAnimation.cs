/*
 * Drives a battle character's Animator and on-screen effects. It turns battle events into animator
 * bool and integer parameters, an internal State, and coroutine-driven fades and x-axis shakes of
 * the character's parent transform. The events are run, guard, shield, damage, attacks, death and
 * revival. Every parameter this class writes goes through a setter that keeps a cached copy,
 * writes only on a change and skips the write while the GameObject is inactive in the hierarchy.
 * Start/End pairs are called in matching order: Start sets a flag and a state, and End clears the
 * flag, restores guard or dying poses from the controller and returns State to Idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.EasingFunctions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore {
    /// <summary>
    /// Wraps one controller. The Animator and GameObject are read from it once in the constructor,
    /// so an Animator added later is not picked up. Every Animator write checks for a null
    /// Animator; in that case only the cached flags change.
    /// </summary>
    public class CharacterAnimation {
        /// <summary>
        /// The count that AttackEnd restores. It equals the int default of
        /// SettingCurrentAttackCountParameter, so on a fresh instance a count of 0 is treated as
        /// already written.
        /// </summary>
        private const int DefaultAttackCount = 0;
        /// <summary>
        /// RevivalTime is the fade-in length of Revive and FadeTime the fade-out length of
        /// DiedAsync, both in seconds.
        /// </summary>
        private const float RevivalTime = 2f;
        private const float FadeTime = 1.5f;
        private const float AlphaZero = 0f;
        private const float AlphaOne = 1f;
        /// <summary>
        /// These are the second arguments of the Shake easing for the death fade (0.1), the poison
        /// shake (0.3) and the damage shakes (0.5). Each easing result is added to the starting x.
        /// </summary>
        private const float PositionX = 0.1f;
        private const float PoisonBackwardDurationTime = 0.2f;
        private const float PoisonBackwardPositionX = 0.3f;
        private const float DamageBackwardPositionX = 0.5f;

        /// <summary>
        /// アニメータのパラメータ種類
        /// </summary>
        protected enum AnimatorParameter {
            /// <summary>
            /// Member names double as animator parameter names through ParameterStrings, so
            /// renaming a member also requires renaming the parameter in the animator controller.
            /// </summary>
            IsAttack = 0,
            CurrentAttackCount,
            IsBurstAttack,
            IsDamage,
            IsGuard,
            IsRun,
            IsDying,
            IsLimitAttack1,
            IsLimitAttack2,
            IsDamagePart1,
            IsDamagePart2,
            IsDamagePart3,
            IsDamagePart4,
            IsDamagePart5,
            IsDeadPart1,
            IsDeadPart2,
            IsDeadPart3,
            IsDeadPart4,
            IsDeadPart5,
        }

        /// <summary>
        ///     アニメーションのステート
        /// </summary>
        protected enum State {
            /// <summary>
            /// Exactly one state holds at a time. Damage and Guard have no public Is property, so
            /// from outside they only read as not Idle.
            /// </summary>
            Idle,
            Run,
            Died,
            Damage,
            Guard,
            Attack,
            BurstAttack,
            LimitAttack,
            SuperLimitAttack,
        }

        /// <summary>
        /// Built once in the constructor so the setters look up a string instead of calling
        /// ToString on the enum for each write.
        /// </summary>
        protected readonly Dictionary<AnimatorParameter, string> ParameterStrings;

        protected readonly Animator Animator;
        protected readonly GameObject CharacterGameObject;
        protected readonly AbstractCharacterController CharacterController;

        //暫定対応
        public float DamageBackwardEndTime;
        public float DamageLongBackwardEndTime;
        public float BurstChainDamageBackwardEndTime;

        /// <summary>
        /// Bookkeeping only, never sent to the Animator. The Is properties read it, and the
        /// backward coroutines consult IsDied to stop or to skip DamageEnd.
        /// </summary>
        protected State AnimationState { get; set; }

        public CharacterAnimation(AbstractCharacterController characterController) {
            CharacterController = characterController;
            CharacterGameObject = characterController.gameObject;
            Animator = characterController.GetComponent<Animator>();
            // The animator parameters are named as the enum members.
            ParameterStrings = Enum.GetValues(typeof(AnimatorParameter)).Cast<AnimatorParameter>().ToDictionary(x => x, x => x.ToString());
            // No animator parameter is written here. The cached flags all start false and the
            // cached attack count starts at 0.
            AnimationState = State.Idle;
        }

        public bool IsIdle {
            get { return AnimationState == State.Idle; }
        }

        public bool IsDied {
            get { return AnimationState == State.Died; }
        }

        public bool IsAttack {
            get { return AnimationState == State.Attack; }
        }

        public bool IsBurstAttack {
            get { return AnimationState == State.BurstAttack; }
        }

        public bool IsRun {
            get { return AnimationState == State.Run; }
        }

        /// <summary>
        /// Uses Unity's overloaded null comparison, so a destroyed Animator reads as not attached.
        /// </summary>
        public bool IsAttachedAnimator {
            get { return Animator != null; }
        }

        public bool IsLimitAttack {
            get { return AnimationState == State.LimitAttack; }
        }

        public bool IsSuperLimitAttack {
            get { return AnimationState == State.SuperLimitAttack; }
        }

        /// <summary>
        /// Freezes playback through speed 0. The shakes and fades in this class step by
        /// Time.deltaTime and keep running while paused.
        /// </summary>
        public void Pause() {
            if (!Animator) {
                return;
            }
            Animator.speed = 0;
        }

        /// <summary>
        /// Always restores speed 1, not whatever speed was set before Pause.
        /// </summary>
        public void Resume() {
            if (!Animator) {
                return;
            }
            Animator.speed = 1;
        }

        /// <summary>
        /// Mirrors the IsAttack bool last written, so SetIsAttackParameter can skip writes that
        /// would not change it.
        /// </summary>
        bool IsEnabledIsAttackParameter { get; set; }

        /// <summary>
        /// Writes only on a false-to-true or true-to-false change. While the GameObject is inactive
        /// the call returns before touching the cache, so the request is dropped, not deferred. For
        /// example, an AttackEnd on an inactive character leaves the cache true, and a later
        /// SetIsAttackParameter(true) then writes nothing.
        /// </summary>
        void SetIsAttackParameter(bool isEnabled) {
            if (!CharacterGameObject.activeInHierarchy) {
                return;
            }
            // Animatorの制御を確実に行うため、状態が正しいことを確認
            if (isEnabled && !IsEnabledIsAttackParameter) {
                // The cache flips even without an Animator, so the tracked state stays the same
                // whether or not one is attached.
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsAttack], true);
                }
                IsEnabledIsAttackParameter = true;
            } else if (!isEnabled && IsEnabledIsAttackParameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsAttack], false);
                }
                IsEnabledIsAttackParameter = false;
            }
        }

        /// <summary>
        ///     SetCurrentAttackCountParameterで設定された値を保障する
        /// </summary>
        int SettingCurrentAttackCountParameter { get; set; }

        /// <summary>
        ///     現在の攻撃ステップのパラメータを変更する
        /// </summary>
        /// <param name="attackCount"></param>
        void SetCurrentAttackCountParameter(int attackCount) {
            // The same inactive-object rule as the bool setters: the value is neither written nor
            // cached.
            if (!CharacterGameObject.activeInHierarchy) {
                return;
            }
            // Example: AttackStart(2) writes 2, AttackEnd writes 0, and a second AttackStart(2)
            // writes 2 again. Two AttackStart(2) calls without an AttackEnd between them write
            // only once.
            if (attackCount == SettingCurrentAttackCountParameter) {
                // すでに同じ値が設定されているので何もしなくてよい
                return;
            }

            if (Animator) {
                // 同じ値を2回入れると、アニメーションが正しく動作しない
                Animator.SetInteger(ParameterStrings[AnimatorParameter.CurrentAttackCount], attackCount);
            }
            // Cached whether or not an Animator exists.
            SettingCurrentAttackCountParameter = attackCount;
        }

        bool IsEnabledIsBurstAttackParameter { get; set; }

        /// <summary>
        /// Same change-only pattern as SetIsAttackParameter, driven by BurstAttackStart and
        /// BurstAttackEnd.
        /// </summary>
        void SetIsBurstAttackParameter(bool isEnabled) {
            if (!CharacterGameObject.activeInHierarchy) {
                return;
            }
            // Animatorの制御を確実に行うため、状態が正しいことを確認
            if (isEnabled && !IsEnabledIsBurstAttackParameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsBurstAttack], true);
                }
                IsEnabledIsBurstAttackParameter = true;
            } else if (!isEnabled && IsEnabledIsBurstAttackParameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsBurstAttack], false);
                }
                IsEnabledIsBurstAttackParameter = false;
            }
        }

        bool IsEnabledIsLimitAttack1Parameter { get; set; }

        /// <summary>
        /// IsLimitAttack1 backs the LimitAttack state, through LimitAttackStart and LimitAttackEnd.
        /// </summary>
        void SetIsLimitAttack1Parameter(bool isEnabled) {
            if (!CharacterGameObject.activeInHierarchy) {
                return;
            }
            // Animatorの制御を確実に行うため、状態が正しいことを確認
            if (isEnabled && !IsEnabledIsLimitAttack1Parameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsLimitAttack1], true);
                }
                IsEnabledIsLimitAttack1Parameter = true;
            } else if (!isEnabled && IsEnabledIsLimitAttack1Parameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsLimitAttack1], false);
                }
                IsEnabledIsLimitAttack1Parameter = false;
            }
        }

        bool IsEnabledIsLimitAttack2Parameter { get; set; }

        /// <summary>
        /// IsLimitAttack2 backs SuperLimitAttack, not a second step of LimitAttack.
        /// </summary>
        void SetIsLimitAttack2Parameter(bool isEnabled) {
            if (!CharacterGameObject.activeInHierarchy) {
                return;
            }
            // Animatorの制御を確実に行うため、状態が正しいことを確認
            if (isEnabled && !IsEnabledIsLimitAttack2Parameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsLimitAttack2], true);
                }
                IsEnabledIsLimitAttack2Parameter = true;
            } else if (!isEnabled && IsEnabledIsLimitAttack2Parameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsLimitAttack2], false);
                }
                IsEnabledIsLimitAttack2Parameter = false;
            }
        }

        /// <summary>
        /// Protected, with a virtual setter, so derived classes can read or replace how the damage
        /// bool is written. Every damage path in this class calls SetIsDamageParameter.
        /// </summary>
        protected bool IsEnabledIsDamageParameter { get; set; }

        protected virtual void SetIsDamageParameter(bool isEnabled) {
            if (!CharacterGameObject.activeInHierarchy) {
                return;
            }
            // Animatorの制御を確実に行うため、状態が正しいことを確認
            if (isEnabled && !IsEnabledIsDamageParameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsDamage], true);
                }
                IsEnabledIsDamageParameter = true;
            } else if (!isEnabled && IsEnabledIsDamageParameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsDamage], false);
                }
                IsEnabledIsDamageParameter = false;
            }
        }

        bool IsEnabledIsGuardParameter { get; set; }

        /// <summary>
        /// Written from Idle, GuardStart, GuardEnd, Shield and DamageEnd. The controller's IsGuard
        /// decides which of these turn it on.
        /// </summary>
        void SetIsGuardParameter(bool isEnabled) {
            if (!CharacterGameObject.activeInHierarchy) {
                return;
            }
            // Animatorの制御を確実に行うため、状態が正しいことを確認
            if (isEnabled && !IsEnabledIsGuardParameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsGuard], true);
                }
                IsEnabledIsGuardParameter = true;
            } else if (!isEnabled && IsEnabledIsGuardParameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsGuard], false);
                }
                IsEnabledIsGuardParameter = false;
            }
        }

        bool IsEnabledIsRunParameter { get; set; }

        /// <summary>
        /// Only RunStart turns it on. Idle and RunEnd turn it off.
        /// </summary>
        void SetIsRunParameter(bool isEnabled) {
            if (!CharacterGameObject.activeInHierarchy) {
                return;
            }
            // Animatorの制御を確実に行うため、状態が正しいことを確認
            if (isEnabled && !IsEnabledIsRunParameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsRun], true);
                }
                IsEnabledIsRunParameter = true;
            } else if (!isEnabled && IsEnabledIsRunParameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsRun], false);
                }
                IsEnabledIsRunParameter = false;
            }
        }

        bool IsEnabledIsDyingParameter { get; set; }

        /// <summary>
        /// Unlike the other setters, turning this on also requires the character to be alive. A
        /// request for a dead character returns without changing the cache, so a later true call
        /// tries again.
        /// </summary>
        void SetIsDyingParameter(bool isEnabled) {
            if (!CharacterGameObject.activeInHierarchy) {
                return;
            }
            // Animatorの制御を確実に行うため、状態が正しいことを確認
            if (isEnabled && !IsEnabledIsDyingParameter) {
                // 生存している場合にのみ死にかけ状態に入る
                if (!CharacterController.Character.IsAlive.Value) {
                    return;
                }

                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsDying], true);
                }
                IsEnabledIsDyingParameter = true;
            } else if (!isEnabled && IsEnabledIsDyingParameter) {
                if (Animator) {
                    Animator.SetBool(ParameterStrings[AnimatorParameter.IsDying], false);
                }
                IsEnabledIsDyingParameter = false;
            }
        }

        /// <summary>
        /// Resets to a resting pose: run and damage off, then guard on if the controller guards,
        /// otherwise guard off and the dying pose restored. Attack flags are left as they are.
        /// While the object is inactive it returns early with State unchanged.
        /// </summary>
        public void Idle() {
            if (!CharacterGameObject.activeInHierarchy) {
                return;
            }
            SetIsRunParameter(false);
            SetIsDamageParameter(false);
            if (CharacterController.IsGuard) {
                SetIsGuardParameter(true);
            } else {
                SetIsGuardParameter(false);
                DyingStart();
            }
            AnimationState = State.Idle;
        }

        /// <summary>
        /// Fades the character back in over RevivalTime with an EaseOutCubic alpha from 0 to 1,
        /// then returns it to Idle. The parent is reactivated first because DiedAsync and Died()
        /// hide it. Example: one second in, percentage is 0.5. Without an Animator the fade is
        /// skipped and only the state and poses are reset.
        /// </summary>
        public virtual IEnumerator Revive(UnityAction completeAction = null) {
            yield return BattleYielders.WaitForEndOfFrame();
            CharacterController.transform.parent.gameObject.SetActive(true);
            // 瀕死アニメを抑制するためアニメ自体を一旦停止
            if (Animator) {
                Animator.enabled = false;
                var startTime = Time.time;
                var currentTime = Time.time;
                var alphaEasing = EasingFunctionFactory.Create(EaseType.EaseOutCubic);
                // Includes inactive children, so sprites hidden during death are faded back as
                // well.
                var spriteRenderers = CharacterGameObject.GetComponentsInChildren<SpriteRenderer>(true);
                while (currentTime < startTime + RevivalTime) {
                    var percentage = (currentTime - startTime) / RevivalTime;

                    var alpha = alphaEasing.Calculate(AlphaZero, AlphaOne, percentage);
                    spriteRenderers.ForEach(x => { x.color = new Color(x.color.r, x.color.g, x.color.b, alpha); });
                    // The clock advances by deltaTime instead of rereading Time.time. At 60 fps
                    // about 120 frames cover the 2 seconds.
                    currentTime += Time.deltaTime;
                    yield return null;
                }
                Animator.enabled = true;
            }
            // The dying pose is chosen only after the Animator is running again. DyingStart only
            // acts when IsDying is already set.
            yield return BattleYielders.WaitForEndOfFrame();
            AnimationState = State.Idle;
            SetIsDamageParameter(false);
            // 死にかけアニメ対応
            if (CharacterController.IsDyingFunc(CharacterController.Character.HitPoint, CharacterController.Character)) {
                DyingStart();
            } else {
                DyingEnd();
            }
            yield return BattleYielders.WaitForEndOfFrame();
            // completeAction runs only after one more frame wait, so by then the dying or normal
            // pose has already been chosen.
            if (completeAction != null) {
                completeAction();
            }
        }

        /// <summary>
        /// Plays death in steps separated by frame or time waits. The steps are: damage pose,
        /// optional delayHide, a 1.5 s shaking fade-out with the Animator off, hiding renderers,
        /// re-enabling the Animator, hiding the parent, the 復活 revive action, then the completes.
        /// Cancellation is checked after the waits and ends the coroutine without OnNext or
        /// OnCompleted, as does a destroyed GameObject. An exception in the fade goes to OnError.
        /// Success gives OnNext then OnCompleted, and a null observer is allowed.
        /// </summary>
        public virtual IEnumerator DiedAsync(IObserver<Unit> observer, CancellationToken cancel,
            IEnumerator[] completes = null, float delayHide = 0f) {
            // State becomes Died before the first wait, so backward coroutines that check IsDied
            // stop on their next frame.
            AnimationState = State.Died;
            // Dying and guard bools are cleared, then the damage bool set, all before the 0.2 s
            // wait.
            DyingEnd();
            GuardEnd();
            SetIsDamageParameter(true);
            yield return BattleYielders.WaitForSeconds(0.2f);
            // A delayHide of zero or less adds no wait.
            if (delayHide > 0f) {
                yield return BattleYielders.WaitForSeconds(delayHide);
            }
            // A destroyed GameObject converts to false, and then the coroutine ends without
            // notifying the observer.
            if (!CharacterGameObject) {
                yield break;
            }
            // 死体は消えるのをゾンビアニメは抑制するためアニメ自体を一旦停止
            if (Animator) {
                Animator.enabled = false;
                var startTime = Time.time;
                var currentTime = Time.time;
                // Shake moves x toward the PositionX offset while EaseInCubic takes alpha from 1
                // to 0.
                var positionEasing = EasingFunctionFactory.Create(EaseType.Shake);
                var alphaEasing = EasingFunctionFactory.Create(EaseType.EaseInCubic);
                var startPosition = CharacterGameObject.transform.parent.position;
                var spriteRenderers = CharacterGameObject.GetComponentsInChildren<SpriteRenderer>(true);
                // Runs until the local clock has advanced FadeTime. For example, with deltaTime
                // 0.05 that is 30 frames.
                while (currentTime < startTime + FadeTime) {
                    if (cancel.IsCancellationRequested) {
                        yield break;
                    }
                    // yield return cannot appear inside a try block that has a catch clause, so
                    // the per-frame wait comes after the try.
                    try {
                        var percentage = (currentTime - startTime) / FadeTime;

                        var positionX = positionEasing.Calculate(startPosition.x, PositionX, percentage);
                        var alpha = alphaEasing.Calculate(AlphaOne, AlphaZero, percentage);
                        // Where(x => x) drops renderers destroyed during the fade.
                        spriteRenderers.Where(x => x).ForEach(x => { x.color = new Color(x.color.r, x.color.g, x.color.b, alpha); });
                        var deltaTime = Time.deltaTime;
                        // Zero-delta frames, such as under a time scale of 0, still apply alpha
                        // but neither move the parent nor advance the clock, so the fade holds
                        // where it is.
                        if (!Mathf.Approximately(deltaTime, 0)) {
                            // The two-argument Vector3 sets z to 0. y is kept from the start
                            // position, and x is the start plus the eased offset.
                            CharacterGameObject.transform.parent.position =
                                new Vector3(startPosition.x + positionX, startPosition.y);
                            currentTime += deltaTime;
                        }
                    } catch (Exception ex) {
                        if (observer != null) {
                            observer.OnError(ex);
                        }
                        yield break;
                    }
                    yield return null;
                }
                yield return BattleYielders.WaitForEndOfFrame();
                if (cancel.IsCancellationRequested) {
                    yield break;
                }
                // アルファが0になる処理が動作しなかった場合なので、ここでやっておく
                if (!CharacterGameObject) {
                    yield break;
                }
                // The renderer list is fetched again with inactive children and filtered for
                // destroyed ones before alpha is forced to 0.
                CharacterGameObject
                    .GetComponentsInChildren<SpriteRenderer>(true)
                    .Where(x => x)
                    .ForEach(x => { x.color = new Color(x.color.r, x.color.g, x.color.b, AlphaZero); });
            }
            yield return BattleYielders.WaitForEndOfFrame();
            if (cancel.IsCancellationRequested) {
                yield break;
            }
            // Renderers are switched off only after alpha has reached 0.
            if (CharacterController) {
                CharacterController.OnDisableRenderer();
            }
            // 死体非表示後はゾンビ開始
            yield return BattleYielders.WaitForEndOfFrame();
            if (cancel.IsCancellationRequested) {
                yield break;
            }
            // The Animator restarts while the renderers are off, and the damage bool is cleared
            // then.
            if (Animator) {
                Animator.enabled = true;
                SetIsDamageParameter(false);
            }
            // 死体非表示の直後にゾンビが見えないように、少し待ってからゾンビ表示
            yield return BattleYielders.WaitForSeconds(0.1f);
            if (cancel.IsCancellationRequested) {
                yield break;
            }
            if (CharacterGameObject) {
                // Hides the parent, as Died() does. Revive reactivates it.
                CharacterGameObject.transform.parent.gameObject.SetActive(false);
            }

            yield return BattleYielders.WaitForEndOfFrame();
            if (cancel.IsCancellationRequested) {
                yield break;
            }
            // 不死身アイテム分の演出後に、本物の死を処理
            if (CharacterController) {
                // Renderers are switched back on while the parent is already hidden, so they stay
                // invisible until the parent is shown again.
                CharacterController.OnEnableRenderer();
            }
            // With the 復活 abnormal state, SkillReviveAction runs and the coroutine waits 2 s
            // before the completes.
            if (CharacterController.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.復活)) {
                yield return BattleYielders.WaitForEndOfFrame();
                if (cancel.IsCancellationRequested) {
                    yield break;
                }
                if (!CharacterController) {
                    yield break;
                }
                CharacterController.Character.SkillReviveAction(CharacterController);
                yield return BattleYielders.WaitForSeconds(2f);
            }
            // Completes run one at a time on BattleManager.Instance, each finishing before the
            // next starts. Cancellation is checked between them.
            if (completes != null && completes.Any()) {
                for (var i = 0; i < completes.Length; i++) {
                    if (cancel.IsCancellationRequested) {
                        yield break;
                    }
                    yield return BattleManager.Instance.StartCoroutine(completes[i]);
                }
            }
            // A null observer is allowed here; only the notifications are skipped.
            if (cancel.IsCancellationRequested || observer == null) {
                yield break;
            }
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// A boss made of parts raises the dead flag of one part; a character without parts has
        /// none, so the base does nothing.
        /// </summary>
        public virtual void Died(DeckPosition deckPosition) {
        }

        /// <summary>
        /// Death on behalf of the part at deckPosition: the part is marked dead, then the completes
        /// run one after another. The observer is left to the part, which reports its own death.
        /// </summary>
        public virtual IEnumerator DiedAsync(IObserver<Unit> observer, CancellationToken cancel,
            DeckPosition deckPosition, IEnumerator[] completes = null) {
            Died(deckPosition);
            yield return BattleYielders.WaitForSeconds(0.2f);
            // A null completes ends the coroutine right after the 0.2 s wait. Cancellation is
            // first checked only before the first complete.
            if (completes == null) {
                yield break;
            }
            for (var i = 0; i < completes.Length; i++) {
                if (cancel.IsCancellationRequested) {
                    yield break;
                }
                yield return BattleManager.Instance.StartCoroutine(completes[i]);
            }
        }

        /// <summary>
        /// Death without its animation, for a character already dead when the battle (re)starts:
        /// it is marked dead and its parent hidden, as at the end of DiedAsync.
        /// </summary>
        public virtual void Died() {
            // No fade, no waits and no observer. Animator bools keep whatever values they had.
            AnimationState = State.Died;
            CharacterGameObject.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// A boss made of parts clears the dead flag of one part; without parts there is nothing to
        /// revive.
        /// </summary>
        public virtual IEnumerator Revive(DeckPosition deckPosition, UnityAction completeAction = null) {
            // Ends on its first step without calling completeAction.
            yield break;
        }

        /// <summary>
        /// A boss made of parts sets the damage flag of one part; without parts it does nothing.
        /// </summary>
        public virtual void SetIsDamagePartParameter(DeckPosition deckPosition, bool isEnabled) {
        }

        /// <summary>
        /// Sets the dying bool when the controller reports IsDying, and the setter also requires
        /// the character to be alive. The End methods call this so the character falls back into
        /// the dying pose after an action.
        /// </summary>
        public void DyingStart() {
            // 死んでいる時は見ない
            if (CharacterController.IsDying.Value) {
                SetIsDyingParameter(true);
            }
        }

        /// <summary>
        /// Clears a dying flag set earlier even if IsDying has since become false.
        /// </summary>
        public void DyingEnd() {
            // 死んでいる時は見ない
            if (IsEnabledIsDyingParameter) {
                SetIsDyingParameter(false);
            }
        }

        /// <summary>
        /// Clears dying first, so this path never leaves the guard and dying bools both on.
        /// </summary>
        protected void GuardStart() {
            DyingEnd();
            SetIsGuardParameter(true);
        }

        /// <summary>
        /// Does not restore the dying pose. RunStart calls it before setting run, and DiedAsync
        /// calls it before death.
        /// </summary>
        protected void GuardEnd() {
            SetIsGuardParameter(false);
        }

        /// <summary>
        /// Time.time of the first RunStart since the last RunEnd, or 0 when not running.
        /// </summary>
        public float RunStartTime { get; private set; }

        public float RunSpeed;

        /// <summary>
        /// 動き
        /// </summary>
        public void RunStart() {
            // The pose currently shown is cleared before running: guard if the controller guards,
            // otherwise dying.
            if (CharacterController.IsGuard) {
                GuardEnd();
            } else {
                DyingEnd();
            }
            SetIsRunParameter(true);
            AnimationState = State.Run;
            // Example: RunStart at 3 s and again at 4 s keeps 3. RunEnd resets it to 0.
            if (Mathf.Approximately(RunStartTime, 0f)) {
                RunStartTime = Time.time;
            }
        }

        /// <summary>
        /// The reverse of RunStart. The guard or dying pose is restored from the controller's state
        /// at this call, not its state at RunStart.
        /// </summary>
        public void RunEnd() {
            SetIsRunParameter(false);
            if (CharacterController.IsGuard) {
                GuardStart();
            } else {
                DyingStart();
            }
            AnimationState = State.Idle;
            if (!Mathf.Approximately(RunStartTime, 0f)) {
                RunStartTime = 0f;
            }
        }

        /// <summary>
        /// ガード姿勢になる。
        /// ガード解除のタイミングはキャラクター側にあります
        /// </summary>
        public void Guard() {
            // Sets the guard pose but leaves AnimationState unchanged, unlike Shield, which sets
            // Guard.
            GuardStart();
        }

        /// <summary>
        ///     かばう
        /// </summary>
        /// <returns></returns>
        public IEnumerator Shield() {
            // Holds the guard pose for 0.2 s. After that it drops the pose and restores dying only
            // if the controller is not guarding by then. State goes to Guard and then Idle either
            // way.
            if (!CharacterController.IsGuard) {
                DyingEnd();
            }
            SetIsGuardParameter(true);
            AnimationState = State.Guard;
            yield return BattleYielders.WaitForSeconds(0.2f);
            // WaitForEndOfFrameで待つと被攻撃キャラクターがかばう前のキャラクターだった場合に、
            // かばう後のキャラクターがまだ存在しておらずエラーになる問題のため修正（暫定）
            if (!CharacterController.IsGuard) {
                SetIsGuardParameter(false);
                DyingStart();
            }
            AnimationState = State.Idle;
        }

        /// <summary>
        /// While guarding, only State changes to Damage; the damage bool and dying pose are
        /// untouched.
        /// </summary>
        public void DamageStart() {
            if (!CharacterController.IsGuard) {
                DyingEnd();
                SetIsDamageParameter(true);
            }
            AnimationState = State.Damage;
        }

        /// <summary>
        /// When not guarding, guard and damage bools go off and the dying pose is restored. When
        /// guarding, the bools are kept. State returns to Idle in both cases.
        /// </summary>
        public void DamageEnd() {
            if (!CharacterController.IsGuard) {
                SetIsGuardParameter(false);
                SetIsDamageParameter(false);
                DyingStart();
            }
            AnimationState = State.Idle;
        }

        /// <summary>
        /// Calling this again while attacking changes only the count, since IsAttack is already on.
        /// </summary>
        public void AttackStart(int attackCount) {
            SetCurrentAttackCountParameter(attackCount);
            SetIsAttackParameter(true);
            AnimationState = State.Attack;
        }

        public void AttackEnd() {
            SetIsAttackParameter(false);
            // The reset to DefaultAttackCount means the next AttackStart with any nonzero count is
            // written, even if it repeats the previous count.
            SetCurrentAttackCountParameter(DefaultAttackCount);
            DyingStart();
            AnimationState = State.Idle;
        }

        public void BurstAttackStart() {
            SetIsBurstAttackParameter(true);
            AnimationState = State.BurstAttack;
        }

        /// <summary>
        /// Each attack End clears its own bool, tries the dying pose and sets Idle. The attack
        /// Start methods do not clear dying first, unlike DamageStart and RunStart.
        /// </summary>
        public void BurstAttackEnd() {
            SetIsBurstAttackParameter(false);
            DyingStart();
            AnimationState = State.Idle;
        }

        public void LimitAttackStart() {
            SetIsLimitAttack1Parameter(true);
            AnimationState = State.LimitAttack;
        }

        public void LimitAttackEnd() {
            SetIsLimitAttack1Parameter(false);
            DyingStart();
            AnimationState = State.Idle;
        }

        public void SuperLimitAttackStart() {
            SetIsLimitAttack2Parameter(true);
            AnimationState = State.SuperLimitAttack;
        }

        public void SuperLimitAttackEnd() {
            SetIsLimitAttack2Parameter(false);
            DyingStart();
            AnimationState = State.Idle;
        }

        /// <summary>
        /// Lengths in seconds of the three backward shakes. Each start copies one into the matching
        /// public EndTime field.
        /// </summary>
        public readonly float DamageBackwardAnimationTime = 0.5f;
        public readonly float DamageLongBackwardAnimationTime = 2f;
        public readonly float BurstChainDamageBackwardAnimationTime = 0.5f;

        /// <summary>
        ///     毒ダメージ後方アニメーション
        /// </summary>
        public IEnumerator PoisonDamageBackward() {
            // A 0.2 second shake of up to 0.3 in x. This loop does not check IsDied, so it always
            // runs to the end; DamageEnd is skipped once death has begun.
            DamageStart();

            var startTime = Time.time;
            var currentTime = Time.time;
            // endTime minus startTime equals PoisonBackwardDurationTime, so percentage runs from 0
            // to below 1. At 0.1 s it is 0.5.
            var endTime = startTime + PoisonBackwardDurationTime;
            var easingFunction = EasingFunctionFactory.Create(EaseType.Shake);
            var startPosition = CharacterGameObject.transform.parent.position;
            while (currentTime < endTime) {
                var percentage = (currentTime - startTime) /
                                 (endTime - startTime);
                var positionX = easingFunction.Calculate(startPosition.x, PoisonBackwardPositionX, percentage);
                var deltaTime = Time.deltaTime;
                if (!Mathf.Approximately(deltaTime, 0)) {
                    CharacterGameObject.transform.parent.position =
                        new Vector3(startPosition.x + positionX, startPosition.y);
                    currentTime += deltaTime;
                }
                yield return null;
            }
            // Snaps to the controller's BasePosition, not to startPosition, so a shake that began
            // off base ends on base.
            CharacterGameObject.transform.parent.position = CharacterController.BasePosition;
            if (!IsDied) {
                DamageEnd();
            }
        }

        /// <summary>
        ///     ダメージ後方アニメーション
        /// </summary>
        public IEnumerator DamageBackward() {
            // When guarding, the guard pose is shown instead of damage, but the shake still plays.
            if (CharacterController.IsGuard) {
                GuardStart();
            } else {
                DamageStart();
            }

            var startTime = Time.time;
            var currentTime = Time.time;
            var easingFunction = EasingFunctionFactory.Create(EaseType.Shake);
            var startPosition = CharacterGameObject.transform.parent.position;

            // Published in the public field. It is reset to 0 only when the loop finishes and
            // keeps its value if the IsDied check ends the coroutine.
            DamageBackwardEndTime = startTime + DamageBackwardAnimationTime;
            while (currentTime < DamageBackwardEndTime) {
                // On death the coroutine stops where it is: the parent is not returned to
                // BasePosition and DamageEnd is not called.
                if (IsDied) {
                    yield break;
                }
                var percentage = (currentTime - startTime) / (DamageBackwardEndTime - startTime);
                var positionX = easingFunction.Calculate(startPosition.x, DamageBackwardPositionX, percentage);
                var deltaTime = Time.deltaTime;
                if (!Mathf.Approximately(deltaTime, 0)) {
                    CharacterGameObject.transform.parent.position =
                        new Vector3(startPosition.x + positionX, startPosition.y);
                    currentTime += deltaTime;
                }
                yield return null;
            }
            CharacterGameObject.transform.parent.position = CharacterController.BasePosition;
            // When guarding, the guard pose stays on after the shake.
            if (!CharacterController.IsGuard && !IsDied) {
                DamageEnd();
            }
            DamageBackwardEndTime = 0;
        }

        /// <summary>
        /// 長距離ふっとばし
        /// </summary>
        /// <returns></returns>
        public IEnumerator DamageLongBackward() {
            if (CharacterController.IsGuard) {
                GuardStart();
            } else {
                DamageStart();
            }

            var startTime = Time.time;
            var currentTime = Time.time;
            var easingFunction = EasingFunctionFactory.Create(EaseType.Shake);
            var startPosition = CharacterGameObject.transform.parent.position;

            // Same shape as DamageBackward but lasting 2 s with the same 0.5 offset. One second
            // in, percentage is 0.5.
            DamageLongBackwardEndTime = startTime + DamageLongBackwardAnimationTime;
            while (currentTime < DamageLongBackwardEndTime) {
                if (IsDied) {
                    yield break;
                }

                var percentage = (currentTime - startTime) / (DamageLongBackwardEndTime - startTime);
                var positionX = easingFunction.Calculate(startPosition.x, DamageBackwardPositionX, percentage);
                var deltaTime = Time.deltaTime;
                if (!Mathf.Approximately(deltaTime, 0)) {
                    CharacterGameObject.transform.parent.position =
                        new Vector3(startPosition.x + positionX, startPosition.y);
                    currentTime += deltaTime;
                }
                yield return null;
            }
            CharacterGameObject.transform.parent.position = CharacterController.BasePosition;
            if (!CharacterController.IsGuard && !IsDied) {
                DamageEnd();
            }
            DamageLongBackwardEndTime = 0;
        }

        public IEnumerator BurstChainDamageBackward() {
            // DamageStart only sets State while guarding. The coroutine returns to BasePosition
            // after the loop but never calls DamageEnd, so the damage bool and Damage state remain
            // until another call clears them.
            DamageStart();

            var startTime = Time.time;
            var currentTime = Time.time;
            var easingFunction = EasingFunctionFactory.Create(EaseType.Shake);
            var startPosition = CharacterGameObject.transform.parent.position;

            BurstChainDamageBackwardEndTime = startTime + BurstChainDamageBackwardAnimationTime;
            while (currentTime < BurstChainDamageBackwardEndTime) {
                if (IsDied) {
                    yield break;
                }

                var percentage = (currentTime - startTime) / (BurstChainDamageBackwardEndTime - startTime);
                var positionX = easingFunction.Calculate(startPosition.x, DamageBackwardPositionX, percentage);
                var deltaTime = Time.deltaTime;
                if (!Mathf.Approximately(deltaTime, 0)) {
                    CharacterGameObject.transform.parent.position =
                        new Vector3(startPosition.x + positionX, startPosition.y);
                    currentTime += deltaTime;
                }
                yield return null;
            }
            CharacterGameObject.transform.parent.position = CharacterController.BasePosition;
            BurstChainDamageBackwardEndTime = 0;
        }
    }
}
