/*
 * Builds the confirmation view for turning one equipped character into its evolved or rebirthed
 * form. Start creates the icon, attack motion, burst, passive skill, skill and material child
 * views, and starts a per-frame spin of the transform image. The Set coroutine waits until those
 * child views exist. It then reads master and user data from the UIPartyEvolutionRebirthManager
 * singleton and GlobalObject, builds a preview of the resulting character, fills the material
 * slots and computes the gold cost. It finishes by running Validation, which decides CanExecute,
 * the alert text and the alert voice. UseGold, TransformType, CanExecute and the alert voice keep
 * their defaults or earlier values until a call to Set gets that far.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class EvolutionRebirthConfirmPrefabController : MonoBehaviour
{
	public Transform BeforeCharacterIconParent;
	public Transform AfterCharacterIconParent;
	public GameObject CharacterIconPrefab;
	public Text BeforeCharacterRarityText;
	public Text AfterCharacterRarityText;

	private CharacterIconController _beforeCharacterIconController;
	private CharacterIconController _afterCharacterIconController;

	public Transform CharacterAttackMotionParent;
	public GameObject CharacterAttackMotionPrefab;
	private CharacterAttackMotionController _characterAttackMotionController;

	public Transform CharacterBurstParent;
	public GameObject CharacterBurstPrefab;
	private CharacterBurstController _characterBurstController;

	public Transform CharacterPassiveSkillParent;
	public GameObject CharacterPassiveSkillPrefab;
	private CharacterPassiveSkillController _characterPassiveSkillController;

	public Transform CharacterSkillParent;
	public GameObject CharacterSkillPrefab;
	private CharacterSkillController _characterSkillController;

	public Text MaterialTitle;
	public Transform[] MaterialPrefabParents;
	public GameObject MaterialPrefab;
	/// <summary>
	/// Filled in Start with at most one slot per MaterialPosition value, paired by index with
	/// MaterialPrefabParents. Set waits until it holds one entry for each of the five positions, so
	/// Set only gets past its wait when at least five parents are assigned.
	/// </summary>
	private readonly Dictionary<MaterialPosition, EvolutionRebirthMaterialPrefabController> _materialPrefabControllers = new Dictionary<MaterialPosition, EvolutionRebirthMaterialPrefabController>();

	/// <summary>
	/// Written in each branch of Set's switch from the evolution or rebirth price masters, and
	/// passed to Validation for the gold check.
	/// </summary>
	public int UseGold { get; private set; }
	public TransformType TransformType { get; private set; }
	/// <summary>
	/// Written by GetAfterEquipCharacterAndSetParameters: the rarity-based max level for rarity 6
	/// characters, otherwise 1.
	/// </summary>
	public int AfterCharacterLevel { get; private set; }
	/// <summary>
	/// Starts each Validation run as false, and becomes true only after the level, gold, deck cost
	/// and material checks all pass.
	/// </summary>
	public bool CanExecute { get; private set; }

	public Text AfterHpText;
	public Text AfterAttackText;
	public Text AfterDefenseText;
	public Text AfterCostText;
	public Text AlertText;
	public Image ArrowImage;
	public Image TransformImage;
	/// <summary>
	/// Index 0 is shown for evolution and index 1 for rebirth, so the array needs at least two
	/// sprites.
	/// </summary>
	public Sprite[] TransformSprites;

	/// <summary>
	/// Null means there is nothing to play. Only evolution failures on the level, gold or material
	/// checks set a voice; rebirth failures and the cost-over failure leave it null.
	/// </summary>
	private Voice? _alertVoice = null;
	/// <summary>
	/// Holds the subscription of the voice that is currently playing, so a new PlayAlertVoice call
	/// can cancel it first.
	/// </summary>
	private System.IDisposable _voiceDisposable;

	/// <summary>
	/// Creates the child views that Set waits for, one material slot per parent.
	/// </summary>
	private void Start()
	{
		_beforeCharacterIconController = CreateChild<CharacterIconController>(CharacterIconPrefab, BeforeCharacterIconParent);
		_afterCharacterIconController = CreateChild<CharacterIconController>(CharacterIconPrefab, AfterCharacterIconParent);
		_characterAttackMotionController = CreateChild<CharacterAttackMotionController>(CharacterAttackMotionPrefab, CharacterAttackMotionParent);
		_characterBurstController = CreateChild<CharacterBurstController>(CharacterBurstPrefab, CharacterBurstParent);
		_characterPassiveSkillController = CreateChild<CharacterPassiveSkillController>(CharacterPassiveSkillPrefab, CharacterPassiveSkillParent);
		_characterSkillController = CreateChild<CharacterSkillController>(CharacterSkillPrefab, CharacterSkillParent);

		// Enum.GetValues returns the values sorted by their numeric value, so parent 0 gets First,
		// parent 1 gets Secound, and so on. The loop stops at whichever of the two arrays is
		// shorter.
		var positions = (MaterialPosition[])System.Enum.GetValues(typeof(MaterialPosition));
		for (var i = 0; i < positions.Length && i < MaterialPrefabParents.Length; i++)
		{
			_materialPrefabControllers[positions[i]] = CreateChild<EvolutionRebirthMaterialPrefabController>(MaterialPrefab, MaterialPrefabParents[i]);
		}

		// Calls Rotate once per frame, one degree each time, so the spin speed follows the frame
		// rate (60 fps gives 60 degrees per second). AddTo(this) ends the subscription when this
		// object is destroyed.
		Observable.EveryUpdate().Select(_ => Unit.Default).Subscribe(Rotate).AddTo(this);
	}

	/// <summary>
	/// Passing false to SetParent keeps the prefab's local layout relative to the new parent
	/// instead of its world position. GetComponent returns null when the prefab lacks T, and Set's
	/// matching wait loop then never ends.
	/// </summary>
	private T CreateChild<T>(GameObject prefab, Transform parent) where T : Component
	{
		var child = Instantiate(prefab);
		child.transform.SetParent(parent, false);
		return child.GetComponent<T>();
	}

	/// <summary>
	/// Plays the voice of the check that failed last in Set, if it has one.
	/// </summary>
	public void PlayAlertVoice()
	{
		// No voice is set when no check has failed yet, or when the failed check has no voice.
		if (_alertVoice == null)
		{
			return;
		}

		// Disposing the previous subscription first means at most one alert voice runs at a time.
		if (_voiceDisposable != null)
		{
			_voiceDisposable.Dispose();
		}
		// The empty error handler means a failed playback is silently dropped. AddTo(this) stops
		// playback if this object is destroyed.
		_voiceDisposable = gameObject.PlayVoiceAsync(_alertVoice.Value).Subscribe(_ => { }, ex => { }).AddTo(this);
	}

    /// <summary>
    /// 各コントローラーの準備ができるまで待ってから表示を設定する
    /// </summary>
    /// <returns></returns>
    public System.Collections.IEnumerator Set(UserEquipCharacterDto baseEquipCharacter, TransformType type)
    {
        #region Wait

        // Start fills these fields on the object's first frame, so a Set started right after
        // instantiation yields here until Start has run.
        while (_beforeCharacterIconController == null || _afterCharacterIconController == null)
        {
            yield return null;
        }

        while (_characterAttackMotionController == null)
        {
            yield return null;
        }

        while (_characterBurstController == null)
        {
            yield return null;
        }

        while (_characterPassiveSkillController == null)
        {
            yield return null;
        }

        while (_characterSkillController == null)
        {
            yield return null;
        }

        // Counts the material slots against the five enum values, not against
        // MaterialPrefabParents.
        while (_materialPrefabControllers.Count() != System.Enum.GetValues(typeof (MaterialPosition)).Length)
        {
            yield return null;
        }

        #endregion

        // Supplies the master tables, price tables, user item counts and the precomputed "can
        // transform" lists used below and in Validation.
        var manager = SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance;
        var baseCharacterId = baseEquipCharacter.CharacterId;

        // ステータスレベルリセット
        _materialPrefabControllers.ForEach(x => x.Value.Reset());
        // Stored before the switch because Validation and SetEnabledButtons branch on it later.
        TransformType = type;

        UserEquipCharacterDto afterEquipCharacter = null;

        // Decides which branch of GetAfterEquipCharacterAndSetParameters builds the preview:
        // maximum base stats with a rarity-based level, or minimum base stats with level 1.
        var isSuperRarePlus = baseEquipCharacter.CharacterMasterDto.Rarity == 6; //進化素材がマスターに設定されていないので、本スクリプトでキャラ特性に依存して強引に設定する

        // Any type other than these two leaves afterEquipCharacter null, so Set exits at the guard
        // below without filling the views or validating.
        switch (type)
        {
            case TransformType.Evolution:

                MaterialTitle.text = "▼　進化に必要な素材一覧　▼";
                TransformImage.sprite = TransformSprites[0];
                ArrowImage.color = TransformImage.color = MaterialTitle.color = ClientConst.CommonYellowColor32;
                // 進化後の、いい感じのキャラを作る
                {
                    // Building the preview also writes the after-stat texts, so they are already
                    // updated even if the error exits below are taken.
                    var afterCharacterMaster = manager.AfterEvolutionCharacterMasters[baseCharacterId];
                    afterEquipCharacter = GetAfterEquipCharacterAndSetParameters(baseEquipCharacter, afterCharacterMaster, isSuperRarePlus);
                }

                var evolutionMaster = manager.EvolutionMasters.FirstOrDefault(x => x.CharacterId == baseCharacterId);
                // A missing evolution master shows an error notice and ends the coroutine. The
                // material slots then stay in the state the Reset call above left them in, and
                // Validation does not run.
                if (evolutionMaster == null)
                {
                    NoticeManager.Instance.Error(string.Join(System.Environment.NewLine, new[] {"描画の途中でエラーが発生しました。", "もう一度やり直してください。"}), null, "閉じる");
                    yield break;
                }

                // Slot N shows ItemIdN and ItemIdNCount from the evolution master; for example,
                // position Third shows ItemId3 with ItemId3Count.
                foreach (MaterialPosition materialPosition in System.Enum.GetValues(typeof (MaterialPosition)))
                {
                    var controller = _materialPrefabControllers.GetValueOrDefault(materialPosition);
                    if (controller == null)
                    {
                        NoticeManager.Instance.Error(string.Join(System.Environment.NewLine, new[] {"描画の途中でエラーが発生しました。", "もう一度やり直してください。"}), null, "閉じる");
                        yield break;
                    }
                    var itemId = 0;
                    var needCount = 0;

                    // 進化素材
                    switch (materialPosition)
                    {
                        case MaterialPosition.First:
                            itemId = evolutionMaster.ItemId1;
                            needCount = evolutionMaster.ItemId1Count;
                            break;
                        case MaterialPosition.Secound:
                            itemId = evolutionMaster.ItemId2;
                            needCount = evolutionMaster.ItemId2Count;
                            break;
                        case MaterialPosition.Third:
                            itemId = evolutionMaster.ItemId3;
                            needCount = evolutionMaster.ItemId3Count;
                            break;
                        case MaterialPosition.Fourth:
                            itemId = evolutionMaster.ItemId4;
                            needCount = evolutionMaster.ItemId4Count;
                            break;
                        case MaterialPosition.Fifth:
                            itemId = evolutionMaster.ItemId5;
                            needCount = evolutionMaster.ItemId5Count;
                            break;
                    }

                    // 持っている個数

                    var equipItem = manager.UserEquipEvolutionItems.FirstOrDefault(x => x.EvolutionItemMaster.Id == itemId);
                    // The owned count comes from the user's evolution item whose master id
                    // matches, or 0 when the user has none. Each slot fills in its own coroutine,
                    // and Set does not wait for these to finish.
                    StartCoroutine(controller.SetEvolutionMaterial(itemId, equipItem != null ? equipItem.ItemCount : 0, needCount));
                }

                // Either price master may be null when no row matches. It is passed on as is to
                // the gold calculation.
                var characterPriceMaster = manager.EvolutionCharacterPriceMasters.FirstOrDefault(x => x.CharacterId == baseEquipCharacter.CharacterMasterDto.Id);
                var costPriceMaster = manager.EvolutionCostPriceMasters.FirstOrDefault(x => x.Cost == baseEquipCharacter.CharacterMasterDto.Cost);
                UseGold = CharacterStatusManager.CalcEvolutionGold(baseEquipCharacter, costPriceMaster, characterPriceMaster);

                break;

            // Mirrors the evolution branch, but each slot shows a required character and a minimum
            // luck instead of an item and a count.
            case TransformType.Rebirth:
                MaterialTitle.text = "▼　転化に必要な素材一覧　▼";
                TransformImage.sprite = TransformSprites[1];
                ArrowImage.color = TransformImage.color = MaterialTitle.color = ClientConst.CommonPurpleColor32;

                // 転移後の、いい感じのキャラを作る
                {
                    var afterCharacterMaster = manager.AfterRebirthCharacterMasters[baseCharacterId];
                    afterEquipCharacter = GetAfterEquipCharacterAndSetParameters(baseEquipCharacter, afterCharacterMaster, isSuperRarePlus);
                }

                // When no rebirth master is found, no slot is filled and Set continues with the
                // slots still reset.
                var rebirthMaster = manager.RebirthMasters.FirstOrDefault(x => x.CharacterId == baseCharacterId);

                if (rebirthMaster != null)
                {
                    // Counts materials in list order, so the first material goes to slot First,
                    // the second to Secound, and so on.
                    var index = 0;
                    foreach (var material in rebirthMaster.Materials)
                    {
                        var materialPosition = (MaterialPosition)index;
                        var controller = _materialPrefabControllers.GetValueOrDefault(materialPosition);
                        if (controller == null)
                        {
                            NoticeManager.Instance.Error(string.Join(System.Environment.NewLine, new[] {"描画中にエラーが発生しました。", "もう一度やり直してください。"}), null, "閉じる");
                            yield break;
                        }

                        // 必要キャラ

                        var copyMaterial = material;

                        // 指定の錬度持ち以上 デッキに入っているキャラはもちろん、ロックしているキャラも転化できない
                        var equipIdsInDeck = GlobalObject.Instance.UserDecks
                                                         .SelectMany(x => x.UserDeckDetails.Select(xx => xx.EquipCharacterId))
                                                         .ToList();

                        // アリーナのデッキ
                        var userArenaDeck = GlobalObject.Instance.UseArenaDeck;
                        // Adds the arena deck's members, skipping empty slots (id 0) and ids
                        // already listed.
                        if (userArenaDeck != null && userArenaDeck.UserDeckDetails != null)
                        {
                            equipIdsInDeck.AddRange(userArenaDeck.UserDeckDetails.Where(x => x.EquipCharacterId != 0 && !equipIdsInDeck.Contains(x.EquipCharacterId)).Select(x => x.EquipCharacterId).ToArray());
                        }

                        // A material counts as owned when a copy of the required character has
                        // PlusLuck of at least MaterialNeedLuck, is not locked, and is in no deck.
                        // For example, with a needed luck of 3, an unlocked copy at PlusLuck 5
                        // outside every deck counts, but a locked one does not.
                        var hasCharacter = GlobalObject.Instance.UserEquipCharacters
						                               .Any(x => x.CharacterId == copyMaterial.MaterialCharacterId && copyMaterial.MaterialNeedLuck <= x.PlusLuck && !x.Lock && !equipIdsInDeck.Contains(x.Id));
                        // hasCharacter only drives the slot display. Validation decides from the
                        // manager's precomputed list instead.
                        StartCoroutine(controller.SetRebirthMaterial(material.MaterialCharacterId, material.MaterialNeedLuck, hasCharacter));

                        index++;
                    }
                }

                var rebirthCharacterPriceMaster = manager.RebirthCharacterPriceMasters.FirstOrDefault(x => x.CharacterId == baseEquipCharacter.CharacterMasterDto.Id);
                var rebirthCostPriceMaster = manager.RebirthCostPriceMasters.FirstOrDefault(x => x.Cost == baseEquipCharacter.CharacterMasterDto.Cost);
                UseGold = CharacterStatusManager.CalcRebirthGold(baseEquipCharacter, rebirthCostPriceMaster, rebirthCharacterPriceMaster);

                break;
        }

        // Without a preview character there is nothing to show, so the icons, skills and
        // Validation are left as they were.
        if (afterEquipCharacter == null || afterEquipCharacter.CharacterMasterDto == null)
        {
            yield break;
        }

        // canvasに出力するUIのsetting
        _beforeCharacterIconController.Set(baseEquipCharacter, true, () => { manager.SwitchToCharacterDetail(baseEquipCharacter, () => { manager.SwitchToConfirm(); }); }, null, -1, false);
        // Shows the master rarity after a star, for example "★6".
        BeforeCharacterRarityText.text = $"★{baseEquipCharacter.CharacterMasterDto.Rarity}";

        // Tapping either icon opens the detail view for that character (the preview, for this one)
        // with a callback that returns to this confirmation.
        _afterCharacterIconController.Set(afterEquipCharacter, true, () => { manager.SwitchToCharacterDetail(afterEquipCharacter, () => { manager.SwitchToConfirm(); }); }, null, -1, false);
        AfterCharacterRarityText.text = $"★{afterEquipCharacter.CharacterMasterDto.Rarity}";

        // The attack motion, burst, passive and skill panels describe the resulting character,
        // while the skill level is carried over from the base character.
        _characterAttackMotionController.Set(afterEquipCharacter.CharacterMasterDto);
        _characterBurstController.Set(afterEquipCharacter.CharacterMasterDto.BurstAttackMasterDto);
        _characterPassiveSkillController.Set(afterEquipCharacter.CharacterMasterDto.PassiveSkillMasters, false);
        _characterSkillController.Set(afterEquipCharacter.CharacterMasterDto.SkillMasterDto, baseEquipCharacter.SkillLevel);

        // Runs last, so it sees the UseGold and TransformType values set above.
        Validation(baseEquipCharacter, afterEquipCharacter.CharacterMasterDto.Cost, UseGold);
    }

    /// <summary>
    /// Runs the checks in a fixed order: level, gold, deck cost, then materials. The first one that
    /// fails writes AlertText and returns with CanExecute still false.
    /// </summary>
    private void Validation(UserEquipCharacterDto baseCharacter, int afterCharacterCost, int useGold)
    {
        // Cleared so that a voice from an earlier Set cannot be replayed after this run.
        _alertVoice = null;

        CanExecute = false;
        var evolutionOrRebirth = ClientConst.TransformNames.GetValueOrDefault(TransformType);
        // レベルチェック
        if (baseCharacter.Level < baseCharacter.MaxLevel)
        {
            // The base character must already be at its MaxLevel; any lower level fails here.
            AlertText.text = string.Format("{0}に必要なキャラクターレベルが足りません。", evolutionOrRebirth);

            if (TransformType == TransformType.Evolution)
            {
                _alertVoice = Voice.進化に必要なキャラクターレベルが足りません;
            }

            return;
        }

        // ゴルドチェック
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold - useGold < 0)
        {
            // Fails only when gold would go negative. For example, 900 gold against a cost of 1000
            // gives -100 and fails, while exactly 1000 gold passes.
            AlertText.text = $"{evolutionOrRebirth}に必要なゴルドが足りません。";

            if (TransformType == TransformType.Evolution)
            {
                _alertVoice = Voice.進化に必要なゴルドが足りません;
            }

            return;
        }

        // コストまわりチェック
        var isCostOver = GlobalObject.Instance.UserDecks.Where(x => x.UserDeckDetails.Any(y => y.EquipCharacterId == baseCharacter.Id))
                                     .Select(x => {
						                 // For each normal deck holding the base character, sums
						                 // the costs of the other members (skipping empty slots)
						                 // and adds the new cost. With a MaxDeckCost of 100,
						                 // others totalling 85 and a new cost of 20, the total is
						                 // 105 and counts as over.
						                 var otherCost = x.UserDeckDetails.Where(y => y.EquipCharacterId != 0 && y.EquipCharacterId != baseCharacter.Id)
						                                  .Sum(y => y.UserEquipCharacter.CharacterMasterDto.Cost);
						                 return GlobalObject.Instance.UserInfo.MaxDeckCost < otherCost + afterCharacterCost;
					                 })
					                 .Any(x => x);

        // This failure sets no alert voice for either transform type.
        if (isCostOver)
        {
            AlertText.text = $"コストオーバーするパーティがあるため、{evolutionOrRebirth}できません。";
            return;
        }

        // 素材チェック
        // NOTE: 時間もないので荒業ですが・・ アイテム不足だったら、合格フラグをなくして、それで判断する
        var isSuccess = true;
        var materialName = string.Empty;

        // The material check uses the manager's precomputed lists of equip ids that can transform,
        // not the counts shown in the slots.
        var manager = SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance;
        switch (TransformType)
        {
            case TransformType.Evolution:
                if (!manager.CanEvolutionEquipIdAndAfterCharacterIds.Select(x => x.Key).Contains(baseCharacter.Id))
                {
                    isSuccess = false;
                    // Selects the missing-material wording: items for evolution, characters for
                    // rebirth.
                    materialName = "アイテム";
                }

                break;
            case TransformType.Rebirth:
                if (!manager.CanRebirthEquipIdAndAfterCharacterIds.Select(x => x.Key).Contains(baseCharacter.Id))
                {
                    isSuccess = false;
                    materialName = "キャラクター";
                }

                break;
        }

        if (!isSuccess)
        {
            AlertText.text = string.Format("{0}に必要な{1}が足りません。", evolutionOrRebirth, materialName);

            if (TransformType == TransformType.Evolution)
            {
                _alertVoice = Voice.進化に必要なアイテムが足りません;
            }

            return;
        }

        // Wrapped in a rich-text color tag so the success message shows in white.
        AlertText.text = string.Format("<color=white>{0}することが可能です！</color>", evolutionOrRebirth);

        CanExecute = true;
    }

	/// <summary>
	/// Needs Start to have run, since it reaches the icon controllers directly.
	/// </summary>
	public void SetEnabledButtons(bool isEnabled)
	{
		_beforeCharacterIconController.Button.enabled = isEnabled;
		_afterCharacterIconController.Button.enabled = isEnabled;

		// Evolution toggles only the two icon buttons. For any other type, the material slot
		// buttons are toggled as well.
		if (TransformType == TransformType.Evolution)
		{
			return;
		}

		_materialPrefabControllers.ForEach(x => x.Value.SetEnabledButtons(isEnabled));
	}

	/// <summary>
	///     進化後・転化後のキャラ(UserEquipCharacterDtoのデータ)を伴はせて返す
	///     同時にResultSimpleLabelのキャラステータス更新結果をセットする
	/// </summary>
	/// <param name="baseEquipCharacter"></param>
	/// <param name="afterCharacterMaster"></param>
	/// <param name="isSuperRarePlus">強引にマスターの値をキャラ特性で切替える</param>
	private UserEquipCharacterDto GetAfterEquipCharacterAndSetParameters(UserEquipCharacterDto baseEquipCharacter, CharacterMasterDto afterCharacterMaster, bool isSuperRarePlus)
	{
		// Both branches build the preview the same way and differ only in the base stats and the
		// level they use.
		if (isSuperRarePlus) //まずはSuperRarePlusとそれ以外に分ける、他と区別されているため、別で対応しておく
		{
			// Rarity 6 previews start from the after master's maximum base stats.
			var calcAfterStatus = new CharacterStatusStruct
			{
				HitPoint = afterCharacterMaster.MaxHp,
				Attack = afterCharacterMaster.MaxAttack,
				Defense = afterCharacterMaster.MaxDefense
			};
			// Adjusts the raw stats by the base character's status type before they are stored in
			// the preview.
			var afterStatus = CharacterStatusManager.CalcStatusByStatusType(calcAfterStatus, baseEquipCharacter.CharacterStatusType);

			// Each plus value is capped at the after master's maximum. For example, a base
			// PlusHitPoint of 120 against a MaxPlusHp of 100 gives 100, while 80 stays 80.
			var maxPlusHp = baseEquipCharacter.PlusHitPoint > afterCharacterMaster.MaxPlusHp ? afterCharacterMaster.MaxPlusHp : baseEquipCharacter.PlusHitPoint;
			var maxPlusAttack = baseEquipCharacter.PlusAttack > afterCharacterMaster.MaxPlusAttack ? afterCharacterMaster.MaxPlusAttack : baseEquipCharacter.PlusAttack;
			var maxPlusDefense = baseEquipCharacter.PlusDefense > afterCharacterMaster.MaxPlusDefense ? afterCharacterMaster.MaxPlusDefense : baseEquipCharacter.PlusDefense;
			// The level comes from the base character's rarity, not from the after master's
			// rarity.
			AfterCharacterLevel = CharacterStatusManager.GetMaxLevel(baseEquipCharacter.CharacterMasterDto.Rarity);

			var afterEquipCharacter = new UserEquipCharacterDto
			{
				Level = AfterCharacterLevel,
				SkillLevel = baseEquipCharacter.SkillLevel,
				CharacterStatusType = baseEquipCharacter.CharacterStatusType,
				HitPoint = afterStatus.HitPoint,
				PlusHitPoint = maxPlusHp,
				AttackPower = afterStatus.Attack,
				PlusAttack = maxPlusAttack,
				Defense = afterStatus.Defense,
				PlusDefense = maxPlusDefense,
				PlusLuck = baseEquipCharacter.PlusLuck,
				CharacterMasterDto = afterCharacterMaster
			};
			// ステータス更新後のパーツ生成ここまで

			AfterHpText.text = (afterEquipCharacter.HitPoint + afterEquipCharacter.PlusHitPoint).ToString();
			// The displayed stats are base plus bonus, so a HitPoint of 500 with a PlusHitPoint of
			// 100 shows as 600.
			AfterAttackText.text = (afterEquipCharacter.AttackPower + afterEquipCharacter.PlusAttack).ToString();
			AfterDefenseText.text = (afterEquipCharacter.Defense + afterEquipCharacter.PlusDefense).ToString();
			AfterCostText.text = afterEquipCharacter.CharacterMasterDto.Cost.ToString();

			return afterEquipCharacter;
		}

		//ここからSuperRarePlusまでは同じ

		var calcAfterStatusElse = new CharacterStatusStruct
												{
													HitPoint = afterCharacterMaster.MinHp,
													Attack = afterCharacterMaster.MinAttack,
													Defense = afterCharacterMaster.MinDefense
												};
		// All other rarities start from the after master's minimum base stats.
		var afterStatusElse = CharacterStatusManager.CalcStatusByStatusType(calcAfterStatusElse, baseEquipCharacter.CharacterStatusType);

		var maxPlusHpElse = baseEquipCharacter.PlusHitPoint > afterCharacterMaster.MaxPlusHp ? afterCharacterMaster.MaxPlusHp : baseEquipCharacter.PlusHitPoint;
		var maxPlusAttackElse = baseEquipCharacter.PlusAttack > afterCharacterMaster.MaxPlusAttack ? afterCharacterMaster.MaxPlusAttack : baseEquipCharacter.PlusAttack;
		var maxPlusDefenseElse = baseEquipCharacter.PlusDefense > afterCharacterMaster.MaxPlusDefense ? afterCharacterMaster.MaxPlusDefense : baseEquipCharacter.PlusDefense;
		// All other rarities preview at level 1.
		AfterCharacterLevel = 1;
		
		var afterEquipCharacterElse = new UserEquipCharacterDto
		{
			Level = AfterCharacterLevel,
			SkillLevel = baseEquipCharacter.SkillLevel,
			CharacterStatusType = baseEquipCharacter.CharacterStatusType,
			HitPoint = afterStatusElse.HitPoint,
			PlusHitPoint = maxPlusHpElse,
			AttackPower = afterStatusElse.Attack,
			PlusAttack = maxPlusAttackElse,
			Defense = afterStatusElse.Defense,
			PlusDefense = maxPlusDefenseElse,
			PlusLuck = baseEquipCharacter.PlusLuck,
			CharacterMasterDto = afterCharacterMaster
		};
		// ステータス更新後のパーツ生成ここまで

		AfterHpText.text = (afterEquipCharacterElse.HitPoint + afterEquipCharacterElse.PlusHitPoint).ToString();
		AfterAttackText.text = (afterEquipCharacterElse.AttackPower + afterEquipCharacterElse.PlusAttack).ToString();
		AfterDefenseText.text = (afterEquipCharacterElse.Defense + afterEquipCharacterElse.PlusDefense).ToString();
		AfterCostText.text = afterEquipCharacterElse.CharacterMasterDto.Cost.ToString();

		return afterEquipCharacterElse;
	}

	/// <summary>
	/// The values 0 to 4 double as material list indices in Set's rebirth branch and as slot
	/// indices in Start.
	/// </summary>
	private enum MaterialPosition
	{
		First   = 0,
		Secound = 1,
		Third   = 2,
		Fourth  = 3,
		Fifth   = 4
	}

    /// <summary>
    /// The argument is ignored. Each call turns the image one degree about the z axis.
    /// </summary>
    private void Rotate(UniRx.Unit a)
    {
        TransformImage.transform.Rotate(Vector3.back * 1f); // 回る回る
    }
}
