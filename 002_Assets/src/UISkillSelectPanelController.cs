/*
 * Passes target choices between the target slots and the view controller. While IsAllTartget is
 * set, SelectedTarget ignores clicks, so single picks reach ViewController only in single-target
 * mode, and SetTargetIcon clears that mode while refilling every slot.
 */
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using UnityEngine;

public class UISkillSelectPanelController : MonoBehaviour
{
	public UISkillViewController ViewController;
	public UISkillSelectTargetController[] SkillTargetControllers;
	public DeckPosition PlayerPosition { get; set; }
	public DeckPosition EnemyPosition { get; set; }
	private bool IsAllTartget { get; set; }

	public void SetTargetIcon(bool isPlayer)
	{
		IsAllTartget = false;
		SkillTargetControllers.ForEach(x => { x.InitPlayerIcon(isPlayer); });
	}

	public void AllTargetCursor()
	{
		IsAllTartget = true;
		SkillTargetControllers.ForEach(x => { x.Cursor.SetActive(true); });
	}

	public void SelectedTarget(DeckPosition deckPosition)
	{
		if (IsAllTartget)
			return;

		// Each slot lights its cursor only when the position matches its own side's deck position.
		SkillTargetControllers.ForEach(x => { x.SetCursor(deckPosition); });
		ViewController.SetTargetDeckPosition(deckPosition);
	}
}
