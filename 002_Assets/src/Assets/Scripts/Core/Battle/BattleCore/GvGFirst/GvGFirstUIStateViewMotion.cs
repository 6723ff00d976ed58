/*
 * Picks status-view icons for the first GvG round: enemies go through the base lookup, and player
 * characters get the part icon keyed by character id and deck position, the same key the slice-in
 * motion uses.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstUIStateViewMotion : UIStateViewMotion
    {
        public GvGFirstUIStateViewMotion() : base()
        {
        }

        public override bool TryGetIconAsset(Character character, out Sprite sprite)
        {
            if (character.PlayerType == BattleConstBase.PlayerType.Enemy) return base.TryGetIconAsset(character, out sprite);
            return CharacterLoader.Instance.TryGetPartIconAsset(character.CharacterId, character.DeckPosition, out sprite);
        }
    }
}
