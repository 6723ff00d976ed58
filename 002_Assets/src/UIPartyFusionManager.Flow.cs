/*
 * Drives the party fusion screen through base selection, material selection and confirmation.
 * Start builds the detail view, records the equip ids in the raid, arena and GvG decks, follows
 * CharacterIconManager's base and selection streams, wires the buttons and shows the scene,
 * picking the base again when a continue was requested. DecideBaseCharacter, Execute and Back move
 * between the stages using the manager's fixed-base flag and _isConfirm. After a fusion,
 * CloseEffect returns to base selection and ContinueFusion reloads with the same base.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;

public partial class UIPartyFusionManager
{
	private IEnumerator Start()
	{
		// The EventSystem is looked up by name, and if none is found _eventSystem stays unset.
		var eventSystem = GameObject.Find(EventSystem);
		if (eventSystem != null)
		{
			this._eventSystem = eventSystem.GetComponent<UnityEngine.EventSystems.EventSystem>();
		}

		var characterDetail = Instantiate(this.CharacterDetailPrefab);
		characterDetail.SetActive(false);
		characterDetail.transform.SetParent(this.CharacterDetailParent, false);
		this._characterDetailPrefabController = characterDetail.GetComponent<CharacterDetailPrefabController>();

		// Characters in a deck that is in use elsewhere may not be enhanced or used as material.
		this._raidAttendEquipIds = AttendEquipIds(GlobalObject.Instance.UseRaidBattleDeck);
		this._arenaAttendEquipIds = AttendEquipIds(GlobalObject.Instance.UseArenaDeck);
		this._gvgAttendEquipIds = AttendEquipIds(GlobalObject.Instance.UseGvGBattleDeck);

		var iconManager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
		// While the base is still being chosen, the menu shows the character tapped last.
		iconManager.BaseCharacter.Subscribe(x =>
		{
			// Once the base is fixed, base changes no longer update the menu; a null base resets
			// it.
			if (iconManager.IsFixedBaseCharacter.Value) return;
			if (x == null) this.FusionBaseCharacterMenuPrefabController.Reset();
			else this.FusionBaseCharacterMenuPrefabController.Set(x);
		}).AddTo(this);
		// Each added or removed material updates the expected result against the current base.
		iconManager.SelectedCharacters.ObserveAdd().Subscribe(x =>
		{
			this.AddFusionResult(iconManager.BaseCharacter.Value, x.Value);
			this.UpdateFusionResult();
		}).AddTo(this);
		iconManager.SelectedCharacters.ObserveRemove().Subscribe(x =>
		{
			this.RemoveFusionResult(iconManager.BaseCharacter.Value, x.Value);
			this.UpdateFusionResult();
		}).AddTo(this);

		this.BaseCharacterSelectButton.OnClickResistOverlapAction(this.DecideBaseCharacter);
		this.InformationBackButton.OnClickResistOverlapAction(this.Back);
		this.InformationExecuteButton.OnClickResistOverlapAction(this.Execute);
		this.FusionEffectPrefabController.Button.OnClickResistOverlapAction(this.CloseEffect);
		this.FusionEffectPrefabController.ContinueButton.OnClickResistOverlapAction(this.ContinueFusion);

		this.UIScrollViewController.MaxPage = this.CharacterScrollView.GetMaxPage(null);
		this.UIScrollViewController.CurrentPage = this.CharacterScrollView.GetSelectedCharactersPage();
		yield return base.StartCoroutine(this.Display());

		// "Continue" reopens this scene with the last base character chosen again.
		var continueEquipId = GlobalObject.Instance.ContinueFusionEquipId;
		// The id is cleared right after it is read, so the continue applies to one reload only.
		GlobalObject.Instance.ContinueFusionEquipId = null;
		var continueCharacter = continueEquipId == null ? null : GlobalObject.Instance.UserEquipCharacters.FirstOrDefault(x => x.Id == continueEquipId.Value);
		if (continueCharacter != null)
		{
			// DecideBaseCharacter does nothing without a BaseCharacter, so the character is added
			// first.
			iconManager.Add(continueCharacter);
			this.DecideBaseCharacter();
		}

		yield return base.StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
		// Ready is a static flag, set only after the scene has been shown.
		UIPartyFusionManager.Ready = true;
	}

	private static long[] AttendEquipIds(UserDeckDto deck)
	{
		// A missing deck or detail list gives null rather than an empty array.
		return deck == null || deck.UserDeckDetails == null ? null : deck.UserDeckDetails.Select(x => x.EquipCharacterId).ToArray();
	}

	/// <summary>
	/// 選んだベースキャラクターを確定し、素材選択に進む
	/// </summary>
	private void DecideBaseCharacter()
	{
		var iconManager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
		// Repeated presses do nothing once the base is fixed, and nothing happens without a base.
		if (iconManager.IsFixedBaseCharacter.Value || iconManager.BaseCharacter.Value == null)
		{
			return;
		}

		iconManager.UpdateFixBaseCharacter(true);
		this.BaseCharacterPrefabController.Set(iconManager.BaseCharacter.Value);
		this.FusionAnimationController.SelectMaterialsAsync(FusionAnimationController.AnimationType.Fusion).Subscribe().AddTo(this);
		this.UpdateFusionResult();
		// Back is registered in the scene history, so going back leaves material selection.
		GlobalSceneHistory.AddAction(this.Back);
	}

	/// <summary>
	/// 確認中なら素材選択へ、素材選択中ならベース選択へ戻る
	/// </summary>
	private void Back()
	{
		var iconManager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
		// Each call undoes one stage, confirmation first and then material selection; at base
		// selection it does nothing.
		if (this._isConfirm)
		{
			this._isConfirm = false;
			this.FusionAnimationController.HideConfirmAsync(FusionAnimationController.AnimationType.Fusion).Subscribe().AddTo(this);
			return;
		}

		if (!iconManager.IsFixedBaseCharacter.Value)
		{
			return;
		}

		// The base stays chosen; only the materials are let go.
		var baseCharacter = iconManager.BaseCharacter.Value;
		// Reset clears the base and the materials, so the base is added back and the gold and gain
		// totals are zeroed.
		iconManager.Reset();
		iconManager.Add(baseCharacter);
		this._useGold = this._addExp = this._addSkillLevel = this._addLuck = this._addPlusHp = this._addPlusAttack = this._addPlusDefense = 0;
		this.BaseCharacterPrefabController.Reset();
		this.FusionAnimationController.SelectBaseAsync(FusionAnimationController.AnimationType.Fusion).Subscribe().AddTo(this);
		this.ResetDisplay(false);
	}

	/// <summary>
	/// 最初の押下で確認を表示し、確認中の押下で強化する
	/// </summary>
	private void Execute()
	{
		var iconManager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
		// Nothing happens until the base is fixed and at least one material is chosen.
		if (!iconManager.IsFixedBaseCharacter.Value || iconManager.SelectedCharacters.Count == 0)
		{
			return;
		}

		if (!this._isConfirm)
		{
			this._isConfirm = true;
			this.FusionAnimationController.ShowConfirmAsync(FusionAnimationController.AnimationType.Fusion).Subscribe().AddTo(this);
			GlobalSceneHistory.AddAction(this.Back);
			return;
		}

		// The second press, made while confirming, goes on to CheckAlreadyFusion.
		this.CheckAlreadyFusion();
	}

	private void FusionRequestApi()
	{
		SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
		ObservableAPI.PostApiAsync<PartyFusionParameter, PartyFusionResult>("api/PartyApi/Fusion", this._param)
			.Subscribe(result =>
			{
				// The running flag is cleared before OnSuccessFusion runs.
				this._isFusionRunning = false;
				this.OnSuccessFusion(result);
			}, ex =>
			{
				// A retry resends the same _param, and the running flag is kept for it.
				ApiUtil.OnFail(ex, this.FusionRequestApi, false, false, null, () => this._isFusionRunning = false);
			})
			.AddTo(this);
	}

	/// <summary>
	/// 強化演出を閉じてベース選択に戻る
	/// </summary>
	private void CloseEffect()
	{
		// The switch hides the effect and shows the selection panel; one callback turns the global
		// header and footer back on, and the other resets the base display and plays the
		// hide-confirm and then the select-base animations in order.
		base.StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
			new[] { this.FusionEffectPrefabController.gameObject },
			new[] { this.SelectPanel },
			GlobalNavigatorSettings.Instance.PageTitle,
			string.Empty,
			null,
			() =>
			{
				GlobalNavigatorSettings.Instance.ShowGlobalHeader = true;
				GlobalNavigatorSettings.Instance.ShowGlobalFooter = true;
			},
			() =>
			{
				this.BaseCharacterPrefabController.Reset();
				this.FusionAnimationController.HideConfirmAsync(FusionAnimationController.AnimationType.Fusion)
					.SelectMany(_ => this.FusionAnimationController.SelectBaseAsync(FusionAnimationController.AnimationType.Fusion))
					.Subscribe()
					.AddTo(this);
				this.ResetDisplay(false);
			}));
	}

	/// <summary>
	/// 同じベースキャラクターで続けて強化する
	/// </summary>
	private void ContinueFusion()
	{
		// The base's id survives the reload in GlobalObject, where Start picks it up.
		GlobalObject.Instance.ContinueFusionEquipId = this._param.EquipId;
		SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyFusionScene");
	}
}
