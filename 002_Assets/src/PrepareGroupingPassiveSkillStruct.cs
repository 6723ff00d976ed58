using Burst.Shared.Dto.Character;

/// <summary>
/// グループ化に使用する、パッシブスキルに纏わる構造体
/// </summary>
public struct PrepareGroupingPassiveSkillStruct
{
	/// <summary>
	/// マスターデータ
	/// </summary>
	public PassiveSkillMasterDto PassiveSkillMaster;
	
	/// <summary>
	/// ユーザー情報
	/// </summary>
	public UserEquipCharacterDto EquipCharacter;
}
