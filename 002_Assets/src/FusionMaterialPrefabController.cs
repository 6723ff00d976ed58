/*
 * Holds the UI parts of one fusion material slot, shown or hidden by the effect screen, and
 * unloads its asset bundle when the slot is destroyed.
 */
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Character;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FusionMaterialPrefabController : MonoBehaviour
{
    [SerializeField]
    public Image CharacterImage;
    [SerializeField]
    public GameObject SoulObject;
    [SerializeField]
    public Image PlusImage;
    [SerializeField]
    public Text SelectCountText;

    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// Frees whatever bundle _assetBundleStruct names when this slot is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
