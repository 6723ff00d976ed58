/*
 * Picks the command icon sprite for arena battles. With a character, it looks up that character's
 * icon by CharacterId. Without one, DeckPosition.Position5 uses the arena icon and every other
 * position requests icon id 0.
 */
using UnityEngine;
using static Burst.Shared.Common.AppCode;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;

namespace Assets.Scripts.Core.Battle.BattleCore.Arena
{
    public class ArenaUICommandMotion : UICommandMotion
    {
        public ArenaUICommandMotion(UICommandController commandController, UICommandAnimation uiAnimation) : base(commandController, uiAnimation)
        {
        }
        public override Sprite TryGetIconAsset()
        {
            if (CharacterController == null)
            {
                Sprite data;
                if (CommandController.DeckPosition == DeckPosition.Position5)
                {
                    if (SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetArenaIconAsset(out data))
                    {
                    }
                }
                else
                {
                    if (SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(0, out data))
                    {
                    }
                }

                // The Try results are not checked, so the method returns whatever the loader
                // leaves in data, whether or not the lookup succeeded.
                return data;
            }
            else
            {
                if (SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(Character.CharacterId, out var data))
                {
                }

                // As above, the lookup result is not checked before data is returned.
                return data;
            }
        }
    }
}
