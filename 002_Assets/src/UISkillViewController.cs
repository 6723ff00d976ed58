/*
 * Runs the skill selection screen. OnEnable clears any earlier selection, re-enables the usable
 * cards and, via SkillViewStart, fades the panels and reveals the cards one after another.
 * OnSelectSkill records the chosen card's character and stores the skill's ally and all-target
 * flags on UIRootManager. The card then calls SelectedTargetDisplay when its slide ends, and later
 * target clicks arrive through SetTargetDeckPosition. JudgeSkillUse recomputes the valid targets
 * on each of these steps and switches the use button. OnClickEnter runs the skill on those
 * targets, and OnSelectSkillCancel undoes the selection.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.UI;
using Yielder = Assets.Scripts.Core.Battle.BattleCore.Yielder;

public class UISkillViewController : MonoBehaviour
{
	public GameObject SelectSkillConfirm;
	public CanvasGroup SkillSelectTargetPanel;
	public UISkillController UiSkillController;
	public UISkillSelectButtonController[] UiSkillSelectControllers;
	public UISkillSelectPanelController UiSkillTargetController;
	public Button SkillUseBtn;
	public Image SkillUseBtnImage;
	public Image SkillUseBtnText;
	public Image SkillTargetBg;
	public Text SkillTargetLabel;
	public Text TargetCountLabel;

	private UISkillSelectButtonController _selectedSkillController;
	private AbstractCharacterController _selectedCharaController;

	private UIRootManager UiRootManager { get; set; }
	private BattleManager BattleManager { get; set; }
	private UISkillViewMotion ViewMotion { get; set; }
	private DeckPosition TargetDeckPosition { get; set; }
	private bool _hasTargetDeckPosition;

	private void Start()
	{
		UiRootManager = SingletonMonoBehaviour<UIRootManager>.Instance;
		BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
		ViewMotion = new UISkillViewMotion(this);
	}

	private void OnEnable()
	{
		_selectedCharaController = null;
		_selectedSkillController = null;
		// Cards without a character were deactivated in their own Awake, so they are skipped.
		UiSkillSelectControllers.ForEach(x =>
		{
			if (x.CharacterController == null)
				return;
			x.CurrentCanvas.interactable = true;
			x.CurrentCanvas.blocksRaycasts = true;
		});

		StartCoroutine(SkillViewStart());
	}

	private IEnumerator SkillViewStart()
	{
		SelectSkillConfirm.SetActive(false);
		StartCoroutine(GlobalNavigatorController.HideCanvasCoroutine(SkillSelectTargetPanel));
		StartCoroutine(GlobalNavigatorController.ShowCanvasCoroutine(gameObject.GetComponent<CanvasGroup>()));
		yield return Yielder.BattleYielders.WaitForSeconds(0.2f);
		// For example, if only the second of three cards has no character, the other two start
		// growing at about 0.2 s and 0.3 s.
		UISkillSelectButtonController[] controllers = UiSkillSelectControllers
			.Where(controller => controller.CharacterController != null)
			.ToArray();
		for (int i = 0; i < controllers.Length; i++)
		{
			StartCoroutine(controllers[i].OnDisplay());

			yield return Yielder.BattleYielders.WaitForSeconds(0.1f);
		}
	}

	public void OnClickEnter()
	{
		if (_selectedCharaController == null)
			return;

		// Targets are recomputed at confirm time. If none passes CanTarget any more, nothing runs
		// and the selection is kept.
		var targets = JudgeSkillUse();
		if (!targets.Any())
			return;

		//特技が被弾変更系か
		var isChangeTarget = _selectedCharaController.Skill.DrawExecution();
		_selectedCharaController.Skill.ExecuteMotion(targets, isChangeTarget);
		// Clearing the character makes a repeated confirm click return early instead of running
		// the skill again.
		_selectedCharaController = null;
		UiSkillController.OnClick();
	}

	public void OnClickClose()
	{
		UiSkillController.OnClick();
	}

	public void OnSelectSkill(DeckPosition deckPosition)
	{
		// The deck position must belong to a card with a character; First throws
		// InvalidOperationException otherwise.
		_selectedSkillController = UiSkillSelectControllers.First(x => x.Character != null && x.Character.DeckPosition == deckPosition);
		_selectedCharaController = _selectedSkillController.CharacterController;
		// A new skill starts with no target, so it does not reuse a target picked for the previous
		// one.
		_hasTargetDeckPosition = false;
		// SelectedTargetDisplay and JudgeSkillUse read these flags.
		UiRootManager.IsSkillTargetAlly = _selectedCharaController.Character.Skill.TargetType == BattleConstBase.TargetType.Ally;
		UiRootManager.IsSkillAllTarget = _selectedCharaController.Character.Skill.IsAllTarget;
		UiSkillSelectControllers.ForEach(x =>
		{
			if (x.CharacterController == null)
				return;
			if (x.Character.DeckPosition != deckPosition)
			{
				StartCoroutine(GlobalNavigatorController.HideCanvasCoroutine(x.CurrentCanvas));
			}
		});
	}

	public void SelectedTargetDisplay()
	{
		StartCoroutine(GlobalNavigatorController.ShowCanvasCoroutine(SkillSelectTargetPanel));
		UiSkillTargetController.SetTargetIcon(UiRootManager.IsSkillTargetAlly);
		if (UiRootManager.IsSkillAllTarget)
		{
			UiSkillTargetController.AllTargetCursor();
		}

		// For all-target skills this can enable the use button at once; single-target skills have
		// no target yet, so the button stays off.
		JudgeSkillUse();
		if (UiRootManager.IsSkillTargetAlly)
		{
			ViewMotion.PartySkillTarget(UiRootManager.IsSkillAllTarget);
		}
		else
		{
			ViewMotion.EnemySkillTarget(UiRootManager.IsSkillAllTarget);
		}
	}


	public void OnSelectSkillCancel(DeckPosition deckPosition)
	{
		_selectedCharaController = null;
		_selectedSkillController = null;
		_hasTargetDeckPosition = false;
		ViewMotion.OffSkillUseButton();
		UiSkillSelectControllers.ForEach(x =>
		{
			if (x.CharacterController == null)
				return;
			// The cancelled card keeps its own state; it handles its own slide back.
			if (x.Character.DeckPosition == deckPosition)
				return;
			StartCoroutine(GlobalNavigatorController.ShowCanvasCoroutine(x.CurrentCanvas));
			x.CurrentTransform.localScale = Vector2.one;
		});
		StartCoroutine(GlobalNavigatorController.HideCanvasCoroutine(SkillSelectTargetPanel));
		SelectSkillConfirm.SetActive(false);
	}

	public void SetTargetDeckPosition(DeckPosition deckPosition)
	{
		TargetDeckPosition = deckPosition;
		_hasTargetDeckPosition = true;
		JudgeSkillUse();
	}

	/// <summary>
	/// All-target skills take every ally or enemy that passes CanTarget. Single-target skills take
	/// only the one at TargetDeckPosition, and an empty array until a target has been picked.
	/// </summary>
	public AbstractCharacterController[] JudgeSkillUse()
	{
		if (_selectedCharaController == null || _selectedCharaController.Skill == null)
			return new AbstractCharacterController[0];

		var controllerArray = UiRootManager.IsSkillTargetAlly ? BattleManager.Players : BattleManager.Enemies;
		var targets = UiRootManager.IsSkillAllTarget
			? controllerArray.Where(x =>
				_selectedCharaController.Skill.CanTarget(_selectedCharaController, x)).ToArray()
			: controllerArray.Where(x =>
				_hasTargetDeckPosition && TargetDeckPosition == x.Character.DeckPosition && _selectedCharaController.Skill.CanTarget(_selectedCharaController, x)).ToArray();

		// Only a picked single enemy target is passed on to
		// BattleManager.TrySetTargetDeckPosition.
		if (_hasTargetDeckPosition && !UiRootManager.IsSkillTargetAlly && !UiRootManager.IsSkillAllTarget)
		{
			BattleManager.TrySetTargetDeckPosition(TargetDeckPosition);
		}
		
		if (targets.Any())
		{
			ViewMotion.OnSkillUseButton();
		}
		else
		{
			ViewMotion.OffSkillUseButton();
		}

		return targets;
	}
}
