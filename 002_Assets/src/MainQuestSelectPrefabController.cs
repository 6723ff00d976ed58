using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Quest;
using Assets.Scripts.EnumValues.Quest;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Quest;
using DG.Tweening;
using UniRx;
using JetBrains.Annotations;

public class MainQuestSelectPrefabController : MonoBehaviour
{
    public GameObject LoadingImages;

    public Button SelfButton;

    public Image BannerIcon;

    public Text Title;

    public Text State;

    public Animator SelfAnimator;
    
    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// Starts hidden so the loading indicator only appears once something turns it on, not on the
    /// first frame after the prefab is instantiated.
    /// </summary>
    private void Awake() => LoadingImages.SetActive(false);

    /// <summary>
    /// Releases the bundle named by the stored path when this entry is destroyed, so every banner
    /// entry accounts for its own bundle.
    /// </summary>
    private void OnDestroy() => AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
}
