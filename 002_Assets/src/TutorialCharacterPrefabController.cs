/*
 * Character card for tutorial selection. Set records the character, its element and a position,
 * shows a loading indicator and requests the full character sprite from an asset bundle. When the
 * sprite arrives, the indicator is hidden, the image is set with a magnification of 2 and the
 * bundle is unloaded.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Top;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class TutorialCharacterPrefabController : MonoBehaviour
{
    private const float ImageMagnification = 2f;

    public Image CharacterImage;
    public GameObject LoadingImageSetterParent;

    public int CurrentPosition { get; set; }

    public ElementType ElementType { get; private set; }
    public TutorialCharacterDto TutorialCharacter { get; private set; }

    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// キャラクターと配置位置を設定し、キャラクター画像を読み込む
    /// </summary>
    public void Set(TutorialCharacterDto data, int position)
    {
        TutorialCharacter = data;
        ElementType = data.CharacterMaster.Element;
        CurrentPosition = position;

        LoadingImageSetterParent.SetActive(true);
        // Errors are ignored, so a failed load leaves the indicator visible. AddTo drops the
        // subscription if this object is destroyed first.
        CharacterAssetBundle.GetFullObservable(data.CharacterMaster.Id, out _assetBundleStruct)
            .Subscribe(OnCharacterImageLoaded, ex => { })
            .AddTo(this);
    }

    private void OnCharacterImageLoaded(Sprite sprite)
    {
        LoadingImageSetterParent.SetActive(false);
        CharacterImage.SetCharacterFullImage(sprite, ImageMagnification);
        // Uses the bundle path written through the out parameter in Set.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
