/*
 * Arena battle result motion. On a loss it passes two coroutines to StartCoroutineContinue: the
 * heart absorb, then a 2.5-second wait that shows the Lose object. LoseAction holds a request that
 * posts a BattleStatus.敗北 result through the quest's arena result path. The win completion action
 * is null, and the arena win result is posted from ArenaQuest.OnAnimationEnd.
 */
using System.Collections;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Arena;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Battle.BattleCore.Arena
{
    public class ArenaBattleResultMotion : BattleResultMotion
    {
        public ArenaBattleResultMotion(BattleResultCutInController battleResultCutInController) : base(
            battleResultCutInController)
        {
        }
        
        public override void ExecuteLose()
        {
            // The parameter is built only when LoseAction runs, so it reflects the players' and
            // enemies' state at that moment rather than when ExecuteLose was called.
            LoseAction = () =>
            {
                var parameter = SingletonMonoBehaviour<BattleManager>.Instance.Quest.CreateArenaResultParameter(BattleConstBase.BattleStatus.敗北);
                SingletonMonoBehaviour<BattleManager>.Instance.Quest.OnLoadArenaResult(parameter);
            };

            BattleResultCutInController.StartCoroutineContinue(new IEnumerator[]
            {
                BattleManager.Heart.OnAbsorbeHeart(),
                BattleResultCutInController.WaitCoroutine(new WaitForSeconds(2.5f), () =>
                {
                    Lose.gameObject.SetActive(true);
                })
            });
        }

        protected override System.Action WinCompleteAction => null;
    }
}
