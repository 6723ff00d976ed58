/*
 * Ends a first-round battle by absorbing hearts, closing the battle UI and asking the quest to
 * load its result. The victory step only plays the victory theme and shows the victory images.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstQuestResultMotion : QuestResultMotion
    {
        public override IEnumerator AnimationStart()
        {
            IsExecuteAnimation = true;

            // Heart absorption must finish before the UI ends and the result is requested.
            yield return BattleManager.StartCoroutine(BattleManager.Heart.OnAbsorbeHeart());
            SingletonMonoBehaviour<UIRootManager>.Instance.OnBattleEnd();

            var parameter = BattleManager.Quest.CreateQuestResultParameter();
            BattleManager.Quest.OnLoadResult(parameter);
        }

        public override void ExecuteVictoryAnimation()
        {
            BgmController.Play(BGM.バトル勝利のテーマ);
            
            if (QuestResultController.VictoryRear) QuestResultController.VictoryRear.SetActive(true);
            if (QuestResultController.VictoryFont) QuestResultController.VictoryFont.SetActive(true);
        }
    }
}
