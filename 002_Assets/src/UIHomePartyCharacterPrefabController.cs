using Assets.Scripts.AssetBundles;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// One party slot on the home screen: shows the character's artwork, with a loading indicator
/// until a sprite arrives.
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
        CurrentPosition = currentPosition;
        UserDeckDetail = data;

        // An empty slot shows no character and takes no element colours.
        if (data == null || data.UserEquipCharacter == null)
        {
            ElementType = ElementType.なし;
            LoadingImages.SetActive(false);
            CharacterImage.enabled = false;
            yield break;
        }

        var characterMaster = data.UserEquipCharacter.CharacterMasterDto;
        ElementType = characterMaster.Element;
        LoadingImages.SetActive(true);

        // Only this bundle's path is kept, so OnDestroy unloads this one.
        yield return CharacterAssetBundle.GetFullObservable(characterMaster.Id, out _assetBundleStruct)
            .StartAsCoroutine(x =>
            {
                LoadingImages.SetActive(false);
                CharacterImage.SetCharacterFullImage(x, HomeCharacterImageMagnification);
                CharacterImage.enabled = true;
            },
            ex => Debug.Log(ex.Message));
    }

    /// <summary>
    /// If Set never ran, _assetBundleStruct still holds its default value.
    /// </summary>
    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
