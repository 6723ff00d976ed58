/*
 * Chooses the slice-in cut-in portrait for the first GvG round. Enemies use the base lookup, while
 * player characters use the part icon keyed by character id and deck position. When that icon is
 * not cached, it starts a download and, a frame later, hides the image if the icon still cannot be
 * found. Characters without an id or position get the secret icon, or a hidden image if that is
 * missing too.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.BattleScene.UIControllers;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstUISliceInMotion : UISliceInMotion
    {
        public GvGFirstUISliceInMotion(UISliceInController controller) : base(controller)
        {
        }

        public override Sprite GetCharacterImage(Image characterImage, BattleConstBase.PlayerType playerType, int? characterId, DeckPosition? deckPosition)
        {
            if (playerType == BattleConstBase.PlayerType.Enemy) return base.GetCharacterImage(characterImage, playerType, characterId, deckPosition);

            Sprite sprite;
            if (characterId.HasValue && deckPosition.HasValue)
            {
                // On a miss the method still returns at once with the unfilled out value. The
                // download and the later check run afterwards through the controller's coroutines,
                // and the lambda only acts when TryGetIconAsset still fails.
                if (!CharacterLoader.Instance.TryGetPartIconAsset(characterId.Value, deckPosition.Value, out sprite))
                {
                    UISliceInController.StartCoroutineContinue(
                        new IEnumerator[]
                        {
                            CharacterLoader.Instance.DownLoadSpriteIcon(CharacterAssetBundle.GetBattleIconAssetBundlePath(characterId.Value)),
                            UISliceInController.WaitCoroutine(BattleYielders.WaitForEndOfFrame(), () =>
                            {
                                Sprite assetSprite;
                                if (CharacterLoader.Instance.TryGetIconAsset(characterId.Value, out assetSprite)) return;
                                characterImage.enabled = false;
                            })
                        }
                    );
                }
            }
            else
            {
                // Reached when either the character id or the deck position is null.
                if (CharacterLoader.Instance.TryGetSecretIconAsset(out sprite)) return sprite;
                characterImage.enabled = false;
            }
            return sprite;
        }
    }
}
