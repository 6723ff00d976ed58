/*
 * Orders the boss and player controllers into numbered middle-ground sorting layers by vertical
 * position. Initialize waits for the first PlayerTypeObservable value seen while
 * BattleManager.IsReady is true, then applies the order once with isForced set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstBattleSortingLayer : BattleSortingLayer
    {
        public override IEnumerator Initialize()
        {
            // BattleManagerが作成完了するまで止めておく
            yield return BattleManager.PlayerTypeObservable.First(x => BattleManager.IsReady).ToYieldInstruction();

            SetCharacterSortingLayer(true);
            yield return null;
        }

        public override void SetCharacterSortingLayer(bool isForced = false)
        {

            // On the player turn the boss is fixed at layer 0 and players follow from 1 by
            // descending parent y, so players at y 2.0 and 0.5 get layers 1 and 2.
            if (BattleManager.Turn.IsPlayer.Value)
            {
                SetSortingLayerName(
                     BattleManager.Battle.EntityBossController, string.Format(MiddleGroundLayerNameFormat, 0), isForced); // レイヤー名を更新

                var players = BattleManager.Players.OrderByDescending(x => x.transform.parent.position.y).ToArray();
                for (var index = 0; index < players.Length; index++)
                {
                    var playerNum = index + 1;
                    var sortingLayerName = string.Format(MiddleGroundLayerNameFormat, playerNum);
                    SetSortingLayerName(players[index], sortingLayerName, isForced); // 設定したレイヤー名を保存
                }
            }
            else
            {
                var sortTarget = BattleManager.Players.ToDictionary(x => x, y => y.transform.parent.position.y);
                // On the enemy turn the boss is sorted among the players at the Position5
                // player-side y plus 0.1. If that y is 1.0, the boss key is 1.1, and players at
                // 2.0 and 0.5 give layers 0, 1 (boss) and 2.
                sortTarget.Add(BattleManager.Battle.EntityBossController, BattleConst.PlayerSidePositions[DeckPosition.Position5].y + 0.1f);
                var sortedTarget = sortTarget.OrderByDescending(x => x.Value).Select(x => x.Key).ToArray();
                for (var index = 0; index < sortedTarget.Length; index++)
                {
                    var sortingLayerName = string.Format(MiddleGroundLayerNameFormat, index);
                    SetSortingLayerName(sortedTarget[index], sortingLayerName, isForced);
                }
            }

            IsResetSortingLayer = false;
        }
    }
}
