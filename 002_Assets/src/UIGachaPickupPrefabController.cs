using Assets.Scripts.AssetBundles;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class UIGachaPickupPrefabController : MonoBehaviour
{
    public GameObject LoadingImages;
    public Image Image;
    private AssetBundleStruct _assetBundleStruct;

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
