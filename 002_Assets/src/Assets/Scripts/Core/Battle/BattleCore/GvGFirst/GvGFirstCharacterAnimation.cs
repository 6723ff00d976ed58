/*
 * Funnels the animation of a multi-part enemy into one animator owned by the entity boss. Every
 * enemy controller that is not the battle's EntityBossController counts as a part. A part's
 * damage, death and revive calls are redirected to the boss's CharacterAnimation with the part's
 * deck position, and the boss turns a per-position Animator bool on or off. Two dictionaries
 * remember the last value written for each position, so SetBool runs only on a real change.
 * Players, and the boss when acting for itself, fall through to the base CharacterAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstCharacterAnimation : CharacterAnimation
    {
        private readonly BattleManager _battleManager;

        private readonly bool _isPart;
        private readonly bool _isEntityBoss;

        public GvGFirstCharacterAnimation(AbstractCharacterController characterController) : base(characterController)
        {
            // Reads the boss from BattleManager during construction, so EntityBossController must
            // already be set; both flags stay fixed for the object's lifetime.
            _isPart = characterController.PlayerType == BattleConstBase.PlayerType.Enemy && !characterController.Equals(SingletonMonoBehaviour<BattleManager>.Instance.Battle.EntityBossController);
            _isEntityBoss = characterController.Equals(SingletonMonoBehaviour<BattleManager>.Instance.Battle.EntityBossController);

            _battleManager = SingletonMonoBehaviour<BattleManager>.Instance;

            // Only Position1 to Position5 are keys, so indexing these caches with any other deck
            // position throws KeyNotFoundException. All start false, so the first request to
            // enable a position reaches the Animator.
            IsEnabledIsDamageParameters = new Dictionary<DeckPosition, bool>()
            {
                {DeckPosition.Position1, false},
                {DeckPosition.Position2, false},
                {DeckPosition.Position3, false},
                {DeckPosition.Position4, false},
                {DeckPosition.Position5, false},
            };

            IsEnabledIsDeadParameters = new Dictionary<DeckPosition, bool>()
            {
                {DeckPosition.Position1, false},
                {DeckPosition.Position2, false},
                {DeckPosition.Position3, false},
                {DeckPosition.Position4, false},
                {DeckPosition.Position5, false},
            };
        }

        /// <summary>
        /// Positions outside Position1 to Position5 fall back to the plain IsDamage parameter.
        /// </summary>
        protected AnimatorParameter GetIsDamageParameter(DeckPosition deckPosition)
        {
            switch (deckPosition)
            {
                case DeckPosition.Position1:
                    return AnimatorParameter.IsDamagePart1;
                case DeckPosition.Position2:
                    return AnimatorParameter.IsDamagePart2;
                case DeckPosition.Position3:
                    return AnimatorParameter.IsDamagePart3;
                case DeckPosition.Position4:
                    return AnimatorParameter.IsDamagePart4;
                case DeckPosition.Position5:
                    return AnimatorParameter.IsDamagePart5;
            }

            return AnimatorParameter.IsDamage;
        }

        /// <summary>
        /// Same mapping for the dead flags; a position outside the five also returns
        /// AnimatorParameter.IsDamage.
        /// </summary>
        protected AnimatorParameter GetIsDeadParameter(DeckPosition deckPosition)
        {
            switch (deckPosition)
            {
                case DeckPosition.Position1:
                    return AnimatorParameter.IsDeadPart1;
                case DeckPosition.Position2:
                    return AnimatorParameter.IsDeadPart2;
                case DeckPosition.Position3:
                    return AnimatorParameter.IsDeadPart3;
                case DeckPosition.Position4:
                    return AnimatorParameter.IsDeadPart4;
                case DeckPosition.Position5:
                    return AnimatorParameter.IsDeadPart5;
            }

            return AnimatorParameter.IsDamage;
        }

        protected Dictionary<DeckPosition, bool> IsEnabledIsDamageParameters { get; set; }

        /// <summary>
        /// Acts only on the boss instance and only while its GameObject is active in the hierarchy;
        /// calls made while inactive are dropped and leave the cache unchanged. The cache is
        /// updated even when no Animator exists, so a later call with the same value is ignored.
        /// Example: true, true, false for Position2 writes IsDamagePart2 true once and then false
        /// once.
        /// </summary>
        public override void SetIsDamagePartParameter(DeckPosition deckPosition, bool isEnabled)
        {
            if (!_isEntityBoss) return;
            if (!CharacterGameObject.activeInHierarchy) return;
            if (isEnabled && !IsEnabledIsDamageParameters[deckPosition])
            {
                if (Animator)
                {
                    Animator.SetBool(ParameterStrings[GetIsDamageParameter(deckPosition)], true);
                }
                IsEnabledIsDamageParameters[deckPosition] = true;
            }
            else if (!isEnabled && IsEnabledIsDamageParameters[deckPosition])
            {
                if (Animator)
                {
                    Animator.SetBool(ParameterStrings[GetIsDamageParameter(deckPosition)], false);
                }
                IsEnabledIsDamageParameters[deckPosition] = false;
            }
        }

        private Dictionary<DeckPosition, bool> IsEnabledIsDeadParameters { get; set; }

        /// <summary>
        /// Private twin of SetIsDamagePartParameter with the same boss-only, active-only and
        /// change-only rules, driven by Died(DeckPosition) and Revive(DeckPosition).
        /// </summary>
        private void SetIsDeadPartParameter(DeckPosition deckPosition, bool isEnabled)
        {
            if (!_isEntityBoss) return;
            if (!CharacterGameObject.activeInHierarchy) return;
            if (isEnabled && !IsEnabledIsDeadParameters[deckPosition])
            {
                if (Animator)
                {
                    Animator.SetBool(ParameterStrings[GetIsDeadParameter(deckPosition)], true);
                }
                IsEnabledIsDeadParameters[deckPosition] = true;
            }
            else if (!isEnabled && IsEnabledIsDeadParameters[deckPosition])
            {
                if (Animator)
                {
                    Animator.SetBool(ParameterStrings[GetIsDeadParameter(deckPosition)], false);
                }
                IsEnabledIsDeadParameters[deckPosition] = false;
            }
        }

        protected override void SetIsDamageParameter(bool isEnabled)
        {
            if (_isPart)
            {
                // A part never touches its own animator here; the boss receives the part's deck
                // position instead.
                _battleManager.Battle.EntityBossController.CharacterAnimation.SetIsDamagePartParameter(CharacterController.Character.DeckPosition, isEnabled);
            }
            else
            {
                base.SetIsDamageParameter(isEnabled);
            }
        }

        public override IEnumerator Revive(UnityAction completeAction = null)
        {
            if (_isPart)
            {
                // Waits for the boss to clear this part's dead flag, then marks the part itself
                // Idle.
                yield return _battleManager.StartCoroutine(_battleManager.Battle.EntityBossController.CharacterAnimation.Revive(CharacterController.Character.DeckPosition, completeAction));
                AnimationState = State.Idle;
            }
            else
            {
                yield return _battleManager.StartCoroutine(base.Revive(completeAction));
            }
        }

        public override IEnumerator Revive(DeckPosition deckPosition, UnityAction completeAction = null)
        {

            // On anything other than the boss the coroutine ends at once and completeAction is
            // never invoked.
            if (!_isEntityBoss) yield break;
            SetIsDeadPartParameter(deckPosition, false);
            // The callback runs one frame after the flag is cleared.
            yield return BattleYielders.WaitForEndOfFrame();
            if (completeAction != null) completeAction();
        }

        public override IEnumerator DiedAsync(
            IObserver<Unit> observer, CancellationToken cancel, IEnumerator[] completes = null, float delayHide = 0f)
        {
            // State is set to Died before either branch, so it already reads Died while the death
            // animation is still running.
            AnimationState = State.Died;
            if (_isPart)
            {
                // delayHide is not passed on for parts; the boss overload receives the deck
                // position instead.
                yield return
                    _battleManager.StartCoroutine(
                        _battleManager.Battle.EntityBossController.CharacterAnimation.DiedAsync(observer, cancel,
                            CharacterController.Character.DeckPosition, completes));
            }
            else
            {
                yield return _battleManager.StartCoroutine(base.DiedAsync(observer, cancel, completes, delayHide));
            }

            // A cancelled run ends here, so the observer gets neither OnNext nor OnCompleted.
            if (cancel.IsCancellationRequested) yield break;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        public override void Died()
        {
            AnimationState = State.Died;
            // Hides the parent object that holds this character, then flags the matching position
            // dead on the boss.
            CharacterGameObject.transform.parent.gameObject.SetActive(false);
            _battleManager.Battle.EntityBossController.CharacterAnimation.Died(CharacterController.Character.DeckPosition);
        }

        public override void Died(DeckPosition deckPosition)
        {
            // Clears the damage flag before raising the dead flag so the two are not both on for
            // the same position.
            SetIsDamagePartParameter(deckPosition, false);
            SetIsDeadPartParameter(deckPosition, true);
        }
    }
}
