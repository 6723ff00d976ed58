/*
 * Displays one slot in the party member change screen. A tap runs OnClick, which Select also
 * calls. A long press opens UIPartyMemberChangeManager's character detail panel for the slot's
 * character. Select and leader icons are shown by enabling images, and OnDestroy unloads the
 * bundle path held in _assetBundleStruct.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public partial class PartyMemberPrefabController : MonoBehaviour
{
	public DeckPosition DeckPosition { get; private set; }

	public Image Image;
	public Button Button;
	public Animator Animator;
	public Image SelectImage;
	public Image LeaderImage;
	public Text CanSelectText;

	public BlinkWithAlphaController BlinkWithAlphaController;

	private UserDeckDetailDto _userDeckDetail;
	private AssetBundleStruct _assetBundleStruct;

	void Start()
	{
		Button.OnClickResistOverlapAction(this.OnClick);
		Button.gameObject.AddComponent<ObservableLongPointerDownTrigger>()
			.OnLongPointerDownAsObservable()
			.Subscribe(_ =>
			{
				// Long presses are ignored during the tutorial and on slots without data.
				if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial) return;
				if (_userDeckDetail == null) return;

				SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance
					.SwitchPanel(UIPartyMemberChangeManager.PartyMemberChagerPanel.CharacterDetail, _userDeckDetail.UserEquipCharacter);
			},
			ex => { });
	}

	public void Select()
	{
		this.OnClick();
	}

	public void SetSelectIcon(bool isActive)
	{
		SelectImage.enabled = isActive;
	}

	public void SetLeaderIcon(bool isActive)
	{
		LeaderImage.enabled = isActive;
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
}
