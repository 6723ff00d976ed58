/*
 * Drives one skill card for the player at DeckPosition. Awake finds that player, hides the card
 * when there is no player or no skill, and fills in the icon, title and description. IsReady gates
 * clicks: OnDisplay and each StartMove clear it while they animate and set it again when they
 * finish. A click on an unselected card slides it to y = 0 and then asks UiSkillViewController to
 * show the target panel; a click on a selected card slides it back to its layout position.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;

public class UISkillSelectButtonController : MonoBehaviour
{
	public GameObject SkillCount;
	public DeckPosition DeckPosition;
	public UISkillViewController UiSkillViewController;
	public Button CurrentButton;
	public Image SkillCharacterImage;
	public Image SkillSelectIcon;
	public Text SkillTitleText;
	public Text SkillDescText;
	public Text SkillCountText;
	public Image SkillSelectBackGround;
	public Button SkillSelectButton;
	public Sprite SelectOn;
	public Sprite SelectOff;
	public Sprite SkillOff;

	public AbstractCharacterController CharacterController { get; private set; }
	public Character Character { get; private set; }
	public CanvasGroup CurrentCanvas { get; set; }
	public RectTransform CurrentTransform { get; set; }
	public Vector2 OffSetPosition { get; set; }
	public bool IsSelected { get; set; }
	public bool IsReady { get; set; }

	private UISkillSelectMotion SelectMotion { get; set; }

	private void Awake()
	{
		CurrentCanvas = GetComponent<CanvasGroup>();
		CurrentTransform = GetComponent<RectTransform>();
		// Captured before any movement, so StartMove(true) can return the card to its layout
		// position.
		OffSetPosition = CurrentTransform.localPosition;
		var charaController = SingletonMonoBehaviour<BattleManager>
			.Instance.Players
			.FirstOrDefault(x => x.Character.DeckPosition == DeckPosition);
		// An unusable card is deactivated with CharacterController left null, and OnEnable and
		// UISkillViewController use that null to skip it.
		if (charaController == null || charaController.Skill == null|| charaController.Character.Skill == null)
		{
			gameObject.SetActive(false);
			return;
		}

		CharacterController = charaController;
		Character = CharacterController.Character;
		SelectMotion = (UISkillSelectMotion)SingletonMonoBehaviour<BattleManager>
			.Instance.BattleActivator.CreateInstance(BattleActivator.InstanceType.UISkillSelectMotion, this);
		Sprite spirit;
		// When the icon lookup fails, the image is hidden rather than keeping whatever sprite it
		// had.
		if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(Character.CharacterId, out spirit))
		{
			SkillCharacterImage.enabled = false;
		}
		else
		{
			SkillCharacterImage.sprite = spirit;
			SkillCharacterImage.enabled = true;
		}
		SkillTitleText.text = Character.Skill.Name;
		SkillDescText.text = Character.Skill.Description;
		CurrentButton.OnClickResistOverlapAction(OnSelectStart, 0.9f);
	}

	private void OnEnable()
	{
		// Clicks stay ignored until OnDisplay finishes growing the card.
		IsReady = false;
		if (CharacterController == null)
			return;
		// SelectMotion exists only when a character was found, which is why the null check comes
		// first.
		SelectMotion.InitButton();
		IsSelected = false;
	}

	public void OnSelectStart()
	{
		if (!IsReady)
			return;
		if (!IsSelected)
		{
			SelectMotion.OnSelectStart();
			StartCoroutine(StartMove(false));
		}
		else
		{
			SelectMotion.OnSelectEnd();
			StartCoroutine(StartMove(true));
		}
	}

	public IEnumerator OnDisplay()
	{
		IsReady = false;
		// With scale += deltaTime * 8 at 60 fps, each frame adds about 0.133, so the card reaches
		// full height in about 8 frames (roughly 0.125 s).
		CurrentTransform.localScale = new Vector2(1, 0);
		var scale = 0f;
		while (scale < 1)
		{
			scale += Time.deltaTime * 8;
			CurrentTransform.localScale = new Vector2(1, scale);
			yield return null;
		}

		// The last step can overshoot past 1, so the scale is set to exactly 1 here.
		CurrentTransform.localScale = new Vector2(1, 1);
		IsReady = true;
	}

	private IEnumerator StartMove(bool isDefault)
	{
		IsReady = false;
		var startPos = this.transform.localPosition;
		var posY = isDefault ? OffSetPosition.y : 0;
		var easingFunction = Assets.Scripts.Core.EasingFunctions.EasingFunctionFactory.Create(Assets.Scripts.Core.EasingFunctions.EaseType.EaseOutQuad);
		float startTime = Time.time;
		float currentTime = Time.time;
		var totalTime = 0.5f;
		// Elapsed time is summed from deltaTime over 0.5 s; for example, 0.25 s in gives a
		// percentage of 0.5, which the ease-out curve maps to three quarters of the way along.
		while (currentTime < startTime + totalTime)
		{
			var percentage = (currentTime - startTime) / totalTime;
			var positionY = easingFunction.Calculate(startPos.y, posY, percentage);
			// Only Y is animated; X is held at 0.
			this.transform.localPosition = new Vector2(0, positionY);
			currentTime = currentTime + Time.deltaTime;
			yield return null;
		}

		// The target panel opens only after a selecting slide has finished, not after a slide
		// back.
		if (!isDefault)
		{
			UiSkillViewController.SelectedTargetDisplay();
		}

		IsReady = true;
	}
}
