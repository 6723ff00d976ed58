using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Attribute;
using Assets.Scripts.Core.LogProvider;
using Assets.Scripts.Extensions;
using Burst.Shared.Api.User;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using System.Collections;
using UnityEngine;

/// <summary>
/// One party slot on the home screen: shows the character's artwork, or its upgraded artwork, with
/// a loading indicator until a sprite arrives.
/// </summary>
public class UIHomePartyCharacterPrefabController : MonoBehaviour
{
    public GameObject LoadingImages;
    public UnityEngine.UI.Image CharacterImage;

    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// Scale factor passed to SetCharacterFullImage for home-screen artwork.
    /// </summary>
    private const float HomeCharacterImageMagnification = 1.3671875f;

    public int CurrentPosition { get; set; }
    public ElementType ElementType { get; private set; }
    public UserDeckDetailDto UserDeckDetail { get; private set; }

    public IEnumerator Set(UserDeckDetailDto data, int currentPosition)
    {
        ElementType = data.Element;
        CurrentPosition = currentPosition;
        UserDeckDetail = data;
        LoadingImages.SetActive(true);

        // 素のアバターか、キャラクターバージョンアップのアバターなのかを判断して、アバターを取得する
        var isVersionUp = data.CharacterVersionUpId != 0 && data.CharacterVersionUpLv != 0;

        // The upgraded avatar is used only when both the upgrade id and the upgrade level are
        // nonzero.
        var avatarId = isVersionUp ? data.CharacterVersionUpAvatarId : data.AvatarId;
        // Only this bundle's path is kept, so OnDestroy unloads this one; the full-image bundle is
        // not tracked.
        yield return _assetBundleStruct = AssetBundleManager.LoadAsset(typeof(Sprite),
            AssetBundleUtility.UnitAvatar(AvatarPartsList.ToAvatarType(avatarId)),
            "UnitAvatar" + AvatarPartsList.ToAvatarType(avatarId),
            x =>
            {
                LoadingImages.SetActive(false);
                CharacterImage.SetCharacterFullImage(x, HomeCharacterImageMagnification);
            },
            ex => Log.Info(LogCategory.UI, ex.Message)
            );


        // Loaded after the avatar, so when both succeed the full illustration replaces the avatar
        // sprite.
        if (isVersionUp && data.CharacterVersionUpIllustId != 0)
        {
            yield return AssetBundleManager.LoadAsset(typeof(Sprite),
                AssetBundleUtility.UnitFullImage(CharacterVersionUpsList.ToCvUnitFullImageType(data.CharacterVersionUpIllustId)),
                "UnitFullImage" + CharacterVersionUpsList.ToCvUnitFullImageType(data.CharacterVersionUpIllustId),
                x =>
                {
                    LoadingImages.SetActive(false);
                    CharacterImage.SetCharacterFullImage(x, HomeCharacterImageMagnification);
                },
                ex => Log.Info(LogCategory.UI, ex.Message)
            );
        }
    }

    /// <summary>
    /// If Set never ran, _assetBundleStruct still holds its default value.
    /// </summary>
    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
