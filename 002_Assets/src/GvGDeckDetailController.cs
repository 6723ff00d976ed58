/*
 * Shows one deck slot of a member: character name, element icon, attack and defense, and an HP
 * bar. A null slot only sets the "未設定" label and leaves the rest as OnDisable set it. A lost
 * member's bar is drawn empty and the cover is shown. OnDisable hides the details, shows the cover
 * and clears the label, so a reused slot does not keep old data.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 聖戦2ラウンドのデッキケータイズに対して、編成を表す個々のコントローラー
/// </summary>
public class GvGDeckDetailController : MonoBehaviour
{
    public GameObject DetailArea;
    public GameObject CoverImage;
    public Text NoCharacter;
    public Text CharacterName;
    public ElementIcon Element;
    public Text Attack;
    public Text Defense;
    public Slider HitPointSlider;

    public void SetData(UserGvGSecondBattleCharacterDto dto, bool isLose)
    {
        // An empty slot leaves DetailArea hidden and CoverImage shown, as OnDisable left them.
        if (dto == null)
        {
            NoCharacter.text = "未設定";
            return;
        }

        CharacterName.text = dto.CharacterName;
        Element.ChangeElementIcon(dto.CharacterElement);
        Attack.text = string.Format("攻：<color=white>{0}</color>", dto.Attack);
        Defense.text = string.Format("防：<color=white>{0}</color>", dto.Defense);
        HitPointSlider.maxValue = dto.MaxHitPoint;
        // isLose forces an empty bar whatever the stored value; HP 300 of 500 on a lost member
        // shows 0 of 500.
        HitPointSlider.value = !isLose ? dto.HitPoint : 0;

        NoCharacter.text = string.Empty;
        DetailArea.SetActive(true);
        // The cover appears when HP is zero or below, or when the member is lost, even if HP is
        // still positive.
        CoverImage.SetActive(dto.HitPoint <= 0 || isLose);
    }

    void OnDisable()
    {
        DetailArea.SetActive(false);
        CoverImage.SetActive(true);
        NoCharacter.text = string.Empty;
    }
}
