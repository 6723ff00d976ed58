using System;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Const;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot card of a party deck. A tap acts on the deck screen's current mode, and a long press
/// opens the member change scene for this slot.
/// </summary>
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

	private PartyDeckPrefabController _parentPartyDeckPrefabController;

	private AssetBundleStruct _assetBundleStruct;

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
		if (isActive) BlinkWithAlphaController.StartAnimation();
		else BlinkWithAlphaController.StopAnimation();
	}


	/// <summary>
	/// Releases the asset bundle this card loaded, so every card destroyed releases its own.
	/// </summary>
	void OnDestroy()
	{
		AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
	}

	void Start()
	{
		// A tap picks the action by the manager's current mode, and a long press always leads to
		// member change.
		Button.OnClickResistOverlapAction(OnClick);
		Button.gameObject.AddComponent<UniRx.Triggers.ObservableLongPointerDownTrigger>()
			.OnLongPointerDownAsObservable()
			.Subscribe(_ =>
			{
				// Every deck on the screen subscribes, so only the deck currently shown reacts to
				// the long press.
				if (_parentPartyDeckPrefabController.DeckId != SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId) return;
				if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial) return;
				// A deck held by a raid or guild war cannot change members, and a notice says so
				// instead of opening the scene.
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
				// Clears the deck screen's scroll subscriptions before the scene is left, so none
				// keep running across the load.
				SingletonMonoBehaviour<UIPartyDeckManager>.Instance.ScrollViewDisposable.Clear();
				// The member change scene reads this position to know which slot is being
				// replaced.
				SingletonMonoBehaviour<GlobalObject>.Instance.PartyMemberChangeSelectDeckPosition = DeckPosition;
				// The callback reloads the party deck scene when member change finishes.
				SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(
					"PartyMemberChangeScene",
					0f,
					() => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyDeckScene"));
			},
			ex => { });
	}

	private void OnClick()
	{
		// Taps on cards of a deck not currently shown are ignored.
		if (_parentPartyDeckPrefabController.DeckId != SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId) return;

		switch (SingletonMonoBehaviour<UIPartyDeckManager>.Instance.CurrentMode.Value)
		{
			case UIPartyDeckManager.PartyDeckMode.Idle:
				// An empty slot has no character to show in detail.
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
