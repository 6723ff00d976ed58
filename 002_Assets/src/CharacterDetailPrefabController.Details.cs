/*
 * Builds and fills the detail sections of a character. Awake caches the blink controllers of the
 * plus-stat texts and instantiates five section prefabs under their parents. SetDetails later
 * fills those sections from _userEquipCharacter, so Awake must run first. ExecuteApi posts a lock
 * change for the same character and retries itself through ApiUtil.OnFail.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Party;
using UniRx;
using UnityEngine;

public partial class CharacterDetailPrefabController
{
    /// <summary>
    ///     初期化
    /// </summary>
    private void Awake()
    {
        this._plusHpBlink = this.PlusHpText.GetComponent<BlinkWithAlphaController>();
        this._plusOffenseBlink = this.PlusOffenseText.GetComponent<BlinkWithAlphaController>();
        this._plusDefenseBlink = this.PlusDefenseText.GetComponent<BlinkWithAlphaController>();

        this._characterNameController = this.CreateChild<CharacterNameController>(this.CharacterNamePrefab, this.CharacterNameParent);
        this._characterAttackMotionController = this.CreateChild<CharacterAttackMotionController>(this.CharacterAttackMotionPrefab, this.CharacterAttackMotionParent);
        this._characterBurstController = this.CreateChild<CharacterBurstController>(this.CharacterBurstPrefab, this.CharacterBurstParent);
        this._characterPassiveSkillController = this.CreateChild<CharacterPassiveSkillController>(this.CharacterPassiveSkillPrefab, this.CharacterPassiveSkillParent);
        this._characterSkillController = this.CreateChild<CharacterSkillController>(this.CharacterSkillPrefab, this.CharacterSkillParent);
    }

    /// <summary>
    /// Passing false to SetParent keeps the prefab's local layout under the new parent instead of
    /// its world position. The component is read from the clone's root object only, and
    /// GetComponent gives null when the root has no T.
    /// </summary>
    private T CreateChild<T>(GameObject prefab, Transform parent) where T : Component
    {
        var child = Instantiate(prefab);
        child.transform.SetParent(parent, false);
        return child.GetComponent<T>();
    }

    /// <summary>
    ///     名前、攻撃モーション、バースト、パッシブスキル、スキルの表示
    /// </summary>
    private void SetDetails()
    {
        var characterMasterDto = this._userEquipCharacter.CharacterMasterDto;

        // The name section mixes master data with values from the owned copy (PlusLuck and
        // CharacterStatusType), and the skill section likewise takes SkillLevel from the owned
        // copy.
        this._characterNameController.Set(characterMasterDto.Id, characterMasterDto.Name, characterMasterDto.Rarity, this._userEquipCharacter.PlusLuck, this._userEquipCharacter.CharacterStatusType);
        this._characterAttackMotionController.Set(characterMasterDto);
        this._characterBurstController.Set(characterMasterDto.BurstAttackMasterDto);
        this._characterPassiveSkillController.Set(characterMasterDto.PassiveSkillMasters);
        this._characterSkillController.Set(characterMasterDto.SkillMasterDto, this._userEquipCharacter.SkillLevel);
    }

    /// <summary>
    ///     ロック状態の切り替えを送信する
    /// </summary>
    private void ExecuteApi()
    {
        var parameter = new PartyCharacterLockParameter { UserEquipCharacterId = this._userEquipCharacter.Id };

        // AddTo(this) disposes the request subscription if this object is destroyed first, so
        // neither OnSuccess nor a retry runs afterwards.
        ObservableAPI.PostApiAsync("api/PartyApi/ChangeLock", parameter)
            .Subscribe(_ => this.OnSuccess(), ex => ApiUtil.OnFail(ex, this.ExecuteApi))
            .AddTo(this);
    }
}
