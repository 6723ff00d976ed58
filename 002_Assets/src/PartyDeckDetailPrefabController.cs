/*
 * Draws one slot of a party deck screen and handles input on it. The parent
 * PartyDeckPrefabController calls Set with the slot's data and position. Set fills the texts and
 * icons at once and loads the character picture from an asset bundle in the background. A tap goes
 * to OnClick, which acts by the deck manager's current mode and may call back into the parent. A
 * long press, set up in Start, opens the member change scene for this slot.
 */
using System;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PartyDeckDetailPrefabController : MonoBehaviour
{
	public Burst.Shared.Common.AppCode.DeckPosition DeckPosition { get; private set; }
	public Burst.Shared.Dto.User.UserDeckDetailDto UserDeckDetail { get; private set; }

	public Image CharacterImage;
	public GameObject LoadingImageSetterParent;
	public ElementIcon Element;
	public Image[] AttackIcons;
	public CharacterLevelSliderController CharacterLevelSliderController;


	public Text RarityText;
	public Text LevelText;
	public Text CostText;
	public Text HpText;
	public Text OffenseText;
	public Text DefenseText;
	public GameObject LeaderIcon;
	public GameObject SelectIcon;
	public Text CanSelectText;

	public Button Button;

	public BlinkWithAlphaController BlinkWithAlphaController;

	/// <summary>
	/// Stored by Set. Set has to run before any tap or long press reaches this slot, since both
	/// read the parent's DeckId.
	/// </summary>
	private PartyDeckPrefabController _parentPartyDeckPrefabController;

	private AssetBundleStruct _assetBundleStruct;

	/// <summary>
	/// Shows one slot of the deck; data is null for an empty slot. The leader is marked in deck 1
	/// only, where the leader can be changed.
	/// </summary>
	public void Set(UserDeckDetailDto data, PartyDeckPrefabController parent, Burst.Shared.Common.AppCode.DeckPosition deckPosition)
	{
		_parentPartyDeckPrefabController = parent;
		DeckPosition = deckPosition;
		UserDeckDetail = data;

		// Compares the slot's character id with the user's leader id. SetCanSelectText takes the
		// same flag, so the blinking text shows only beside the leader.
		var isLeader = data != null && parent.DeckId == DefaultMainDeckId && data.EquipCharacterId == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.LeaderEquipId;
		SetLeaderIcon(isLeader);
		SetCanSelectText(isLeader);

		// A detail without an equipped character is drawn as empty as well, though the leader flag
		// above has already been applied from its id.
		if (data == null || data.UserEquipCharacter == null)
		{
			CharacterImage.enabled = false;
			LoadingImageSetterParent.SetActive(false);
			Element.ChangeNone();
			AttackIcons.ForEach(x => x.enabled = false);
			CharacterLevelSliderController.Reset();
			RarityText.text = LevelText.text = CostText.text = HpText.text = OffenseText.text = DefenseText.text = string.Empty;
			return;
		}

		var character = data.UserEquipCharacter;
		var master = character.CharacterMasterDto;

		// The picture stays hidden and the loading object shown until the bundle arrives. The out
		// parameter records the bundle so OnDestroy can unload it, and AddTo ends the subscription
		// when this object is destroyed.
		CharacterImage.enabled = false;
		LoadingImageSetterParent.SetActive(true);
		CharacterAssetBundle.GetFullObservable(master.Id, out _assetBundleStruct)
			.Subscribe(x =>
			{
				LoadingImageSetterParent.SetActive(false);
				CharacterImage.SetCharacterFullImage(x);
				CharacterImage.enabled = true;
			}, ex => { })
			.AddTo(this);

		Element.ChangeElementIcon(master.Element);
		// One icon per attack of the character's combo, e.g. three attacks light the first three.
		for (var i = 0; i < AttackIcons.Length; i++)
		{
			AttackIcons[i].enabled = i < master.AttackCount;
		}
		CharacterLevelSliderController.Set(character, character.Exp);

		RarityText.text = $"★{master.Rarity}";
		// At or above MaxLevel the text is yellow rich text; otherwise it is current over max,
		// e.g. level 12 of 40 shows "12/40".
		LevelText.text = character.Level >= character.MaxLevel ? "<color=yellow>MAX</color>" : string.Format("{0}/{1}", character.Level, character.MaxLevel);
		CostText.text = master.Cost.ToString();
		// Shown values sum the base stat and its bonus, e.g. 1200 hit points plus 150 shows 1350.
		HpText.text = (character.HitPoint + character.PlusHitPoint).ToString();
		OffenseText.text = (character.AttackPower + character.PlusAttack).ToString();
		DefenseText.text = (character.Defense + character.PlusDefense).ToString();
	}

	public void SetLeaderIcon(bool isActive)
	{
		LeaderIcon.SetActive(isActive);
	}

	public void SetSelectIcon(bool isActive)
	{
		SelectIcon.SetActive(isActive);
	}

	public void SetCanSelectText(bool isActive)
	{
		CanSelectText.gameObject.SetActive(isActive);
		// The blink animation runs only while the text is visible.
		if (isActive) BlinkWithAlphaController.StartAnimation();
		else BlinkWithAlphaController.StopAnimation();
	}


	void OnDestroy()
	{
		AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
	}

	void Start()
	{
		Button.OnClickResistOverlapAction(OnClick);
		Button.gameObject.AddComponent<UniRx.Triggers.ObservableLongPointerDownTrigger>()
			.OnLongPointerDownAsObservable()
			.Subscribe(_ =>
			{
				// Long presses count only on the current deck and outside the tutorial.
				if (_parentPartyDeckPrefabController.DeckId != SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId) return;
				if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial) return;
				// A current deck that the raid battle or the GvG battle is using cannot be
				// changed: a short notice is shown and the press ends here.
				if (SingletonMonoBehaviour<GlobalObject>.Instance.UseRaidBattleDeck != null && SingletonMonoBehaviour<GlobalObject>.Instance.UseRaidBattleDeck.DeckId == SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId)
				{
					NoticeManager.Instance.CreateNoticeShort(
						"編成できません",
						string.Join(Environment.NewLine, new[]
						{ 
							"レイドバトルで使用中のため、",
							"メンバー変更を行うことができません。",
						}),
						"OK");
					return;
				}
				else if (SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck != null && SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck.DeckId == SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId)
				{
					NoticeManager.Instance.CreateNoticeShort(
						"編成できません",
						string.Join(Environment.NewLine, new[]
						{ 
							"聖戦で使用中のため、",
							"メンバー変更を行うことができません。",
						}),
						"OK");
					return;
				}
				SingletonMonoBehaviour<UIPartyDeckManager>.Instance.ScrollViewDisposable.Clear();
				// The chosen slot position is left in GlobalObject for the next scene, and
				// LoadScene is given a callback that loads PartyDeckScene.
				SingletonMonoBehaviour<GlobalObject>.Instance.PartyMemberChangeSelectDeckPosition = DeckPosition;
				SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(
					"PartyMemberChangeScene",
					0f,
					() => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyDeckScene"));
			},
			ex => { });
	}

	private void OnClick()
	{
		// Taps on a deck other than the current one are ignored.
		if (_parentPartyDeckPrefabController.DeckId != SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId) return;

		switch (SingletonMonoBehaviour<UIPartyDeckManager>.Instance.CurrentMode.Value)
		{
			case UIPartyDeckManager.PartyDeckMode.Idle:
				// In idle mode an empty slot does nothing, and a filled one opens the character
				// detail panel.
				if (UserDeckDetail == null)
				{
					return;
				}

				SingletonMonoBehaviour<UIPartyDeckManager>.Instance.SwitchPanel(
					UIPartyDeckManager.PartyDeckPanel.CharacterDetail,
					UserDeckDetail.UserEquipCharacter);
				break;

			case UIPartyDeckManager.PartyDeckMode.PositionChange:
				_parentPartyDeckPrefabController.ChangePosition(this);
				break;

			case UIPartyDeckManager.PartyDeckMode.LeaderChange:
				_parentPartyDeckPrefabController.LeaderChange(this);
				break;
		}
	}
}
