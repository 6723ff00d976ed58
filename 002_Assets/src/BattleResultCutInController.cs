/*
 * Waits frame by frame until the battle manager has a battle, then creates a result motion through
 * the battle activator and registers this controller on the manager. It then reacts to battle
 * status changes by playing the matching win or lose motion.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;

/// <summary>
/// Plays the win or lose cut-in once the battle's status turns to a result.
/// </summary>
public class BattleResultCutInController : MonoBehaviour
{
    public BattleResultMotion BattleResultMotion { get; private set; }

    private IEnumerator Start()
    {
        var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        // バトルの準備ができるまで待つ
        while (battleManager.Battle == null)
        {
            yield return null;
        }

        // The motion is created and initialized before subscribing, because the status handler
        // calls it.
        BattleResultMotion = (BattleResultMotion)battleManager.BattleActivator.CreateInstance(BattleActivator.InstanceType.BattleResultMotion, this);
        BattleResultMotion.Initialize();
        battleManager.BattleResultCutInController = this;

        battleManager.Battle.BattleStatus.Subscribe(status =>
            {
                // Statuses other than win and lose are ignored.
                switch (status)
                {
                    case BattleConstBase.BattleStatus.勝利:
                        BattleResultMotion.ExecuteWin();
                        break;
                    case BattleConstBase.BattleStatus.敗北:
                        BattleResultMotion.ExecuteLose();
                        break;
                }
            }).AddTo(this);
    }
}
