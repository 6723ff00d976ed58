/*
 * Plain data for one icon group: its order, name and characters.
 */
using Burst.Shared.Dto.Character;

/// <summary>
/// スキル・パッシブスキルでまとめたキャラクターアイコンの一グループ
/// </summary>
public struct CharacterIconGroupingStruct
{
    public int Order { get; set; }
    public string Name { get; set; }
    public UserEquipCharacterDto[] EquipCharacters { get; set; }
}
