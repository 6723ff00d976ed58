/*
 * A single slice-in banner. SliceInStart colours it positive or negative and shows or hides the
 * character image and frame. It fills one or two text lines and shows FriendIcon for other
 * players' banners. It then fires the animator trigger and schedules SliceInDestroy 2 s later,
 * which calls the CompleteAction set by the controller. OnDisable clears the sprite so a reused
 * banner starts without the previous character.
 */
using System;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.UI;

public class UISliceInPrefabController : MonoBehaviour {
	public GameObject FriendIcon;
	public Image BackGroundImage;
	public Image CharacterImage;
	public Image FrameImage;

	public Text FirstLineLabel;
	public Text SecondLineLabel;

	public Animator CurrentAnimator;
	public RectTransform CharacterRectTransform;

	private readonly Color32 _positiveBackColor = new Color32(255, 200, 000, 255);
	private readonly Color32 _positiveFontColor = new Color32(250, 238, 000, 255);

	private readonly Color32 _negativeBackColor = new Color32(000, 200, 255, 255);
	private readonly Color32 _negativeFontColor = new Color32(000, 220, 255, 255);
	public UISliceInController UISliceInController { get; set; }

	public Action CompleteAction { get; set; }

	private void OnDisable() {
		CharacterImage.sprite = null;
	}

	public void SliceInStart(BattleConstBase.PlayerType playerType, string firstLineText, string secondLineText, int? characterId, DeckPosition? deckPosition, bool isPositive, bool isMine, bool shouldShowCharacter) {
		SetBackGroundImage(isPositive);

		if(shouldShowCharacter) {
			CharacterImage.gameObject.SetActive(true);
			FrameImage.gameObject.SetActive(true);
			SetCharacterImage(playerType, characterId, deckPosition);
		} else {
			CharacterImage.gameObject.SetActive(false);
			FrameImage.gameObject.SetActive(false);
		}

		// An empty first line keeps the old text, which on a reused banner is the last text shown.
		if(!string.IsNullOrEmpty(firstLineText)) {
			FirstLineLabel.text = firstLineText;
		}

		// With one line, the text sits at the bottom edge, on the left for player banners and the
		// right otherwise; with two lines, it is vertically centred.
		if(string.IsNullOrEmpty(secondLineText)) {
			FirstLineLabel.alignment = playerType == BattleConstBase.PlayerType.Player ? TextAnchor.LowerLeft : TextAnchor.LowerRight;
			SecondLineLabel.gameObject.SetActive(false);
		} else {
			FirstLineLabel.alignment = playerType == BattleConstBase.PlayerType.Player ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
			SecondLineLabel.gameObject.SetActive(true);
			SecondLineLabel.text = secondLineText;
			SecondLineLabel.color = isPositive ? _positiveFontColor : _negativeFontColor;
		}

		if(isMine) {
			if(FriendIcon) {
				FriendIcon.SetActive(false);
			}
		} else {
			if(FriendIcon) {
				FriendIcon.SetActive(true);
			}
		}

		CurrentAnimator.SetTrigger("SliceIn");

		// Invoke looks up the method by its name string, so renaming SliceInDestroy stops
		// completion and the banner never returns to the pool.
		Invoke("SliceInDestroy", 2.0f);
	}

	private void SetBackGroundImage(bool positive) {
		BackGroundImage.color = (positive ? _positiveBackColor : _negativeBackColor);
	}

	private void SetCharacterImage(BattleConstBase.PlayerType playerType, int? characterId, DeckPosition? deckPosition) {
		Sprite sprite = UISliceInController.GetCharacterImage(CharacterImage, playerType, characterId, deckPosition);

		// No icon yet (still downloading) or none at all: the banner still shows, and the 2 s Invoke
		// in SliceInStart completes it once.
		if(sprite == null) {
			return;
		}

		// Re-enabled because GetCharacterImage may have disabled this image on an earlier use of
		// the banner.
		CharacterImage.enabled = true;
		CharacterImage.sprite = sprite;
	}

	private void SliceInDestroy() {
		if(CompleteAction != null) {
			CompleteAction();
		}
	}
}
