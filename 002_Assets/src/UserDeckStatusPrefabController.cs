/*
 * Shows the summed HP, cost, offense and defense of a deck's equipped slots in four text fields.
 * Set writes the totals at once. The two coroutines animate the fields over 0.3 seconds, one
 * starting from zero and one from whatever the texts currently show. They report to the observer
 * with OnNext then OnCompleted, or with OnError if an update throws. Slots whose EquipCharacterId
 * is not above zero are left out of every total, and the cost field always reads as sum over
 * limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UserDeckStatusPrefabController : MonoBehaviour
{
	public Text TotalHpText;
	public Text TotalCostText;
	public Text TotalOffenseText;
	public Text TotalDefenseText;
	public Image FootImage;

	public void Set(UserDeckDetailDto[] detailDtos, bool showFootImage = true, int limitCost = 0)
	{
		var userDeckDetailDtos = detailDtos.Where(dto => dto.EquipCharacterId > 0).ToArray();

		TotalHpText.text = userDeckDetailDtos.Sum(x => x.UserEquipCharacter.HitPoint + x.UserEquipCharacter.PlusHitPoint).ToString();
		// The limit is limitCost when it is above zero, otherwise the user's MaxDeckCost; for
		// example, cost 35 with limitCost 0 and MaxDeckCost 60 gives "35/60".
		TotalCostText.text = userDeckDetailDtos.Sum(x => x.UserEquipCharacter.CharacterMasterDto.Cost) + "/" + (limitCost > 0 ? limitCost : SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxDeckCost);
		TotalOffenseText.text = userDeckDetailDtos.Sum(x => x.UserEquipCharacter.AttackPower + x.UserEquipCharacter.PlusAttack).ToString();
		TotalDefenseText.text = userDeckDetailDtos.Sum(x => x.UserEquipCharacter.Defense + x.UserEquipCharacter.PlusDefense).ToString();
		FootImage.gameObject.SetActive(showFootImage);
	}

	/// <summary>
	/// Counts each field up from zero to its total. Cancelling ends the loop early, but the final
	/// totals are still written and completion is still signalled.
	/// </summary>
	public IEnumerator IncrementStatusAsync(IObserver<Unit> observer, CancellationToken cancel, IEnumerable<UserDeckDetailDto> detailDtos,
	                                        int limitCost = 0)
	{
		var startTime = Time.time;
		var currentTime = Time.time;

		var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);
		var dtos = detailDtos.Where(dto => dto.EquipCharacterId > 0)
		                     .ToArray();
		var toHp = dtos.Sum(x => x.UserEquipCharacter.HitPoint + x.UserEquipCharacter.PlusHitPoint);
		var toCost = dtos.Sum(x => x.UserEquipCharacter.CharacterMasterDto.Cost);
		var toOffense = dtos.Sum(x => x.UserEquipCharacter.AttackPower + x.UserEquipCharacter.PlusAttack);
		var toDefense = dtos.Sum(x => x.UserEquipCharacter.Defense + x.UserEquipCharacter.PlusDefense);

		// Elapsed time is summed from Time.deltaTime, one step per frame, and the ratio runs from
		// 0 toward 1; for example, 0.15 s in gives 0.5.
		while (currentTime < startTime + 0.3f
			   && !cancel.IsCancellationRequested)
		{
		    try
		    {
		        var percentage = (currentTime - startTime) / 0.3f;
		        // The cast to int truncates, so the shown numbers stay whole values until the
		        // exact totals are written after the loop.
		        var hp = (int)easingFunction.Calculate(0, toHp, percentage);
		        var cost = (int)easingFunction.Calculate(0, toCost, percentage);
		        var offense = (int)easingFunction.Calculate(0, toOffense, percentage);
		        var defense = (int)easingFunction.Calculate(0, toDefense, percentage);

		        TotalHpText.text = hp.ToString();
		        TotalCostText.text = cost + "/" + (limitCost > 0 ? limitCost : SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxDeckCost);
		        TotalOffenseText.text = offense.ToString();
		        TotalDefenseText.text = defense.ToString();

		        currentTime += Time.deltaTime;
		    }
		    catch (Exception ex)
		    {
		        observer.OnError(ex);
		        yield break;
		    }

		    yield return null;
		}

		// Stops without signalling if the text component was destroyed while the animation ran,
		// because Unity's null check is true for destroyed objects.
		if (TotalHpText == null) { yield break; }

		try
		{
		    TotalHpText.text = toHp.ToString();
		    TotalCostText.text = toCost + "/" + (limitCost > 0 ? limitCost : SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxDeckCost);
		    TotalOffenseText.text = toOffense.ToString();
		    TotalDefenseText.text = toDefense.ToString();
		}
		catch (Exception ex)
		{
		    observer.OnError(ex);
		    yield break;
		}

		observer.OnNext(Unit.Default);
		observer.OnCompleted();
	}

	/// <summary>
	/// Animates from the values currently shown to the new totals, so the texts must already hold
	/// numbers in the form Set writes. The cost starts from the part before the slash; for example,
	/// "35/60" starts at 35.
	/// </summary>
	public IEnumerator ChangeStatusAsync(IObserver<Unit> observer, CancellationToken cancel, IEnumerable<UserDeckDetailDto> detailDtos,
											int limitCost = 0)
	{
		var startTime = Time.time;
		var currentTime = Time.time;

		var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);
		var dtos = detailDtos.Where(dto => dto.EquipCharacterId > 0)
							 .ToArray();
		var fromHp = float.Parse(TotalHpText.text);
		var fromCost = float.Parse(TotalCostText.text.Split('/')[0]);
		var fromOffense = float.Parse(TotalOffenseText.text);
		var fromDefense = float.Parse(TotalDefenseText.text);

		var toHp = dtos.Sum(x => x.UserEquipCharacter.HitPoint + x.UserEquipCharacter.PlusHitPoint);
		var toCost = dtos.Sum(x => x.UserEquipCharacter.CharacterMasterDto.Cost);
		var toOffense = dtos.Sum(x => x.UserEquipCharacter.AttackPower + x.UserEquipCharacter.PlusAttack);
		var toDefense = dtos.Sum(x => x.UserEquipCharacter.Defense + x.UserEquipCharacter.PlusDefense);

		while (currentTime < startTime + 0.3f
		       && !cancel.IsCancellationRequested)
		{
		    try
		    {
		        var percentage = (currentTime - startTime) / 0.3f;
		        var hp = (int)easingFunction.Calculate(fromHp, toHp, percentage);
		        var cost = (int)easingFunction.Calculate(fromCost, toCost, percentage);
		        var offense = (int)easingFunction.Calculate(fromOffense, toOffense, percentage);
		        var defense = (int)easingFunction.Calculate(fromDefense, toDefense, percentage);

		        TotalHpText.text = hp.ToString();
		        TotalCostText.text = cost + "/" + (limitCost > 0 ? limitCost : SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxDeckCost);
		        TotalOffenseText.text = offense.ToString();
		        TotalDefenseText.text = defense.ToString();

		        currentTime += Time.deltaTime;
		    }
		    catch (Exception ex)
		    {
		        observer.OnError(ex);
		        yield break;
		    }

		    yield return null;
		}

		// Reached on both completion and cancellation, so the texts end on the exact new totals
		// unless writing throws.
		try
		{
		    TotalHpText.text = toHp.ToString();
		    TotalCostText.text = toCost + "/" + (limitCost > 0 ? limitCost : SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxDeckCost);
		    TotalOffenseText.text = toOffense.ToString();
		    TotalDefenseText.text = toDefense.ToString();
		}
		catch (Exception ex)
		{
		    observer.OnError(ex);
		    yield break;
		}

		observer.OnNext(Unit.Default);
		observer.OnCompleted();
	}
}
