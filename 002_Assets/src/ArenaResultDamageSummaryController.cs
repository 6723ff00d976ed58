/*
 * Fills the player and enemy sides of the arena result's damage summary with one prefab per deck
 * position, all scaled against the single highest total damage across both sides. For each entry
 * it queues a deferred slide animation and a deferred count-up into AnimationRoutines, which this
 * class never subscribes to itself; the next button hands control to ArenaResultManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ArenaResultDamageSummaryController : MonoBehaviour
{
    public GameObject DamageSummaryPrefab;
    public Button SelfNextButton;
    public Transform ParentPlayerObject;
    public Transform ParentEnemyObject;

    /// <summary>
    /// Two entries per deck position, slide then count-up; FromCoroutine defers each coroutine
    /// until subscription, and the list is never cleared here.
    /// </summary>
    public readonly List<IObservable<Unit>> AnimationRoutines = new List<IObservable<Unit>>();

    // Use this for initialization
    private void Start()
    {
        SelfNextButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<ArenaResultManager>.Instance.OnClickDamageSummaryNextButton());
    }

    public void CreateDamageSummary(Dictionary<Burst.Shared.Common.AppCode.DeckPosition, DamagePointSummaryDto> playerDamages, Dictionary<Burst.Shared.Common.AppCode.DeckPosition, DamagePointSummaryDto> enemyDamages)
    {
        // ダメージの最高値を算出しておく
        var playerMaxDamage = playerDamages.Max(x => x.Value.TotalDamagePoint);
        // Both dictionaries must be non-empty, since Max throws on an empty sequence.
        var enemyMaxDamage = enemyDamages.Max(x => x.Value.TotalDamagePoint);
        // One shared maximum keeps both sides on a single scale: player 800 and enemy 1200 give
        // 1200 for every bar.
        var maxDamage = playerMaxDamage <= enemyMaxDamage ? enemyMaxDamage : playerMaxDamage;

        CreateDamageSummary(Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player, maxDamage, playerDamages);
        CreateDamageSummary(Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Enemy, maxDamage, enemyDamages);
    }

    private void CreateDamageSummary(Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType playerType, int maxDamage, Dictionary<Burst.Shared.Common.AppCode.DeckPosition, DamagePointSummaryDto> damages)
    {
        var parent = playerType == Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player ? ParentPlayerObject : ParentEnemyObject;

        foreach (var position in damages.Keys)
        {
            var prefab = Instantiate(DamageSummaryPrefab);
            // Passing false keeps the prefab's local layout under the parent instead of its world
            // position.
            prefab.transform.SetParent(parent, false);

            var prefabController = prefab.GetComponent<QuestResultDamageSummaryPrefabController>();
            var damagePointSummary = damages[position];

            prefabController.SetData(maxDamage, playerType, damagePointSummary);

            AnimationRoutines
                .Add(
                    Observable.FromCoroutine<Unit>((observer, cancel) =>
                        prefabController.OnSlideAsync(observer, cancel, damagePointSummary.TotalDamagePoint)));
            AnimationRoutines
                .Add(
                    Observable.FromCoroutine<Unit>((observer, cancel) =>
                        prefabController.OnIncrementAsync(observer, cancel, damagePointSummary.TotalDamagePoint)));
        }
    }
}
