using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Battle.BattleCore;
using Burst.Shared.Dto.Battle.Const;
using Elephant;
using UnityEngine;

/// <summary>
/// Plays the win or lose cut-in once a battle result message arrives.
/// </summary>
public class BattleResultCutInController : MonoBehaviour
{
    public BattleResultMotion BattleResultMotion { get; private set; }

    private IEnumerator Start()
    {
        Services.WaitForMessage<BattleConstBase.BattleStatus>(
            (int)BattleController.Result.Result, status =>
            {
                // Statuses other than the two below are ignored, so no cut-in plays for them.
                switch (status)
                {
                    case BattleConstBase.BattleStatus.端末側で勝利した:
                        BattleResultMotion.ExecuteWin();
                        break;
                    case BattleConstBase.BattleStatus.端末側で敗北した:
                        BattleResultMotion.ExecuteLose();
                        break;
                }
            });
        // Only registers the wait; the callback runs later when the message comes.
        yield break;
    }
}
