/*
 * Builds one damage-summary row for each deck position in a dictionary of damage totals. Every
 * row's slider is scaled against the largest total. For each row, its slide and count-up
 * coroutines are queued as cold observables in AnimationRoutines for other code to subscribe to.
 * The next button passes control to QuestResultManager's OnNextDamageSummary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.EasingFunctions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components.Common;

public class QuestResultDamageSummaryController : MonoBehaviour
{
	public GameObject DamageSummaryPrefab;
	public Transform ParentGameObject;
	public Button SelfNextButton;

	/// <summary>
	/// Holds two entries per row: the slide, then the count-up. CreateDamageSummary only appends,
	/// so a second call adds to the earlier entries.
	/// </summary>
	public readonly List<IObservable<Unit>> AnimationRoutines = new List<IObservable<Unit>>();

	void Start()
	{
		SelfNextButton.OnClickResistOverlapAction(() => { SingletonMonoBehaviour<QuestResultManager>.Instance.OnNextDamageSummary(); });
	}

	public void CreateDamageSummary(Dictionary<DeckPosition, DamagePointSummaryDto> damages)
	{
		// Enumerable.Max throws InvalidOperationException on an empty dictionary, so at least one
		// entry is needed.
		var maxDamege = damages.Max(x => x.Value.TotalDamagePoint);

		foreach (var deck in damages.Keys)
		{
			var damageSummaryPrefab = Instantiate(DamageSummaryPrefab);
			damageSummaryPrefab.transform.SetParent(ParentGameObject, false);

			var prefabController = damageSummaryPrefab.GetComponent<QuestResultDamageSummaryPrefabController>();
			var damagePointSummary = damages[deck];
			// Every row here is drawn as the player side, whatever its deck position.
			prefabController.SetData(maxDamege, BattleConstBase.PlayerType.Player, damagePointSummary);

			//演出経由のスライド
			AnimationRoutines.Add(
				Observable.FromCoroutine<Unit>((observer, cancel) =>
					prefabController.OnSlideAsync(observer, cancel, damagePointSummary.TotalDamagePoint))
			);

			AnimationRoutines.Add(
				Observable.FromCoroutine<Unit>((observer, cancel) =>
					prefabController.OnIncrementAsync(observer, cancel, damagePointSummary.TotalDamagePoint))
				);

		}
	}
}
