/*
 * Runs the second-round result screen's animations when its manager asks for them.
 * CreateDamageSummary builds one damage row per deck position for each side and queues a slide
 * observable and a count-up observable for each row in AnimationRoutines, without starting them.
 * StartHolyAnimation and StartBonusAnimation count text fields from zero to a target in parallel.
 * The button leaves the screen by destroying the round's data holder and loading the next scenes.
 */
using Assets.Scripts.EnumValues;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;

public class UIGvGSecondRoundResultController : MonoBehaviour
{
    /// <summary>
    /// Observable.FromCoroutine defers each coroutine until subscription, so these routines run
    /// only when a caller subscribes. The list is never cleared here, so a second
    /// CreateDamageSummary call adds to it.
    /// </summary>
    public readonly List<IObservable<Unit>> AnimationRoutines = new List<IObservable<Unit>>();

    private const float AnimationTime = 0.5f;

    public GameObject DamageSummaryPrefab;

    public Button SelfButton;

    public Transform ParentPlayerObject;

    public Transform ParentEnemyObject;

    public Text PlayerHolyPoint;

    public Text EnemyHolyPoint;

    public Text PlayerBonusPoint;

    public Text EnemyBonusPoint;

    private void Start()
    {
        SelfButton.OnClickResistOverlapAction(() =>
        {
            if (SingletonMonoBehaviour<GvGSecondRoundResultDataHolder>.Instance)
                Destroy(SingletonMonoBehaviour<GvGSecondRoundResultDataHolder>.Instance.gameObject);
            
            // Loads GvGSecondRoundScene with a 0f argument and passes a callback that loads
            // GvGTopScene. The home BGM is started right after the call, without waiting on either
            // load.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGSecondRoundScene", 0f, () =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
            });
            
            BgmController.Play(BGM.聖戦ホームテーマ, 0.0f);
        }, 2f);
    }

    public void CreateDamageSummary(Dictionary<DeckPosition, DamagePointSummaryDto> playerDamages, Dictionary<DeckPosition, DamagePointSummaryDto> enemyDamages)
    {
        // Both sides share one scale: with a player maximum of 1200 and an enemy maximum of 800,
        // every row on both sides gets 1200. Max throws on an empty dictionary, so each side needs
        // at least one position.
        var maxPlayerDamage = playerDamages.Max(x => x.Value.TotalDamagePoint);
        var maxEnemyDamage = enemyDamages.Max(x => x.Value.TotalDamagePoint);
        var maxDamage = maxPlayerDamage > maxEnemyDamage ? maxPlayerDamage : maxEnemyDamage;
        CreateDamageSummary(BattleConstBase.PlayerType.Player, maxDamage, playerDamages);
        CreateDamageSummary(BattleConstBase.PlayerType.Enemy, maxDamage, enemyDamages);
    }

    private void CreateDamageSummary(BattleConstBase.PlayerType playerType, int maxDamage, Dictionary<DeckPosition, DamagePointSummaryDto> damages)
    {
        var parentObject = playerType == BattleConstBase.PlayerType.Player ? ParentPlayerObject : ParentEnemyObject;

        foreach (var position in damages.Keys)
        {
            var damageSummaryPrefabController = Instantiate(DamageSummaryPrefab);
            damageSummaryPrefabController.transform.SetParent(parentObject, false);
            var prefabController = damageSummaryPrefabController.GetComponent<QuestResultDamageSummaryPrefabController>();
            var damagePointSummary = damages[position];
            
            prefabController.SetData(maxDamage, playerType, damagePointSummary);
            
            AnimationRoutines.Add(Observable.FromCoroutine<Unit>((observer, cancel) =>
                prefabController.OnSlideAsync(observer, cancel, damagePointSummary.TotalDamagePoint)));

            AnimationRoutines.Add(Observable.FromCoroutine<Unit>((observer, cancel) =>
                prefabController.OnIncrementAsync(observer, cancel, damagePointSummary.TotalDamagePoint)));
        }
    }

    public IEnumerator StartHolyAnimation(int playerPoint, int enemyPoint)
    {
        yield return this.StartCoroutineParallel(new[]
        {
            IncrementDecrementHolyPoint(PlayerHolyPoint, playerPoint),
            IncrementDecrementHolyPoint(EnemyHolyPoint, enemyPoint)
        });
    }
    
    public IEnumerator StartBonusAnimation(int bonusPoint)
    {
        // A zero bonus leaves both bonus texts untouched. Otherwise the player counts to +bonus
        // and the enemy to its negation, so a bonus of 300 shows +300 and -300, and a negative
        // bonus reverses the signs.
        if (bonusPoint == 0)
            yield break;
        
        yield return this.StartCoroutineParallel(new[]
        {
            IncrementDecrementHolyPoint(PlayerBonusPoint, bonusPoint),
            IncrementDecrementHolyPoint(EnemyBonusPoint, -bonusPoint)
        });
    }

    private IEnumerator IncrementDecrementHolyPoint(Text textObject, int toValue)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);

        while (currentTime < (startTime + AnimationTime))
        {
            var percentage = (currentTime - startTime) / AnimationTime;
            var value = (int)easingFunction.Calculate(0, toValue, percentage);
            // These custom formats print nothing for zero, which is why zero is written as an
            // explicit "0". 1234 shows as +1,234, and -1234 shows as -1,234 through the default
            // minus sign. The int cast truncates toward zero.
            textObject.text = value == 0 ? "0" : value.ToString(value > 0 ? "+##,###" : "##,###");
            currentTime += Time.deltaTime;
            yield return null;
        }
        // Writes the exact target because the loop ends at a percentage below 1.
        textObject.text = toValue == 0 ? "0" : toValue.ToString(toValue > 0 ? "+##,###" : "##,###");
    }
}
