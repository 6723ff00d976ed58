/*
 * Holds a banner row's references: a parent for the loading image, the banner image, its button
 * and asset bundle data.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Home;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class InductionBannerPrefabController : MonoBehaviour
{

	public GameObject LoadingImageSetterParent;
	public Image BannerImage;
	public Button Button;

	private AssetBundleStruct _assetBundleStruct;
}
