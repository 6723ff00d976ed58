/*
 * Works out which sprite goes in a slice-in banner's character slot. When there is a character id
 * and the loader already holds that icon, the icon is returned at once. When the icon is not held,
 * the method returns without it and starts a download through the controller, followed by an
 * end-of-frame check that hides the image if the icon is still missing. Without an id, it returns
 * the secret icon, or hides the image when even that is not available.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.BattleScene.UIControllers {
	public class UISliceInMotion {
		public UISliceInController UISliceInController;

		public UISliceInMotion(UISliceInController controller) {
			UISliceInController = controller;
		}

		public virtual Sprite GetCharacterImage(Image characterImage, BattleConstBase.PlayerType playerType, int? characterId, DeckPosition? deckPosition) {
			Sprite spriteView;
			if(characterId.HasValue) {
				// IconAssetBundlePathを生成し存在確認
				var assetPath = CharacterAssetBundle.GetBattleIconAssetBundlePath(characterId.Value);
				if(!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(characterId.Value, out spriteView)) {
					// The download and the end-of-frame check are passed as an ordered array, and
					// this method returns without waiting for either of them.
					UISliceInController.StartCoroutineContinue(
						new IEnumerator[] {
							SingletonMonoBehaviour<CharacterLoader>.Instance.DownLoadSpriteIcon(assetPath),
							UISliceInController.WaitCoroutine(BattleYielders.WaitForEndOfFrame(), () => {
								Sprite iconSprite;
								// The icon arrived with the download, so the image is left
								// enabled.
								if(SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(characterId.Value, out iconSprite)) return;
								// 見つかっていないなら非表示
								characterImage.enabled = false;
							})
						}, null);
				}
			} else {
				if(SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetSecretIconAsset(out spriteView)) {
					return spriteView;
				}
				characterImage.enabled = false;
			}

			return spriteView;
		}
	}
}
