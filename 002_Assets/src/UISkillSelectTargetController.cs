/*
 * Shows one slot of the target panel, either the player from PlayerCommandController or the enemy
 * at EnemyDeckPosition. InitPlayerIcon picks the side and fills the icon, element, remaining
 * attack markers, HP gauge and state animation, falling back to an empty look when no character is
 * found. A click reports the slot's deck position for the current side to SelectController unless
 * its cursor is already lit.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.UI;

public class UISkillSelectTargetController : MonoBehaviour
{
	public UISkillSelectPanelController SelectController;
	public Image CharaImage;
	public ElementIcon ElementImage;
	public GameObject[] AttackImages;
	public Slider HpGaugeSlider;
	public UICommandController PlayerCommandController;
	public GameObject EnemyParentObject;
	public GameObject Cursor;
	public Button SelfButton;
	public Animator StateAnimator;
	public DeckPosition PlayerDeckPosition;
	public DeckPosition EnemyDeckPosition;

	private bool IsPlayer { get; set; }
	private UISkillTargetAnimation TargetAnimation { get; set; }

	void Start()
	{
		SelfButton.OnClickResistOverlapAction(OnClick, 0.5f);
	}

	public void InitPlayerIcon(bool isPlayer)
	{
		// The animator wrapper is created on the first init and reused afterwards.
		if (TargetAnimation == null)
		{
			TargetAnimation = new UISkillTargetAnimation(StateAnimator);
		}

		// Cursors start off; SelectedTarget or AllTargetCursor turns them back on.
		Cursor.SetActive(false);
		IsPlayer = isPlayer;
		// Resetting to normal first keeps a poison, paralysis or dead state from a previous
		// character from staying on this slot.
		TargetAnimation.StateNormal();
		var charaController = isPlayer
			? PlayerCommandController.CharacterController
			: SingletonMonoBehaviour<BattleManager>.Instance
				.Enemies.FirstOrDefault(x => x.Character.DeckPosition == EnemyDeckPosition);
		if (charaController == null)
		{
			SetNone();
		}
		else
		{
			SetChara(charaController);
		}
	}

	private void SetNone()
	{
		Sprite icon;
		if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(0, out icon))
		{
		}

		CharaImage.sprite = icon;
		CharaImage.enabled = true;
		ElementImage.ChangeNone();
		// An empty slot shows no attack markers and an empty HP gauge.
		for (var i = 0; i < AttackImages.Length; i++)
		{
			AttackImages[i].SetActive(false);
		}

		HpGaugeSlider.value = 0;
	}

	private void SetChara(AbstractCharacterController charaController)
	{
		var chara = charaController.Character;
		Sprite icon;
		// For enemies in the first GvG battle, the icon is looked up by character id and deck
		// position instead of character id alone.
		if (SingletonMonoBehaviour<BattleDataHolder>.Instance.IsGvGFirst
			&& chara.PlayerType == BattleConstBase.PlayerType.Enemy)
		{
			if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetPartIconAsset(chara.CharacterId, chara.DeckPosition, out icon))
			{
				CharaImage.enabled = false;
			}
			else
			{
				CharaImage.sprite = icon;
				CharaImage.enabled = true;
			}
		}
		else if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(chara.CharacterId, out icon))
		{
			CharaImage.enabled = false;
		}
		else
		{
			CharaImage.sprite = icon;
			CharaImage.enabled = true;
		}

		ElementImage.ChangeElementIcon(chara.ElementType);
		for (var i = 0; i < AttackImages.Length; i++)
		{
			// For example, with three marker images and RestCount 2, the first two markers are
			// shown and the third is hidden.
			AttackImages[i].SetActive(i < charaController.Attack.RestCount.Value);
		}

		// The maximum is set before the value because Unity's Slider clamps value to the current
		// range, which would otherwise cut HP at a previous character's maximum.
		HpGaugeSlider.maxValue = chara.MaxHitPoint.Get();
		HpGaugeSlider.value = chara.HitPoint;
		// Poison and paralysis are checked independently, so both animations can start; a dead
		// character shows only the dead state.
		if (chara.IsAlive.Value)
		{
			var poison = chara.GetAbnormalState(BattleConstBase.CharacterAbnormalState.毒);
			if (poison != null)
			{
				TargetAnimation.StatePoisonStart();
			}

			var paralysis = chara.GetAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺);
			if (paralysis != null)
			{
				TargetAnimation.StateParalyStart();
			}
		}
		else
		{
			TargetAnimation.StateDeadStart();
		}
	}

	public void SetCursor(DeckPosition deckPosition)
	{
		if (IsPlayer)
		{
			Cursor.SetActive(PlayerDeckPosition == deckPosition);
		}
		else
		{
			Cursor.SetActive(EnemyDeckPosition == deckPosition);
		}
	}

	public void OnClick()
	{
		// This ignores a click on an already-selected slot, and also every click in all-target
		// mode, where all cursors are lit.
		if (Cursor.activeSelf)
			return;
		SelectController.SelectedTarget(IsPlayer ? PlayerDeckPosition : EnemyDeckPosition);
	}
}
