/*
 * Plays the victory sequence after a quest battle. AnimationStart runs as a coroutine: it marks
 * the animation as running, waits for BattleManager's heart-absorb coroutine, then starts the
 * victory music and objects and tells the UI root the battle ended. AnimationEnd passes control to
 * the current Quest's OnAnimationEnd, which sends the result request.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class QuestResultMotion
    {
        protected readonly QuestResultController QuestResultController;
        protected readonly BattleManager BattleManager;

        public QuestResultMotion()
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            QuestResultController = SingletonMonoBehaviour<QuestResultController>.Instance;
        }

        public bool IsExecuteAnimation
        {
            get; protected set;
        }

        /// <summary>
        /// 演出開始
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator AnimationStart()
        {
            // Set before the first yield and never cleared in this class, so it reads true from
            // the first frame on.
            IsExecuteAnimation = true;

            yield return BattleManager.StartCoroutine(BattleManager.Heart.OnAbsorbeHeart());

            ExecuteVictoryAnimation();

            SingletonMonoBehaviour<UIRootManager>.Instance.OnBattleEnd();
        }

        /// <summary>
        /// 勝利モーション演出開始
        /// </summary>
        public virtual void ExecuteVictoryAnimation()
        {
            BgmController.Play(BGM.バトル勝利のテーマ);
            // Either victory object may be unassigned; each one is shown only when present.
            if (QuestResultController.VictoryRear)
            {
                QuestResultController.VictoryRear.SetActive(true);
            }
            if (QuestResultController.VictoryFont)
            {
                QuestResultController.VictoryFont.SetActive(true);
            }
        }

        /// <summary>
        /// 演出終了．Quest.OnAnimationEndに移管．
        /// </summary>
        public void AnimationEnd()
        {
            SingletonMonoBehaviour<BattleManager>.Instance.Quest.OnAnimationEnd();
        }
    }
}
