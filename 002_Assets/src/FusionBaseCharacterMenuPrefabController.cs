/*
 * Shows the fusion base character. Start creates a character icon under CharacterIconParent. Set
 * and Reset run coroutines that wait for that icon, then fill or clear the icon, skill level, luck
 * text and level slider.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Burst.Shared.Dto.Character;
using Assets.Scripts.Core.Character;
using UniRx;

public class FusionBaseCharacterMenuPrefabController : MonoBehaviour
{
    public Transform CharacterIconParent;
    public GameObject CharacterIconPrefab;

    public Text SkillLevelText;
    public Text LuckText;

    public CharacterLevelSliderController CharacterLevelSliderController;

    CharacterIconController _characterIconController;

    void Start()
    {
        var characterIconController = Instantiate(CharacterIconPrefab);
        characterIconController.transform.SetParent(CharacterIconParent, false);
        _characterIconController = characterIconController.GetComponent<CharacterIconController>();
    }

    public void Set(UserEquipCharacterDto data)
    {
        StartCoroutine(SetCoroutine(data));
    }

    public void Reset()
    {
        StartCoroutine(ResetCoroutine());
    }

    /// <summary>
    /// 合成のベースキャラクターのデータをセットする
    /// </summary>
    IEnumerator SetCoroutine(UserEquipCharacterDto data)
    {
        // Set may be called before Start has created the icon, so this waits frame by frame.
        while (_characterIconController == null)
        {
            yield return null;
        }

        _characterIconController.Set(data, false);

        // スキルレベル
        var skillMaster = data.CharacterMasterDto.SkillMasterDto;

        // Example: with MaxLevel 5, level 5 or above shows a yellow MAX and level 3 shows "3".
        // Without a skill master the text is empty.
        SkillLevelText.text = skillMaster != null
            ? (data.SkillLevel >= skillMaster.MaxLevel ? "<color=yellow>MAX</color>" : data.SkillLevel.ToString())
            : string.Empty;

        // 覚醒数
        LuckText.text = CharacterUtil.GetLuckString(data.CharacterMasterDto.Rarity, data.PlusLuck);

        // レベル
        CharacterLevelSliderController.Set(data, data.Exp);
    }

    /// <summary>
    /// 合成のベースキャラクターをリセットする
    /// </summary>
    IEnumerator ResetCoroutine()
    {
        // Uses the same wait as SetCoroutine, so a Reset issued before Start also lands once the
        // icon exists.
        while (_characterIconController == null)
        {
            yield return null;
        }

        _characterIconController.Set(null, false);

        SkillLevelText.text = string.Empty;
        LuckText.text = string.Empty;

        CharacterLevelSliderController.Reset();
    }
}
