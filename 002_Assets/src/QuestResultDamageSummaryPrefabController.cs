/*
 * Drives one row of the quest result damage summary. SetData sizes the slider against the largest
 * total, adds a character icon, and picks direction, text alignment and colour by side. It also
 * zeroes the text and shows the dead icon if needed. OnSlideAsync and OnIncrementAsync then
 * animate the slider and the number over 1.2 seconds as coroutines. Each emits one value to its
 * observer and completes, or reports OnError if a frame's step throws.
 */
using System;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;

public class QuestResultDamageSummaryPrefabController : MonoBehaviour
{
	/// <summary>
	/// Duration in seconds that both animations share.
	/// </summary>
	private const float AnimationTime = 1.2F;

	public Slider DamageSlider;
	public Text DamageText;
	public GameObject DeadIcon;
	public Color32 PlayerColor;
	public Color32 EnemyColor;

	public GameObject CharacterIconPrefab;
	public Transform ParentCharacterIcon;

	public Image SliderImage;

	public void SetData(int maxDamage, BattleConstBase.PlayerType playerType, DamagePointSummaryDto damagePointSummary)
	{
		// The max is the largest total among all rows, so the row with the biggest damage ends
		// with a full slider.
		DamageSlider.maxValue = maxDamage;
		DamageSlider.minValue = 0;

		//Set DamageSlider.Value by OnSlideAsync
		DamageSlider.value = 0;

		//各画像
		var obj = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
		obj.transform.SetParent(ParentCharacterIcon, false);
		// Puts the new icon first among the children of ParentCharacterIcon.
		obj.transform.SetAsFirstSibling();
		var characterIcon = obj.GetComponent<CharacterIconController>();
		characterIcon.SetData(damagePointSummary.Character.ItemId, damagePointSummary.Character.ElementType, false);

		if (playerType == BattleConstBase.PlayerType.Player)
		{
			// Moves the icon's container to the end of its siblings for the player side; the enemy
			// side moves it to the front instead.
			characterIcon.transform.parent.SetAsLastSibling();
			DamageSlider.SetDirection(Slider.Direction.RightToLeft, false);
                DamageText.alignment = TextAnchor.MiddleRight;
                SliderImage.color = PlayerColor;
            }
		else
		{
			characterIcon.transform.parent.SetAsFirstSibling();
			DamageSlider.SetDirection(Slider.Direction.LeftToRight, false);
                DamageText.alignment = TextAnchor.MiddleLeft;
                SliderImage.color = EnemyColor;
            }

		SetDamageText(0);

		DeadIcon.SetActive(damagePointSummary.IsDied);
	}

	/// <summary>
	/// スライダーをスライドし目的の数値まで移動させる
	/// </summary>
	public System.Collections.IEnumerator OnSlideAsync(IObserver<Unit> observer, CancellationToken cancel, int totalDamagePoint)
	{
		var startTime = Time.time;

		var currentTime = Time.time;
		var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutBack);

		// Time.time is read once, and progress then grows by Time.deltaTime each frame. Example:
		// after 0.6 seconds the percentage is 0.5.
		while (currentTime < startTime + AnimationTime)
		{
			// On cancellation the coroutine stops without calling OnNext or OnCompleted.
			if (cancel.IsCancellationRequested)
				yield break;

			try
			{
				var percentage = (currentTime - startTime) / AnimationTime;
				var value = easingFunction.Calculate(0, totalDamagePoint, percentage);
				DamageSlider.value = value;
				currentTime += Time.deltaTime;
			}
			catch (System.Exception ex)
			{
				observer.OnError(ex);
				yield break;
			}

			yield return null;
		}

		// Snaps to the exact total, because the last eased frame stops short of percentage 1. The
		// check skips this step if the slider has been destroyed.
		if (DamageSlider)
			DamageSlider.value = totalDamagePoint;

		observer.OnNext(Unit.Default);
		observer.OnCompleted();
	}

	/// <summary>
	/// バトル終了時合計カウントのイージングを行う
	/// </summary>
	public System.Collections.IEnumerator OnIncrementAsync(IObserver<Unit> observer, CancellationToken cancel, int totalDamagePoint)
	{
		var startTime = Time.time;

		var currentTime = Time.time;
		var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);

		var toValue = (float)totalDamagePoint;

		//イージング
		while (currentTime < startTime + AnimationTime && !cancel.IsCancellationRequested)
		{
			try
			{
				float percentage = (currentTime - startTime) / AnimationTime;
				var value = easingFunction.Calculate(0, toValue, percentage);
				SetDamageText(value);
				currentTime += Time.deltaTime;
			}
			catch (System.Exception ex)
			{
				observer.OnError(ex);
				yield break;
			}

			yield return null;
		}

		//あまった分補正

		SetDamageText(toValue);
		observer.OnNext(Unit.Default);
		observer.OnCompleted();
	}

	private void SetDamageText(float damagePoint)
	{
		if (!DamageText)
			return;

		// Formats with group separators, so 12345 shows as 12,345, and fractions are rounded to
		// whole numbers. Zero is handled on its own because "##,###" has no required digit and
		// would print an empty string.
		DamageText.text = !Mathf.Approximately(damagePoint, 0) ? damagePoint.ToString("##,###") : "0";
	}
}
