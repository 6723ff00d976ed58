/*
 * Raid result sequence: marks the animation as running, waits for the heart-absorb coroutine, ends
 * the battle UI, then asks the quest to load the result. The victory BGM and banners come
 * separately through ExecuteVictoryAnimation.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.EnumValues;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public class RaidQuestResultMotion : QuestResultMotion
    {
        public override IEnumerator AnimationStart()
        {
            IsExecuteAnimation = true;

            yield return BattleManager.StartCoroutine(BattleManager.Heart.OnAbsorbeHeart());

            SingletonMonoBehaviour<UIRootManager>.Instance.OnBattleEnd();
            var parameter = BattleManager.Quest.CreateQuestResultParameter();
            BattleManager.Quest.OnLoadResult(parameter);
        }

        public override void ExecuteVictoryAnimation()
        {
            BgmController.Play(BGM.バトル勝利のテーマ);
            // Each banner is turned on only when its reference is set.
            if (QuestResultController.VictoryRear) QuestResultController.VictoryRear.SetActive(true);
            if (QuestResultController.VictoryFont) QuestResultController.VictoryFont.SetActive(true);
        }
    }
}
