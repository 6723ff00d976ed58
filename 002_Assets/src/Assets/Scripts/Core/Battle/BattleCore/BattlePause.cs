/*
 * Freezes the battle while the app is suspended and unfreezes it on the next tap. Initialize wires
 * both subscriptions to the pause controller's lifetime. Pause and Resume flip IsActivating, show
 * or hide the overlay, and set Time.timeScale to 0 or 1.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class BattlePause
    {
        protected readonly UIPauseController UiPauseController;

        public BattlePause(UIPauseController controller)
        {
            UiPauseController = controller;
            ChangeEnabled(false);
        }

        /// <summary>
        /// The base version always returns true.
        /// </summary>
        public virtual bool CaneExecute
        {
            get { return true; }
        }
        public bool IsActivating { get; protected set; }

        /// <summary>
        /// アプリが中断されたら一時停止し、画面がタップされたら再開する
        /// </summary>
        public virtual void Initialize()
        {
            // The IsActivating guard keeps a repeated suspend event from entering Pause again
            // while already paused.
            UiPauseController.OnApplicationPauseAsObservable()
                .Where(isPause => isPause && !IsActivating)
                .Subscribe(_ => Pause())
                .AddTo(UiPauseController);

            // This is polled every frame. Update keeps running while Time.timeScale is 0, so this
            // poll is what ends the pause.
            Observable.EveryUpdate()
                .Where(_ => IsActivating && Input.GetMouseButtonDown(0))
                .Subscribe(_ => Resume())
                .AddTo(UiPauseController);
        }

        private void Pause()
        {
            IsActivating = true;
            // Unity's bool conversion is false once the controller has been destroyed, so the
            // overlay is skipped but the time scale still changes.
            if (UiPauseController)
            {
                ChangeEnabled(true);
            }
            Time.timeScale = 0;
        }

        private void Resume()
        {
            IsActivating = false;
            if (UiPauseController)
            {
                ChangeEnabled(false);
            }
            Time.timeScale = 1;
        }

        private void ChangeEnabled(bool isEnabled)
        {
            UiPauseController.BackGround.SetActive(isEnabled);
			UiPauseController.Text.gameObject.SetActive(isEnabled);
        }
    }
}
