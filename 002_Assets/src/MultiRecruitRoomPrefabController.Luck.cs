/*
 * Fills LuckText from the display character's rarity and plus luck. It clears the text when the
 * character or its master data is missing.
 */
using Assets.Scripts.Core.Character;

public partial class MultiRecruitRoomPrefabController
{
    /// <summary>
    /// 表示キャラクターの運を表示する（キャラクターがいなければ空）
    /// </summary>
    void SetLuckText()
    {
        if (_displayCharacterDto == null || _displayCharacterDto.CharacterMasterDto == null)
        {
            LuckText.text = string.Empty;
            return;
        }

        LuckText.text = CharacterUtil.GetLuckString(_displayCharacterDto.CharacterMasterDto.Rarity, _displayCharacterDto.PlusLuck);
    }
}
