/*
 * Ties an icon's in-party mark to the party member change screen. The deck detail list is read
 * once, when the hook is set. After each count change, the mark is on only when the icon has a
 * character whose Id matches an EquipCharacterId in that list.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using UniRx;

namespace Assets.Scripts.Extensions
{
    public static class CharacterIconControllerExtensions
    {
        /// <summary>
        /// メンバー変更: 編成中の印を編集中のメンバーに合わせる
        /// </summary>
        public static void SetAdditionalForMemberChange(this CharacterIconController icon)
        {
            var details = SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.CurrentUserDeckDetails;
            icon.SetAdditional(() => details.ObserveCountChanged().Subscribe(_ =>
            {
                icon.SetInPartyIcon(icon.UserEquipCharacter != null && details.Any(x => x.EquipCharacterId == icon.UserEquipCharacter.Id));
            }));
        }
    }
}
