/*
 * Holds the UI references for one arena rank reward row and hides its loading images on Start.
 * When the row is destroyed, it unloads the asset bundle at the path stored in _assetBundleStruct,
 * passing false for both flags.
 */
using Assets.Scripts.AssetBundles;
using Burst.Shared.Dto.Arena;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class ArenaRankRewardPrefabController : MonoBehaviour
{
    public GameObject LoadingImages;
    public GameObject CharaGameObject;
    public GameObject CharacterIconPrefab;
    public GameObject AlertImage;
    public GameObject GetImage;

    public Image ItemImage;
    public Text ArenaRankText;
    public Text RewardNameText;
    public Text RewardGetDateText;

    private AssetBundleStruct _assetBundleStruct;

    private void Start()
    {
        LoadingImages.SetActive(false);
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false, false);
    }
}
