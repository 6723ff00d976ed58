/*
 * Looks up a character's icon sprite by CharacterId through the CharacterLoader singleton and
 * returns that lookup's success flag. The method is virtual, so a subclass can override it.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class UIStateViewMotion
    {
        public UIStateViewMotion()
        {
        }

        /// <summary>
        /// アイコンアセット取得
        /// </summary>
        /// <param name="character">キャラクターデータ</param>
        public virtual bool TryGetIconAsset(Character character, out Sprite sprite)
        {
            return SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(character.CharacterId, out sprite);
        }
    }
}
