/*
 * Drives the character fusion screen. It lists the owned characters as icons, checks each tap to
 * choose a base character and then the material characters, and shows a preview of the gold, exp,
 * skill level, luck and plus values the fusion would add. When the player goes ahead it warns
 * about risky materials, sends the fusion request, writes the returned stats back onto the base
 * character and its deck copies, and plays the result animation. The CharacterIconManager
 * singleton holds the chosen base and materials. This class keeps the running preview totals,
 * which are cleared once the fusion sequence finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Party;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class UIPartyFusionManager : SingletonMonoBehaviour<UIPartyFusionManager>
{
	private const string EventSystem = "EventSystem";

    public Transform CharacterDetailParent;

    public GameObject CharacterDetailPrefab;

    public CanvasGroup MainCanvasCanvasGroup;

    public GameObject SelectPanel;

    public BaseCharacterPrefabController BaseCharacterPrefabController;

    public FusionBaseCharacterMenuPrefabController FusionBaseCharacterMenuPrefabController;

    public FusionEffectPrefabController FusionEffectPrefabController;

    public CharacterScrollViewPrefabController CharacterScrollView;

    public UIScrollViewController UIScrollViewController;

    public GameObject CharacterIconPrefab;

    public Button BaseCharacterSelectButton;

    public Text InformationUseGold;

    public Text InformationGetExp;

    public Text InformationSelectCountLabel;

    public Text InformationSelectCount;

    public Button InformationBackButton;

    public Button InformationExecuteButton;

    public Text InformationExecuteButtonText;

    public FusionAnimationController FusionAnimationController;

    public AnimationClip[] AnimationClips;

    /// <summary>
    /// Picked by name from AnimationClips in OnSuccessFusion; it stays null when no clip name
    /// matches.
    /// </summary>
    public AnimationClip AnimationClip { get; private set; }

    /// <summary>
    /// A single request object reused for every fusion; ExecuteFusion overwrites both of its id
    /// fields before each request.
    /// </summary>
    private PartyFusionParameter _param = new PartyFusionParameter();

    private CharacterDetailPrefabController _characterDetailPrefabController;

    /// <summary>
    /// Running preview totals for the current material selection. AddFusionResult and
    /// RemoveFusionResult change them step by step, and the fusion's end callback sets all of them
    /// back to zero.
    /// </summary>
    private int _useGold;

    private int _addExp;

    private int _addSkillLevel;

    private int _addLuck;

    private int _addPlusHp;

    private int _addPlusAttack;

    private int _addPlusDefense;

    private bool _isConfirm;

    public static bool Ready;

    /// <summary>
    /// Ids of characters in use in raid, arena and holy-war battles. A null array skips that check
    /// entirely.
    /// </summary>
    private long[] _raidAttendEquipIds;

    private long[] _arenaAttendEquipIds;

    private long[] _gvgAttendEquipIds;

    private UnityEngine.EventSystems.EventSystem _eventSystem;

    /// <summary>
    /// Set by ExecuteFusion so a second call returns at once instead of sending a duplicate
    /// request.
    /// </summary>
    private bool _isFusionRunning;

	/// <summary>
	/// Row callback for the flat list; the row index is passed through so the icon can track its
	/// selection position.
	/// </summary>
	private void SetDataToScrollView(GameObject targetObj, UserEquipCharacterDto data, int index)
	{
		this.SetCharacterIcon(targetObj, data, index);
	}

	/// <summary>
	/// Row callback for grouped sorts: it registers the group under parentIndex, then creates one
	/// child icon for each character in the group.
	/// </summary>
	private void SetDataToScrollViewGrouping(GameObject targetObj, CharacterIconGroupingStruct data, int parentIndex)
	{
		CharacterIconGroupingPrefabController groupController = targetObj.GetComponent<CharacterIconGroupingPrefabController>();
		groupController.Set(data);
		this.CharacterScrollView.AddCharacterIconParentController(parentIndex, groupController);
		foreach (UserEquipCharacterDto userEquipCharacterDto in data.EquipCharacters)
		{
			GameObject characterIcon = UnityEngine.Object.Instantiate<GameObject>(this.CharacterScrollView.CharacterIconPrefab);
			characterIcon.transform.SetParent(groupController.CharacterIconParent, false);
			// The index returned by the scroll view identifies this icon among all icons under the
			// parent, and it is handed to the icon setup.
			int index = this.CharacterScrollView.AddCharacterIcon(characterIcon, parentIndex);
			this.SetCharacterIcon(gameObject, userEquipCharacterDto, index);
		}
	}

	/// <summary>
	/// Marks party membership, dims characters that can no longer grow, wires the tap and detail
	/// handlers, and finally draws the base or material marker.
	/// </summary>
	private void SetCharacterIcon(GameObject characterIcon, UserEquipCharacterDto data, int index = 0)
	{
		CharacterIconController characterIconController = characterIcon.GetComponent<CharacterIconController>();
		// Regular decks are always checked, but the arena deck is checked only when it and its
		// details exist. Only regular-deck membership later blocks use as a material; arena-deck
		// membership only shows the in-party icon.
		bool isContains = GlobalObject.Instance.UserDecks.Any((UserDeckDto x) => x.UserDeckDetails.Any((UserDeckDetailDto z) => z.EquipCharacterId == data.Id));
		bool isInArenaDeck = false;
		if (GlobalObject.Instance.UseArenaDeck != null && GlobalObject.Instance.UseArenaDeck.UserDeckDetails != null)
		{
			isInArenaDeck = GlobalObject.Instance.UseArenaDeck.UserDeckDetails.Any((UserDeckDetailDto z) => z.EquipCharacterId == data.Id);
		}
		characterIconController.SetInPartyIcon(isContains || isInArenaDeck);
		bool isMaxAll = false;
		CharacterMasterDto characterMasterDto = data.CharacterMasterDto;
		// A character counts as fully maxed only when every cap is reached: level, luck for its
		// rarity, all three plus values and skill level. If the master has no skill, the character
		// is never treated as maxed, even when every other cap is reached.
		if (data.MaxLevel <= data.Level && CharacterStatusManager.GetMaxLuck(characterMasterDto.Rarity) <= data.PlusLuck && characterMasterDto.MaxPlusHp <= data.PlusHitPoint && characterMasterDto.MaxPlusAttack <= data.PlusAttack && characterMasterDto.MaxPlusDefense <= data.PlusDefense && characterMasterDto.SkillMasterDto != null && characterMasterDto.SkillMasterDto.MaxLevel <= data.SkillLevel)
		{
			characterIconController.CanvasGroup.alpha = 0.5f;
			isMaxAll = true;
		}
		// Tap handler. While no base is fixed it only rejects non-Normal use types and fully maxed
		// characters. Once a base is fixed it applies the material checks in order: the base
		// itself, party members, locked characters, then raid, arena and holy-war use.
		characterIconController.Set(data, true, delegate
		{
			if (!SingletonMonoBehaviour<CharacterIconManager>.Instance.IsFixedBaseCharacter.Value && data.CharacterMasterDto.CharacterUseType != CharacterUseType.Normal)
			{
				NoticeManager.Instance.Error("ベースには選択できないキャラクターです。", null, "閉じる");
				return;
			}
			if (!SingletonMonoBehaviour<CharacterIconManager>.Instance.IsFixedBaseCharacter.Value && isMaxAll)
			{
				NoticeManager.Instance.CreateNoticeShort("選択できません", string.Join(Environment.NewLine, new string[]
				{
					"レベル、ラック、プラス値全てが最大のため",
					"ベースに選択することができません。"
				}), "OK", null, string.Empty, null, null, null);
				return;
			}
			if (SingletonMonoBehaviour<CharacterIconManager>.Instance.IsFixedBaseCharacter.Value)
			{
				if (SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value.Id == data.Id)
				{
					NoticeManager.Instance.Error("選択中のキャラクターです。", null, "閉じる");
					return;
				}
				if (isContains)
				{
					NoticeManager.Instance.Error("パーティに編成中です。", null, "閉じる");
					return;
				}
				long[] selectedIds = (from x in SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters
					select x.Id).ToArray<long>();
				// A locked character that is already selected passes this check, so it can still
				// be tapped to deselect it.
				if (!selectedIds.Contains(data.Id) && data.Lock)
				{
					NoticeManager.Instance.CreateNoticeShort("選択できません", "ロックされているため選択できません。", "OK", null, string.Empty, null, null, null);
					return;
				}
				if (this._raidAttendEquipIds != null && this._raidAttendEquipIds.Contains(data.Id))
				{
					NoticeManager.Instance.CreateNoticeShort("選択できません", string.Join(Environment.NewLine, new string[]
					{
						"レイドバトルで使用中のため、",
						"素材に使うことができません。"
					}), "OK", null, string.Empty, null, null, null);
					return;
				}
				if (this._arenaAttendEquipIds != null && this._arenaAttendEquipIds.Contains(data.Id))
				{
					NoticeManager.Instance.CreateNoticeShort("選択できません", string.Join(Environment.NewLine, new string[]
					{
						"アリーナバトルで使用中のため、",
						"素材に使うことができません。"
					}), "OK", null, string.Empty, null, null, null);
					return;
				}
				if (this._gvgAttendEquipIds != null && this._gvgAttendEquipIds.Contains(data.Id))
				{
					NoticeManager.Instance.CreateNoticeShort("選択できません", string.Join(Environment.NewLine, new string[]
					{
						"聖戦で使用中のため、",
						"素材に使うことができません。"
					}), "OK", null, string.Empty, null, null, null);
					return;
				}
			}
			// These two checks also run while the base is being chosen. A character in raid or
			// holy-war use can therefore be neither base nor material, while arena use blocks only
			// material selection.
			if (this._raidAttendEquipIds != null && this._raidAttendEquipIds.Contains(data.Id))
			{
				NoticeManager.Instance.CreateNoticeShort("強化できません", string.Join(Environment.NewLine, new string[]
				{
					"レイドバトルで使用中のため、",
					"現在は強化を行うことができません。"
				}), "OK", null, string.Empty, null, null, null);
				return;
			}
			if (this._gvgAttendEquipIds != null && this._gvgAttendEquipIds.Contains(data.Id))
			{
				NoticeManager.Instance.CreateNoticeShort("強化できません", string.Join(Environment.NewLine, new string[]
				{
					"聖戦で使用中のため、",
					"現在は強化を行うことができません。"
				}), "OK", null, string.Empty, null, null, null);
				return;
			}
			// Reached only when every check above has passed.
			characterIconController.OnClick();
		}, delegate
		{
			if (GlobalObject.Instance.IsTutorial)
			{
				return;
			}
			characterIconController.HideNew();
			this.SwitchPanel(UIPartyFusionManager.Panel.CharacterDetail, data);
			GlobalSceneHistory.AddAction(delegate
			{
				this.SwitchPanel(UIPartyFusionManager.Panel.Select, data);
			});
		}, index, true);
		characterIconController.SetAdditionalForFusion();
		// Uses Unity's object truth test, so a destroyed or absent manager skips the marker step.
		if (!SingletonMonoBehaviour<CharacterIconManager>.Instance)
		{
			return;
		}
		if (SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value == null)
		{
			return;
		}
		// Marker 0 means the base; materials are numbered from 1 by their position in
		// SelectedCharacters, so the third selected character (IndexOf 2) shows 3.
		if (SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value.Id == data.Id)
		{
			characterIconController.SetSelectIcon(0);
		}
		else if ((from x in SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters
			select x.Id).Contains(data.Id))
		{
			UserEquipCharacterDto item = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.First((UserEquipCharacterDto x) => x.Id == data.Id);
			int selectedIndex = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.IndexOf(item);
			characterIconController.SetSelectIcon(selectedIndex + 1);
		}
	}

	/// <summary>
	/// Builds a warning text from two checks. With no warning it fuses at once; otherwise the
	/// confirm dialog's confirm button calls ExecuteFusion.
	/// </summary>
	private void CheckAlreadyFusion()
	{
		string text = string.Empty;
		if (PartyUtil.ExistsAlreadyFusion(SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters))
		{
			text = string.Join(Environment.NewLine, new string[]
			{
				"強化済みのキャラクターが",
				"素材に含まれています。"
			});
		}
		UserEquipCharacterDto baseCharacter = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value;
		int maxLuck = CharacterStatusManager.GetMaxLuck(baseCharacter.CharacterMasterDto.Rarity);
		// Example: max luck 10, current PlusLuck 8 and _addLuck 5 give 13, so the notice says it
		// goes 3 over the cap. When there is no first warning, the joined text begins with an
		// empty line.
		if (maxLuck < baseCharacter.PlusLuck + this._addLuck)
		{
			text = string.Join(Environment.NewLine, new string[]
			{
				text,
				string.Format("※ラックの最大値を{0}超過します。", baseCharacter.PlusLuck + this._addLuck - maxLuck),
				"超過分は切り捨てられます。"
			});
		}
		if (string.IsNullOrEmpty(text))
		{
			this.ExecuteFusion();
		}
		else
		{
			NoticeManager.Instance.CreateNoticeShort("強化確認", string.Join(Environment.NewLine, new string[]
			{
				text,
				string.Empty,
				"本当によろしいですか？"
			}), "強化する", this.ExecuteFusion, "キャンセル", null, null, null);
		}
	}

	/// <summary>
	/// The base and material ids are read from the icon manager at the moment of sending, not when
	/// they were chosen.
	/// </summary>
	private void ExecuteFusion()
	{
		if (this._isFusionRunning)
		{
			return;
		}
		this._isFusionRunning = true;
		this._param.EquipId = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value.Id;
		this._param.MaterialIds = (from x in SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters
			select x.Id).ToArray<long>();
		this.FusionRequestApi();
	}

	/// <summary>
	/// Copies the returned stats onto the base character, then onto each deck entry that holds the
	/// same equip id. It then starts the panel switch, whose callbacks show the effect and clean
	/// up.
	/// </summary>
	private void OnSuccessFusion(PartyFusionResult result)
	{
		if (GlobalObject.Instance.IsTutorial)
		{
			GlobalObject.Instance.TutorialUser.TutorialStatus = TutorialState.PartyMemberChange;
		}
		UserEquipCharacterDto baseCharacter = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value;
		baseCharacter.Level = result.AfterCharacter.Level;
		baseCharacter.Exp = result.AfterCharacter.Exp;
		baseCharacter.SkillLevel = result.AfterCharacter.SkillLevel;
		baseCharacter.PlusLuck = result.AfterCharacter.PlusLuck;
		baseCharacter.PlusHitPoint = result.AfterCharacter.PlusHitPoint;
		baseCharacter.PlusAttack = result.AfterCharacter.PlusAttack;
		baseCharacter.PlusDefense = result.AfterCharacter.PlusDefense;
		baseCharacter.FusionSellMasterDto = result.AfterCharacter.FusionSellMasterDto;
		baseCharacter.AdjustStatus();
		// Flattens the details of every deck, keeps those pointing at the base character's id, and
		// takes their character objects. Those objects are updated separately from baseCharacter.
		UserEquipCharacterDto[] partyCharacters = (from x in (from x in GlobalObject.Instance.UserDecks.SelectMany((UserDeckDto x) => x.UserDeckDetails)
			where x.EquipCharacterId == baseCharacter.Id
			select x).ToArray<UserDeckDetailDto>()
		select x.UserEquipCharacter).ToArray<UserEquipCharacterDto>();
		partyCharacters.ForEach(delegate(UserEquipCharacterDto x)
		{
			x.Level = baseCharacter.Level;
			x.Exp = baseCharacter.Exp;
			x.SkillLevel = baseCharacter.SkillLevel;
			x.PlusLuck = baseCharacter.PlusLuck;
			x.PlusHitPoint = baseCharacter.PlusHitPoint;
			x.PlusAttack = baseCharacter.PlusAttack;
			x.PlusDefense = baseCharacter.PlusDefense;
			x.AdjustStatus();
		});
		// Any result other than 大成功 plays the normal success animation.
		AnimationParameter animationParameter = (result.FusionResult != FusionResult.大成功) ? AnimationParameter.FusionSuccess : AnimationParameter.FusionGreatSuccess;
		string clipName = ClientConst.AnimationClipNames.GetValueOrDefault(animationParameter, string.Empty);
		this.AnimationClip = this.AnimationClips.FirstOrDefault((AnimationClip x) => x.name == clipName);
		string trigger;
		// With no trigger for this result the method returns before switching panels, so gold,
		// materials and totals are left unchanged.
		if (!ClientConst.AnimationTriggerNames.TryGetValue(animationParameter, out trigger))
		{
			return;
		}
		GlobalNavigatorController navigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
		// The three callbacks go to the navigator's panel switch. onStart hides the global header
		// and footer, onAfter fills the effect view, and onEnd applies the local bookkeeping and
		// fires the animation trigger.
		UnityEngine.Events.UnityAction onStart = delegate()
		{
			GlobalNavigatorSettings.Instance.ShowGlobalHeader = false;
			GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
		};
		UnityEngine.Events.UnityAction onAfter = delegate()
		{
			Dictionary<int, UserEquipCharacterDto> afterStatuses = new Dictionary<int, UserEquipCharacterDto>();
			// Builds one status entry for each level from before to after, ends included. A jump
			// from 5 to 8 gives keys 5, 6, 7 and 8, and no level change gives one entry.
			for (int i = result.BeforeCharacter.Level; i <= result.AfterCharacter.Level; i++)
			{
				UserEquipCharacterDto levelStatus = new UserEquipCharacterDto();
				levelStatus.Level = i;
				levelStatus.CharacterStatusType = result.BeforeCharacter.CharacterStatusType;
				levelStatus.CharacterMasterDto = result.BeforeCharacter.CharacterMasterDto;
				levelStatus.AdjustStatus();
				afterStatuses.Add(i, levelStatus);
			}
			// The material list is still filled here because it is only cleared in onEnd.
			this.FusionEffectPrefabController.SetFusion(result.BeforeCharacter, result.BeforeExp, result.AfterCharacter, result.AfterExp, SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.ToArray<UserEquipCharacterDto>(), afterStatuses);
			SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
		};
		UnityEngine.Events.UnityAction onEnd = delegate()
		{
			// Gold is reduced by the locally computed preview cost, not by a value from the
			// result.
			GlobalObject.Instance.UserInfo.Gold -= this._useGold;
			List<long> ids = (from x in SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters
				select x.Id).ToList<long>();
			GlobalObject.Instance.RemoveUserEquipCharacters(ids);
			// The stored selection indexes must be used before Reset below clears them.
			SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacterIndexes.ForEach(delegate(int x)
			{
				this.UIScrollViewController.DeleteItem(x);
			});
			SingletonMonoBehaviour<CharacterIconManager>.Instance.Reset();
			// The chained assignment sets all seven preview totals to zero.
			this._useGold = (this._addExp = (this._addSkillLevel = (this._addLuck = (this._addPlusHp = (this._addPlusAttack = (this._addPlusDefense = 0))))));
			this._isConfirm = false;
			this.FusionEffectPrefabController.Animator.SetTrigger(trigger);
		};
		base.StartCoroutine(navigator.SwitchPanel(new GameObject[]
		{
			this.SelectPanel
		}, new GameObject[]
		{
			this.FusionEffectPrefabController.gameObject
		}, string.Empty, string.Empty, null, onStart, onAfter, onEnd));
	}

	/// <summary>
	/// Adds one material's effect to the preview totals. Same-element materials give 1.5 times
	/// their fusion exp, cut to an integer: FusionExp 101 gives 151.5, which becomes 151.
	/// </summary>
	private void AddFusionResult(UserEquipCharacterDto baseCharacter, UserEquipCharacterDto addedCharacter)
	{
		double exp = (baseCharacter.CharacterMasterDto.Element != addedCharacter.CharacterMasterDto.Element) ? (double)addedCharacter.FusionSellMasterDto.FusionExp : ((double)addedCharacter.FusionSellMasterDto.FusionExp * 1.5);
		this._addExp += (int)exp;
		// Gold is recalculated from the whole current selection, so SelectedCharacters must
		// already include this material when this runs.
		this._useGold = CharacterStatusManager.CalcFusionGold(baseCharacter, SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.ToArray<UserEquipCharacterDto>());
		// A matching skill id raises the skill preview by one only while the base is below its max
		// skill level. The count is not capped here, so several matching materials can push it
		// past the max.
		if (baseCharacter.CharacterMasterDto.SkillMasterDto != null && addedCharacter.CharacterMasterDto.SkillMasterDto != null && baseCharacter.CharacterMasterDto.SkillId == addedCharacter.CharacterMasterDto.SkillId && baseCharacter.SkillLevel != baseCharacter.CharacterMasterDto.SkillMasterDto.MaxLevel)
		{
			this._addSkillLevel++;
		}
		// Plus values and luck carry over only from a material of the same series.
		if (baseCharacter.CharacterMasterDto.SeriesId == addedCharacter.CharacterMasterDto.SeriesId)
		{
			this._addLuck += addedCharacter.PlusLuck;
			this._addPlusHp += addedCharacter.PlusHitPoint;
			this._addPlusAttack += addedCharacter.PlusAttack;
			this._addPlusDefense += addedCharacter.PlusDefense;
		}
	}

	/// <summary>
	/// Mirrors AddFusionResult with negated exp. The int cast truncates toward zero, so -151.5
	/// becomes -151 and exactly cancels the earlier +151.
	/// </summary>
	private void RemoveFusionResult(UserEquipCharacterDto baseCharacter, UserEquipCharacterDto removedCharacter)
	{
		double exp = (baseCharacter.CharacterMasterDto.Element != removedCharacter.CharacterMasterDto.Element) ? ((double)-removedCharacter.FusionSellMasterDto.FusionExp) : ((double)-removedCharacter.FusionSellMasterDto.FusionExp * 1.5);
		this._addExp += (int)exp;
		this._useGold = CharacterStatusManager.CalcFusionGold(baseCharacter, SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.ToArray<UserEquipCharacterDto>());
		// The same skill condition as when adding, so a removal undoes a matching earlier
		// increment as long as the base skill level is unchanged.
		if (baseCharacter.CharacterMasterDto.SkillMasterDto != null && removedCharacter.CharacterMasterDto.SkillMasterDto != null && baseCharacter.CharacterMasterDto.SkillId == removedCharacter.CharacterMasterDto.SkillId && baseCharacter.SkillLevel != baseCharacter.CharacterMasterDto.SkillMasterDto.MaxLevel)
		{
			this._addSkillLevel--;
		}
		if (baseCharacter.CharacterMasterDto.SeriesId == removedCharacter.CharacterMasterDto.SeriesId)
		{
			this._addLuck -= removedCharacter.PlusLuck;
			this._addPlusHp -= removedCharacter.PlusHitPoint;
			this._addPlusAttack -= removedCharacter.PlusAttack;
			this._addPlusDefense -= removedCharacter.PlusDefense;
		}
	}

	/// <summary>
	/// Turns the previewed exp into a projected level using the level table for the base
	/// character's rarity. Without a table for that rarity it returns early, and the information
	/// labels are not refreshed either.
	/// </summary>
	private void UpdateFusionResult()
	{
		UserEquipCharacterDto baseCharacter = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value;
		Rarity rarity = (Rarity)baseCharacter.CharacterMasterDto.Rarity;
		LevelMasterDto[] levelMasters;
		if (!GlobalObject.Instance.LevelMasters.TryGetValue(rarity, out levelMasters))
		{
			return;
		}
		int level = CharacterStatusManager.CalcLevel(levelMasters, baseCharacter.Exp + this._addExp);
		this.BaseCharacterPrefabController.SetAdditional(level, this._addExp, this._addSkillLevel, this._addLuck, this._addPlusHp, this._addPlusAttack, this._addPlusDefense);
		this.UpdateInformation();
	}

	private void UpdateInformation()
	{
		this.InformationUseGold.text = string.Format("{0}", this._useGold);
		this.InformationGetExp.text = this._addExp.ToString();
		// Shows selected over maximum, with the selected count in yellow rich text.
		this.InformationSelectCount.text = string.Format("<color=yellow>{0}</color>/{1}", SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.Count<UserEquipCharacterDto>(), SingletonMonoBehaviour<CharacterIconManager>.Instance.MaxSelectItemCount);
	}

	/// <summary>
	/// Wraps from page 1 to the last page, then rebuilds the list while keeping the new page.
	/// </summary>
	private void MoveLeft()
	{
		this.UIScrollViewController.CurrentPage = ((this.UIScrollViewController.CurrentPage != 1) ? (this.UIScrollViewController.CurrentPage -= 1) : this.UIScrollViewController.MaxPage);
		this.ResetDisplay(false);
	}

	private void MoveRight()
	{
		// Wraps from the last page back to page 1.
		this.UIScrollViewController.CurrentPage = ((this.UIScrollViewController.CurrentPage != this.UIScrollViewController.MaxPage) ? (this.UIScrollViewController.CurrentPage += 1) : 1);
		this.ResetDisplay(false);
	}

	public void ResetDisplay(bool bySorted = false)
	{
		// Clears the old icons and recomputes the page count before choosing which page to show.
		this.UIScrollViewController.ClearContents();
		this.UIScrollViewController.MaxPage = this.CharacterScrollView.GetMaxPage(null);
		// After a sort, when there is only one page, or when the list shrank below the current
		// page, the view returns to page 1; otherwise the current page is kept.
		this.UIScrollViewController.CurrentPage = ((this.UIScrollViewController.MaxPage == 1 || bySorted || this.UIScrollViewController.CurrentPage > this.UIScrollViewController.MaxPage) ? 1 : this.UIScrollViewController.CurrentPage);
		base.StartCoroutine(this.Display());
	}

	/// <summary>
	/// Waits for the scroll view data to be ready, then builds one of four layouts. Grouped or flat
	/// rows depend on whether the current sort display is a grouping one. A single page uses a
	/// plain vertical view, and more pages use a pager wired to MoveLeft and MoveRight. Flat lists
	/// show 50 characters per page.
	/// </summary>
	private IEnumerator Display()
	{
		yield return base.StartCoroutine(this.CharacterScrollView.PrepareScrollView());
		if (this.UIScrollViewController.MaxPage <= 1)
		{
			if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
			{
				yield return base.StartCoroutine(this.UIScrollViewController.CreateScrollView<CharacterIconGroupingStruct>(this.CharacterScrollView.GetGroupingDataByCurrentPage(this.UIScrollViewController.CurrentPage, null), this.CharacterScrollView.CharacterIconGroupingPrefab, this.SetDataToScrollViewGrouping, ScrollViewType.Vertical, null, null));
			}
			else
			{
				yield return base.StartCoroutine(this.UIScrollViewController.CreateScrollView<UserEquipCharacterDto>(this.CharacterScrollView.TrimedCharacters.Paginate(50, this.UIScrollViewController.CurrentPage), this.CharacterScrollView.CharacterIconPrefab, this.SetDataToScrollView, ScrollViewType.Vertical, null, null));
			}
		}
		else if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
		{
			yield return base.StartCoroutine(this.UIScrollViewController.CreateScrollView<CharacterIconGroupingStruct>(this.CharacterScrollView.GetGroupingDataByCurrentPage(this.UIScrollViewController.CurrentPage, null), this.CharacterScrollView.CharacterIconGroupingPrefab, this.SetDataToScrollViewGrouping, ScrollViewType.VerticalPager, this.MoveLeft, this.MoveRight));
		}
		else
		{
			yield return base.StartCoroutine(this.UIScrollViewController.CreateScrollView<UserEquipCharacterDto>(this.CharacterScrollView.TrimedCharacters.Paginate(50, this.UIScrollViewController.CurrentPage), this.CharacterScrollView.CharacterIconPrefab, this.SetDataToScrollView, ScrollViewType.VerticalPager, this.MoveLeft, this.MoveRight));
		}
		yield break;
	}

	/// <summary>
	/// Select returns from the detail panel and shows the footer again once the switch ends.
	/// CharacterDetail hides the footer first, then fills the detail view, whose back callback
	/// returns to Select.
	/// </summary>
	private void SwitchPanel(UIPartyFusionManager.Panel nextPanel, UserEquipCharacterDto userEquipCharacter = null)
	{
		switch (nextPanel)
		{
		case UIPartyFusionManager.Panel.Select:
		{
			GlobalNavigatorController navigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
			UnityEngine.Events.UnityAction onEnd = delegate()
			{
				GlobalNavigatorSettings.Instance.ShowGlobalFooter = true;
			};
			base.StartCoroutine(navigator.SwitchPanel(new GameObject[]
			{
				this._characterDetailPrefabController.gameObject
			}, new GameObject[]
			{
				this.SelectPanel
			}, GlobalNavigatorSettings.Instance.PageTitle, string.Empty, null, null, null, onEnd));
			break;
		}
		case UIPartyFusionManager.Panel.CharacterDetail:
		{
			GlobalNavigatorController navigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
			UnityEngine.Events.UnityAction onStart = delegate()
			{
				GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
			};
			UnityEngine.Events.UnityAction onAfter = delegate()
			{
				// The detail view is filled only after the panel switch, with the character passed
				// in by the caller.
				this._characterDetailPrefabController.Set(userEquipCharacter, delegate
				{
					this.SwitchPanel(UIPartyFusionManager.Panel.Select, null);
				}, true, null);
			};
			base.StartCoroutine(navigator.SwitchPanel(new GameObject[]
			{
				this.SelectPanel
			}, new GameObject[]
			{
				this._characterDetailPrefabController.gameObject
			}, "キャラクター詳細", string.Empty, null, onStart, onAfter, null));
			break;
		}
		}
	}

	/// <summary>
	/// The two panels this screen switches between.
	/// </summary>
	private enum Panel
	{
		Select,
		CharacterDetail
	}
}
