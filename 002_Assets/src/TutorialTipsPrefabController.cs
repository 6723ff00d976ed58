using System;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class TutorialTipsPrefabController : MonoBehaviour
{
	private const int BrTagThreshold = 4;
	public GameObject LoadingImageSetterParent;
	public Image TipsImage;
	public GameObject DescriptionPanel;
	public Text Description;

	private AssetBundleStruct _assetBundleStruct;

	/// <summary>
	/// Unloads the asset bundle named by _assetBundleStruct when this tips object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
	}

	/// <summary>
	/// Load failures are ignored, and the panel stays as it is.
	/// </summary>
	private static void OnFail(Exception ex)
	{
	}

	private static void OnFailLoadImageCoroutine(Exception ex)
	{
	}
}
