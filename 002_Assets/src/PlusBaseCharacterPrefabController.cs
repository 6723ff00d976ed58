/*
 * Shows the base character on a stat-boost screen and previews how its HP, offense, defense and
 * skill level would change. Set stores the character and its skill master. Once Start has created
 * the icon, Set fills the texts and the sliders, whose ranges run from 0 to each stat's maximum
 * bonus. SetAdditional redraws the bonus labels, sliders and skill level for proposed increments,
 * capping each at its maximum, and makes the labels of stats that would still change blink. Reset
 * blanks the labels and the icon.
 */
using Assets.Scripts.Components.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PlusBaseCharacterPrefabController : MonoBehaviour {
	//--------------------------------------------------
	//定数
	//--------------------------------------------------
	private const float BlinkInterval = 0.5f;

	//--------------------------------------------------
	//変数
	//--------------------------------------------------
	public Transform       CharacterIconParent;
	public GameObject      CharacterIconPrefab;
	public Text            HpText;
	public Text            PlusHpText;
	public Slider          HpSlider;
	public Text            OffenseText;
	public Text            PlusOffenseText;
	public Slider          OffenseSlider;
	public Text            DefenseText;
	public Text            PlusDefenseText;
	public Slider          DefenseSlider;
	public Text            SkillLevelText;

	private CharacterIconController _characterIconController;

	/// <summary>
	/// These start as empty instances rather than null; Set replaces both.
	/// </summary>
	private UserEquipCharacterDto _baseUserEquipCharacter = new UserEquipCharacterDto();
	private SkillMasterDto _skillMaster = new SkillMasterDto();

	/// <summary>
	/// Running blink, kept so the next SetAdditional call can stop it before starting a new one.
	/// </summary>
	private IEnumerator _beforeBlinkCoroutine;

	//--------------------------------------------------
	//初期化
	//--------------------------------------------------
	private void Start()
	{
		var icon = Instantiate(CharacterIconPrefab);
		icon.transform.SetParent(CharacterIconParent, false);
		_characterIconController = icon.GetComponent<CharacterIconController>();
	}

	public void Set(UserEquipCharacterDto data)
	{
		_baseUserEquipCharacter = data;
		// The skill master may be null; the skill label is then left empty.
		_skillMaster = data.CharacterMasterDto.SkillMasterDto;
		StartCoroutine(SetCoroutine());
	}

	private IEnumerator SetCoroutine()
	{
		while(_characterIconController == null)
			yield return null;
		//Icon更新
		_characterIconController.Set(_baseUserEquipCharacter);
		//Hp
		HpText.text = _baseUserEquipCharacter.HitPoint.ToString();
		PlusHpText.text = GetAdditionalString(_baseUserEquipCharacter.PlusHitPoint);
		HpSlider.minValue = 0;
		// Sliders show the current bonus against the master's cap; PlusHitPoint 4 with MaxPlusHp
		// 10 fills the HP slider to 4 of 10.
		HpSlider.maxValue = _baseUserEquipCharacter.CharacterMasterDto.MaxPlusHp;
		HpSlider.value = _baseUserEquipCharacter.PlusHitPoint;
		//Offense
		OffenseText.text = _baseUserEquipCharacter.AttackPower.ToString();
		PlusOffenseText.text = GetAdditionalString(_baseUserEquipCharacter.PlusAttack);
		OffenseSlider.minValue = 0;
		OffenseSlider.maxValue = _baseUserEquipCharacter.CharacterMasterDto.MaxPlusAttack;
		OffenseSlider.value = _baseUserEquipCharacter.PlusAttack;
		//Defense
		DefenseText.text = _baseUserEquipCharacter.Defense.ToString();
		PlusDefenseText.text = GetAdditionalString(_baseUserEquipCharacter.PlusDefense);
		DefenseSlider.minValue = 0;
		DefenseSlider.maxValue = _baseUserEquipCharacter.CharacterMasterDto.MaxPlusDefense;
		DefenseSlider.value = _baseUserEquipCharacter.PlusDefense;
		//Skill
		SkillLevelText.text = _skillMaster != null
			                      ? (_baseUserEquipCharacter.SkillLevel >= _skillMaster.MaxLevel
				                         ? $"スキル{System.Environment.NewLine}Lv{System.Environment.NewLine}<color=yellow>MAX</color>"
				                         : $"スキル{System.Environment.NewLine}Lv{System.Environment.NewLine}<color=white>{_baseUserEquipCharacter.SkillLevel}</color>/{_skillMaster.MaxLevel}")
			                      : string.Empty;
	}

	/// <summary>
	/// Increments are only previewed, never stored. Each call starts from the values given to Set,
	/// so repeated calls do not add up.
	/// </summary>
	public void SetAdditional(int plusHp, int plusAttack, int plusDefense, int plusSkillLevel)
	{
		if(_baseUserEquipCharacter == null)
		{
			return;
		}

		//コピーして値を操作しないと、元の_baseUserEquipCharacter.PlusHitPointまで増えてしまう。
		var baseUserEquipCharacter = new UserEquipCharacterDto
		                             {
			                             Id                 = _baseUserEquipCharacter.Id,
										 Uid                = _baseUserEquipCharacter.Uid,
										 Level              = _baseUserEquipCharacter.Level,
										 CharacterStatusType= _baseUserEquipCharacter.CharacterStatusType,
										 Exp                = _baseUserEquipCharacter.Exp,
										 SkillLevel         = _baseUserEquipCharacter.SkillLevel,
										 HitPoint           = _baseUserEquipCharacter.HitPoint,
										 AttackPower        = _baseUserEquipCharacter.AttackPower,
										 Defense            = _baseUserEquipCharacter.Defense,
										 PlusHitPoint       = _baseUserEquipCharacter.PlusHitPoint,
										 PlusAttack         = _baseUserEquipCharacter.PlusAttack,
										 PlusDefense        = _baseUserEquipCharacter.PlusDefense,
										 PlusLuck           = _baseUserEquipCharacter.PlusLuck,
										 Lock               = _baseUserEquipCharacter.Lock,
										 CharacterMasterDto = _baseUserEquipCharacter.CharacterMasterDto,
										 FusionSellMasterDto= _baseUserEquipCharacter.FusionSellMasterDto
		                             };

		//Hp
		var hpPlus = baseUserEquipCharacter.PlusHitPoint + plusHp;
		// The sum is capped at the maximum and turns yellow there. PlusHitPoint 8 plus 5 with
		// MaxPlusHp 10 gives 13, which is shown as a yellow +10 with the slider full; an increment
		// of 1 instead gives a white +9.
		int setHpPlus;
		if(hpPlus >= baseUserEquipCharacter.CharacterMasterDto.MaxPlusHp)
		{
			setHpPlus = baseUserEquipCharacter.CharacterMasterDto.MaxPlusHp;
			PlusHpText.color = Color.yellow;
		}
		else
		{
			setHpPlus = hpPlus;
			PlusHpText.color = Color.white;
		}
		PlusHpText.text = GetAdditionalString(setHpPlus);
		HpSlider.value = setHpPlus;
		//Offense
		var offensePlus = baseUserEquipCharacter.PlusAttack + plusAttack;
		int setOffensePlus;
		if (offensePlus >= baseUserEquipCharacter.CharacterMasterDto.MaxPlusAttack)
		{
			setOffensePlus = baseUserEquipCharacter.CharacterMasterDto.MaxPlusAttack;
			PlusOffenseText.color = Color.yellow;
		}
		else
		{
			setOffensePlus = offensePlus;
			PlusOffenseText.color = Color.white;
		}
		PlusOffenseText.text = GetAdditionalString(setOffensePlus);
		OffenseSlider.value = setOffensePlus;
		//Defense
		var defensePlus = baseUserEquipCharacter.PlusDefense + plusDefense;
		int setDefensePlus;
		if (defensePlus >= baseUserEquipCharacter.CharacterMasterDto.MaxPlusDefense)
		{
			setDefensePlus = baseUserEquipCharacter.CharacterMasterDto.MaxPlusDefense;
			PlusDefenseText.color = Color.yellow;
		}
		else
		{
			setDefensePlus = defensePlus;
			PlusDefenseText.color = Color.white;
		}
		PlusDefenseText.text = GetAdditionalString(setDefensePlus);
		DefenseSlider.value = setDefensePlus;
		//Skill
		var skillPlus = baseUserEquipCharacter.SkillLevel + plusSkillLevel;
		SkillLevelText.text = _skillMaster != null
			                      ? (skillPlus >= _skillMaster.MaxLevel
				                         ? $"スキル{System.Environment.NewLine}Lv{System.Environment.NewLine}<color=yellow>MAX</color>"
				                         : $"スキル{System.Environment.NewLine}Lv{System.Environment.NewLine}<color=white>{skillPlus}</color>/{_skillMaster.MaxLevel}")
			                      :string.Empty;

		// Only stats with a nonzero increment that stays below the cap blink; a capped stat keeps
		// its steady yellow, and a zero increment stays still.
		var texts = new List<Text>();
		if (plusHp != 0 && setHpPlus < baseUserEquipCharacter.CharacterMasterDto.MaxPlusHp)
		{
			texts.Add(PlusHpText);
		}
		if (plusAttack != 0 && setOffensePlus < baseUserEquipCharacter.CharacterMasterDto.MaxPlusAttack)
		{
			texts.Add(PlusOffenseText);
		}
		if (plusDefense != 0 && setDefensePlus < baseUserEquipCharacter.CharacterMasterDto.MaxPlusDefense)
		{
			texts.Add(PlusDefenseText);
		}

		// Stopping the previous blink first keeps two loops from fighting over the same labels.
		// The new loop starts even when the list is empty, and then it only waits.
		if(_beforeBlinkCoroutine != null)
		{
			StopCoroutine(_beforeBlinkCoroutine);
		}
		_beforeBlinkCoroutine = BlinkCoroutine(texts.ToArray());
		StartCoroutine(_beforeBlinkCoroutine);
	}

	public void Reset()
	{
		// Clears the icon and all seven labels; the sliders keep their last values.
		_characterIconController.Set(null);
		//ステータス表示変更
		HpText.text = string.Empty;
		PlusHpText.text = string.Empty;
		OffenseText.text = string.Empty;
		PlusOffenseText.text = string.Empty;
		DefenseText.text = string.Empty;
		PlusDefenseText.text = string.Empty;
		SkillLevelText.text = string.Empty;
	}

	//--------------------------------------------------
	//そのほか関数
	//--------------------------------------------------
	private static string GetAdditionalString(int additional)
	{
		// Uses a full-width plus sign, and returns empty for 0 so no +0 appears.
		return additional != 0 ? $"＋{additional}" : string.Empty;
	}

	private static IEnumerator BlinkCoroutine(Text[] texts)
	{
		// Loops until stopped from SetAdditional, turning the labels white and then yellow, each
		// for BlinkInterval seconds.
		while(true)
		{
			texts.ForEach(x =>
			              {
				              x.color = Color.white;
			              });
			yield return new WaitForSeconds(BlinkInterval);
			texts.ForEach(x =>
			              {
				              x.color = Color.yellow;
			              });
			yield return new WaitForSeconds(BlinkInterval);
		}
	}
}
