/*
 * Shows one tutorial tip. Set fills in the description text and hides its panel when the text is
 * null or empty. It then loads the tip sprite from an asset bundle while a loading indicator is
 * shown, and the subscription is tied to this component. The bundle loaded by Set is unloaded by
 * path in OnDestroy.
 */
using System;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Top;
using UniRx;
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
	/// 説明文を出し、Tips画像を読み込む
	/// </summary>
	public void Set(TutorialTipsMasterDto data)
	{
		Description.text = data.Description;
		DescriptionPanel.SetActive(!string.IsNullOrEmpty(data.Description));

		// The struct is stored in a field so that OnDestroy can unload the same bundle path later.
		_assetBundleStruct = new AssetBundleStruct { AssetBundlePath = data.AssetBundlePath, AssetName = data.AssetBundleName };
		LoadingImageSetterParent.SetActive(true);
		ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(_assetBundleStruct)
			.Subscribe(x =>
			{
				// On success the loading indicator is hidden and the image is only enabled now
				// that it has a sprite.
				LoadingImageSetterParent.SetActive(false);
				TipsImage.sprite = x;
				TipsImage.enabled = true;
			}, OnFail)
			.AddTo(this);
	}

	private void OnDestroy()
	{
		AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
	}

	private static void OnFail(Exception ex)
	{
	}

	private static void OnFailLoadImageCoroutine(Exception ex)
	{
	}
}
