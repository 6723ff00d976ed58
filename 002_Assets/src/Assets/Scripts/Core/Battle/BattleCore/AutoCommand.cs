/*
 * Runs auto-battle: while IsActivating is on, each frame of a ready player turn fires every
 * remaining player attack through the UI command motions and, if the burst setting is on and the
 * gauge allows it, starts one player's burst attack. The burst setting starts from a stored
 * PlayerPrefs integer and follows the settings toggles. While auto is on, the screen is kept
 * awake. The earlier sleep timeout comes back when auto turns off or the stream ends.
 * ChangeActivating does nothing until CanClick is set true.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class AutoCommand
    {
        private readonly BattleManager _battleManager;
        private readonly UIAutoController _autoController;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        public readonly IReactiveProperty<bool> IsActivatingBurstAttack;
        /// <summary>
        /// Holds the screen sleep timeout that was in effect before auto turned on, so it can be
        /// put back afterwards.
        /// </summary>
        private int _sleepTimeout;
        public readonly IReactiveProperty<bool> IsActivating;

        /// <summary>
        /// Builds only the two properties: there is no battle manager, controller or per-frame
        /// subscription, so nothing is fired automatically.
        /// </summary>
        public AutoCommand()
        {
            IsActivating = new ReactiveProperty<bool>(false);
            // PlayerPrefs.GetInt returns 0 for a missing key, so the burst setting is off unless a
            // value of 1 or more was stored.
            IsActivatingBurstAttack = new ReactiveProperty<bool>(PlayerPrefs.GetInt("G62%Z_v8U*dFu") >= 1);
            CanClick = false;
        }

        public AutoCommand(UIAutoController autoController)
        {
            _battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            _autoController = autoController;

            IsActivating = new ReactiveProperty<bool>(false);
            IsActivatingBurstAttack = new ReactiveProperty<bool>(PlayerPrefs.GetInt("G62%Z_v8U*dFu") >= 1);

            // Every Toggle under the burst group, inactive ones included, writes its own value
            // into the burst setting when switched on, so the group works as a selector.
            SingletonMonoBehaviour<UIRootManager>.Instance.UiSettings.BurstAttackToggleGroup.GetComponentsInChildren<Toggle>(true).ForEach(toggle =>
                toggle.OnValueChangedAsObservable().Subscribe(isOn =>
                {
                    // Skips the write when the toggle is off or already matches, so subscribers of the
                    // reactive property are not notified again for the same value.
                    if (!isOn || IsActivatingBurstAttack.Value == toggle.GetValue().ToBool()) return;
                    IsActivatingBurstAttack.Value = toggle.GetValue().ToBool();
                }));

            // Captured here as well so the error and completion handlers have a value to restore
            // even if auto was never switched on.
            _sleepTimeout = Screen.sleepTimeout;

            // With DistinctUntilChanged, a repeated true cannot overwrite the saved timeout with
            // NeverSleep, which would lose the original value.
            IsActivating
                .DistinctUntilChanged()
                .TakeUntilDestroy(_autoController)
                .Subscribe(
                    isActivating =>
                    {
                        if (isActivating)
                        {
                            _sleepTimeout = Screen.sleepTimeout;
                            Screen.sleepTimeout = SleepTimeout.NeverSleep;
                        }
                        else
                        {
                            Screen.sleepTimeout = _sleepTimeout;
                        }
                    }, ex => Screen.sleepTimeout = _sleepTimeout, () => Screen.sleepTimeout = _sleepTimeout);

            Initialize();
        }

        public bool CanClick { get; set; }

        public virtual bool CanExecute => true;

        private void Initialize()
        {
            // Auto always starts off. The button is shown only when CanExecute is true, which
            // subclasses may override.
            IsActivating.Value = false;
            _autoController.gameObject.SetActive(CanExecute);

            // While auto is on, every player's remaining attacks are fired on the player's turn,
            // and a burst attack too when that setting is on and the gauge allows it.
            Observable.EveryUpdate()
                .Where(_ => IsActivating.Value && _battleManager.IsReady && _battleManager.Turn.IsPlayer.Value)
                .TakeUntilDestroy(_autoController)
                .Subscribe(_ =>
                {
                    ExecuteAttack();
                    if (IsActivatingBurstAttack.Value && _battleManager.BurstAttackState.CanExecute.Value)
                    {
                        ExecuteBurstAttack();
                    }
                })
                .AddTo(_disposables);
        }

        /// <summary>
        /// オートの切り替え
        /// </summary>
        public virtual void ChangeActivating()
        {
            if (!CanClick)
            {
                return;
            }

            IsActivating.Value = !IsActivating.Value;
            _autoController.ChangeSprite(IsActivating.Value);
        }

        private void ExecuteAttack()
        {
            // No attacks are fired while the turn is changing.
            if (_battleManager.Turn.IsChanging.Value)
            {
                return;
            }

            // UI command controllers are matched to players by deck position, so only players
            // whose attack can execute are driven.
            var deckPositions = _battleManager
                .Players
                .Where(x => x.Attack.CanExecute)
                .Select(x => x.Character.DeckPosition)
                .ToArray();

            var uiCommandControllers = SingletonMonoBehaviour<UIRootManager>
                .Instance
                .GetUiCommandControllers(x => deckPositions.Contains(x.DeckPosition))
                .ToArray();

            for (var i = 0; i < uiCommandControllers.Length; i++)
            {
                // RestCount is read once before the loop; for example, 3 remaining attacks means
                // ExecuteAttack is called 3 times on that motion.
                var attackCount = uiCommandControllers[i].CharacterController.Attack.RestCount.Value;

                for (var j = 0; j < attackCount; j++)
                {
                    uiCommandControllers[i].UiCommandMotion.ExecuteAttack();
                }
            }
        }

        private void ExecuteBurstAttack()
        {
            // Every eligible player gets the same weight of 1, and the first key sampled becomes
            // the attacker.
            var iBurstAttackTargets = _battleManager
                .Players
                .Where(x => x.BurstAttack != null && x.BurstAttack.CanExecute)
                .ToDictionary(x => x, y => 1);

            if (!iBurstAttackTargets.Any())
            {
                return;
            }

            var attacker = iBurstAttackTargets.WeightedSample(x => x.Value).First().Key;

            // Only a successful PrepareExecute flags the matching UI controller and records the
            // burst position. First throws if no controller has that deck position.
            if (attacker.BurstAttack.PrepareExecute(false))
            {
                var uiCommandController = SingletonMonoBehaviour<UIRootManager>.Instance.CommandControllers.First(x => x.DeckPosition == attacker.Character.DeckPosition);
                uiCommandController.IsExecutingBurst = true;
                SingletonMonoBehaviour<UIRootManager>.Instance.BurstAtkPostion = attacker.Character.DeckPosition;
            }
        }

        public void SetActiveBurstAttack(bool value)
        {
            // Unlike the toggle handler, this writes the value without checking whether it already
            // matches.
            IsActivatingBurstAttack.Value = value;
        }
    }
}
