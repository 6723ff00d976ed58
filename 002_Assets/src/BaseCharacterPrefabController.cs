/*
 * Shows one equipped character in a panel: its icon, HP, attack and defense with their plus
 * values, luck, skill level and an optional level slider. Set stores the character and starts a
 * coroutine that waits for Start to create the icon before filling the panel. SetAdditional
 * previews the result of a pending growth: it builds a copy of the stored character at a new level
 * and adds the given increments to its plus values, luck and experience. Reset blanks every text.
 * Each plus value blinks while it is nonzero and below its master maximum, and the start and stop
 * lists are rebuilt on every refresh to apply this.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Character;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Burst.Shared.Dto.Common;

public class BaseCharacterPrefabController : MonoBehaviour {

    public Transform CharacterIconParent;
    public GameObject CharacterIconPrefab;

    public Text HpText;
    public Text PlusHpText;
    /// <summary>
    /// These three blink components are taken from the plus texts in Start and are only ever placed
    /// into the start or stop lists below.
    /// </summary>
    private BlinkWithAlphaController _plusHpBlink;
    public Text AttackText;
    public Text PlusAttackText;
    private BlinkWithAlphaController _plusAttackBlink;
    public Text DefenseText;
    public Text PlusDefenseText;
    private BlinkWithAlphaController _plusDefenseBlink;
    public Text LuckText;
    public Text SkillLevelText;
    public CharacterLevelSliderController CharacterLevelSliderController;

    private CharacterIconController _characterIconController;

    /// <summary>
    /// Both lists are cleared before each refresh, so each blink component lands in exactly one of
    /// them, and only the latest decision is applied.
    /// </summary>
    private readonly List<BlinkWithAlphaController> _blinkStartControllers = new List<BlinkWithAlphaController>();
    private readonly List<BlinkWithAlphaController> _blinkStopControllers = new List<BlinkWithAlphaController>();

    /// <summary>
    /// Starts as an empty DTO rather than null, so the null guard in SetAdditional returns early
    /// only after Set was given null.
    /// </summary>
    private UserEquipCharacterDto _baseUserEquipCharacter = new UserEquipCharacterDto();

    /// <summary>
    /// Assigned only in SetCoroutine, and SetAdditional reuses it for its MAX check, so it belongs
    /// to the character from the last completed Set.
    /// </summary>
    private SkillMasterDto _skillMaster = new SkillMasterDto();

    private void Start()
    {
        var icon = Instantiate(CharacterIconPrefab);
        // Passing false keeps the prefab's local layout values instead of its world position under
        // the new parent.
        icon.transform.SetParent(CharacterIconParent, false);
        _characterIconController = icon.GetComponent<CharacterIconController>();

        _plusHpBlink = PlusHpText.GetComponent<BlinkWithAlphaController>();
        _plusAttackBlink = PlusAttackText.GetComponent<BlinkWithAlphaController>();
        _plusDefenseBlink = PlusDefenseText.GetComponent<BlinkWithAlphaController>();
    }

    /// <summary>
    /// ベースキャラクターを表示する
    /// </summary>
    public void Set(UserEquipCharacterDto data)
    {
        _baseUserEquipCharacter = data;
        // Each call starts its own coroutine, and every coroutine reads the field only after it
        // resumes, so even an earlier pending one renders the latest data.
        StartCoroutine(SetCoroutine());
    }

    /// <summary>
    /// Fills the panel from _baseUserEquipCharacter. Start creates _characterIconController, so a
    /// Set made before Start waits here until it exists.
    /// </summary>
    private IEnumerator SetCoroutine()
    {
        // _characterIconControllerの設定完了を待つ
        while (_characterIconController == null)
        {
            // Waits one frame at a time until Start has assigned the icon controller.
            yield return null;
        }

        // キャラクターアイコン
        _characterIconController.Set   (_baseUserEquipCharacter
                                        , showAbilityPower: false);

        // 加算ステータスの点滅解除
        _blinkStartControllers.Clear();
        _blinkStopControllers.Clear();

        // ステータス
        HpText.text = _baseUserEquipCharacter.HitPoint.ToString();
        PlusHpText.text = GetAdditionalString(_baseUserEquipCharacter.PlusHitPoint);
        // Example: PlusHitPoint 5 with MaxPlusHp 99 blinks. PlusHitPoint 0 shows an empty text,
        // and 99 shows "+99"; both of these stop blinking.
        if ((_baseUserEquipCharacter.PlusHitPoint != 0) &&
            (_baseUserEquipCharacter.PlusHitPoint < _baseUserEquipCharacter.CharacterMasterDto.MaxPlusHp))
        {
            _blinkStartControllers.Add(_plusHpBlink);
        }
        else
        {
            _blinkStopControllers.Add(_plusHpBlink);
        }

        AttackText.text = _baseUserEquipCharacter.AttackPower.ToString();
        PlusAttackText.text = GetAdditionalString(_baseUserEquipCharacter.PlusAttack);
        if ((_baseUserEquipCharacter.PlusAttack != 0) &&
            (_baseUserEquipCharacter.PlusAttack < _baseUserEquipCharacter.CharacterMasterDto.MaxPlusAttack))
        {
            _blinkStartControllers.Add(_plusAttackBlink);
        }
        else
        {
            _blinkStopControllers.Add(_plusAttackBlink);
        }

        DefenseText.text = _baseUserEquipCharacter.Defense.ToString();
        PlusDefenseText.text = GetAdditionalString(_baseUserEquipCharacter.PlusDefense);
        if ((_baseUserEquipCharacter.PlusDefense != 0) &&
            (_baseUserEquipCharacter.PlusDefense < _baseUserEquipCharacter.CharacterMasterDto.MaxPlusDefense))
        {
            _blinkStartControllers.Add(_plusDefenseBlink);
        }
        else
        {
            _blinkStopControllers.Add(_plusDefenseBlink);
        }

        // 点滅開始
        _blinkStartControllers.ForEach(x => x.StartAnimation());
        // 点滅停止
        _blinkStopControllers.ForEach(x => x.StopAnimation());

        // スキル
        _skillMaster = _baseUserEquipCharacter.CharacterMasterDto.SkillMasterDto;
        // Shows yellow MAX once SkillLevel reaches or passes MaxLevel, shows the number below it,
        // and shows ClientConst.NoDataString when the character has no skill master.
        SkillLevelText.text = _skillMaster != null ?
                              (_baseUserEquipCharacter.SkillLevel >= _skillMaster.MaxLevel ?
                                  "<color=yellow>MAX</color>" :
                                  _baseUserEquipCharacter.SkillLevel.ToString()) :
                              ClientConst.NoDataString;

        // 運
        LuckText.text = CharacterUtil.GetLuckString(
                            _baseUserEquipCharacter.CharacterMasterDto.Rarity,
                            _baseUserEquipCharacter.PlusLuck,
                            true
                        );

        // The slider is optional, so every use of it checks it first.
        if (CharacterLevelSliderController)
        {
            // The slider gets the character and its current experience without any added amount.
            CharacterLevelSliderController.Set(_baseUserEquipCharacter, _baseUserEquipCharacter.Exp);
        }
    }

    /// <summary>
    /// afterLevel is an absolute level, while every other argument is an increment added to the
    /// stored character's value.
    /// </summary>
    public void SetAdditional(int afterLevel, int upExp,
        int upSkillLevel, int upLuck, int upPlusHp, int upPlusAttack, int upPlusDefense)
    {
        if (_baseUserEquipCharacter == null) return;

        // Copies the stored character so that changing Level and calling AdjustStatus act on the
        // copy, leaving _baseUserEquipCharacter as Set gave it. The master DTO references are
        // shared, not copied.
        var afterStatus = new UserEquipCharacterDto
        {
            Id = _baseUserEquipCharacter.Id,
            Uid = _baseUserEquipCharacter.Uid,
            Level = _baseUserEquipCharacter.Level,
            CharacterStatusType = _baseUserEquipCharacter.CharacterStatusType,
            Exp = _baseUserEquipCharacter.Exp,
            SkillLevel = _baseUserEquipCharacter.SkillLevel,
            HitPoint = _baseUserEquipCharacter.HitPoint,
            AttackPower = _baseUserEquipCharacter.AttackPower,
            Defense = _baseUserEquipCharacter.Defense,
            PlusHitPoint = _baseUserEquipCharacter.PlusHitPoint,
            PlusAttack = _baseUserEquipCharacter.PlusAttack,
            PlusDefense = _baseUserEquipCharacter.PlusDefense,
            PlusLuck = _baseUserEquipCharacter.PlusLuck,
            Lock = _baseUserEquipCharacter.Lock,
            CharacterMasterDto = _baseUserEquipCharacter.CharacterMasterDto,
            FusionSellMasterDto = _baseUserEquipCharacter.FusionSellMasterDto,
        };
        afterStatus.Level = afterLevel;
        // The HP, attack and defense shown below are read from afterStatus after this call, at
        // afterLevel.
        afterStatus.AdjustStatus();

        // 加算ステータスの点滅解除
        _blinkStartControllers.Clear();
        _blinkStopControllers.Clear();

        // ステータス
        HpText.text = afterStatus.HitPoint.ToString();
        // Plus values are summed from the stored character and are not capped. For example,
        // PlusHitPoint 3 plus upPlusHp 2 shows "+5", and it blinks if 5 is below MaxPlusHp.
        var afterHp = _baseUserEquipCharacter.PlusHitPoint + upPlusHp;
        PlusHpText.text = GetAdditionalString(afterHp);
        if ((afterHp != 0) &&
            (afterHp < _baseUserEquipCharacter.CharacterMasterDto.MaxPlusHp))
        {
            _blinkStartControllers.Add(_plusHpBlink);
        }
        else
        {
            _blinkStopControllers.Add(_plusHpBlink);
        }

        AttackText.text = afterStatus.AttackPower.ToString();
        var afterAttack = _baseUserEquipCharacter.PlusAttack + upPlusAttack;
        PlusAttackText.text = GetAdditionalString(afterAttack);
        if ((afterAttack != 0) &&
            (afterAttack < _baseUserEquipCharacter.CharacterMasterDto.MaxPlusAttack))
        {
            _blinkStartControllers.Add(_plusAttackBlink);
        }
        else
        {
            _blinkStopControllers.Add(_plusAttackBlink);
        }

        DefenseText.text = afterStatus.Defense.ToString();
        var afterDefense = _baseUserEquipCharacter.PlusDefense + upPlusDefense;
        PlusDefenseText.text = GetAdditionalString(afterDefense);
        if ((afterDefense != 0) &&
            (afterDefense < _baseUserEquipCharacter.CharacterMasterDto.MaxPlusDefense))
        {
            _blinkStartControllers.Add(_plusDefenseBlink);
        }
        else
        {
            _blinkStopControllers.Add(_plusDefenseBlink);
        }

        // 点滅開始
        _blinkStartControllers.ForEach(x => x.StartAnimation());
        // 点滅停止
        _blinkStopControllers.ForEach(x => x.StopAnimation());

        // スキル
        if (upSkillLevel == 0)
        {
            // With no skill increase, the level is judged the same way as in SetCoroutine, against
            // the skill master saved there.
            SkillLevelText.text = _skillMaster != null ?
                                  (afterStatus.SkillLevel >= _skillMaster.MaxLevel ?
                                      "<color=yellow>MAX</color>" :
                                      afterStatus.SkillLevel.ToString())
                                  : ClientConst.NoDataString;
        }
        else
        {
            // Any nonzero skill increase hides the resulting level behind "??".
            SkillLevelText.text = "??";
        }

        // 運
        var maxLuck = CharacterStatusManager.GetMaxLuck(afterStatus.CharacterMasterDto.Rarity);
        // Luck is capped at the rarity's maximum. With PlusLuck 8 and a maximum of 10, upLuck 5
        // gives 10, and upLuck 1 gives 9.
        var resultLuck = (maxLuck > (afterStatus.PlusLuck + upLuck)) ?
                         (afterStatus.PlusLuck + upLuck) :
                         maxLuck;
        LuckText.text = CharacterUtil.GetLuckString(afterStatus.CharacterMasterDto.Rarity, resultLuck, true);

        if (CharacterLevelSliderController)
        {
            // The slider gets the leveled copy and the experience after adding upExp.
            CharacterLevelSliderController.Set(afterStatus, afterStatus.Exp + upExp);
        }
    }

    /// <summary>
    /// Uses _characterIconController directly, so Start must have run before this is called.
    /// </summary>
    public void Reset()
    {
        // キャラクターアイコン
        _characterIconController.Set(null, showAbilityPower: false);

        // ステータス
        HpText.text = string.Empty;
        PlusHpText.text = string.Empty;
        AttackText.text = string.Empty;
        PlusAttackText.text = string.Empty;
        DefenseText.text = string.Empty;
        PlusDefenseText.text = string.Empty;
        SkillLevelText.text = string.Empty;
        LuckText.text = string.Empty;

        if (CharacterLevelSliderController)
        {
            CharacterLevelSliderController.Reset();
        }
    }

    /// <summary>
    /// Example: 7 gives "+7" and 0 gives an empty string, so a zero bonus leaves its text blank.
    /// </summary>
    private static string GetAdditionalString(int additional)
    {
        // 0の時は空文字, 0以外の時は"+"を付ける
        return (additional != 0) ? string.Format("+{0}", additional) : string.Empty;
    }
}
