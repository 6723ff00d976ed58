/*
 * Shows one induction banner. Set loads its image asynchronously and makes the button open its
 * URL, and OnDestroy unloads the asset bundle recorded during the load.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Home;
using UniRx;
using UnityEngine;

public partial class InductionBannerPrefabController
{
	/// <summary>
	/// バナー画像を読み込み、押すとバナーのURLを開く
	/// </summary>
	public void Set(InductionBannerDto data)
	{
		// If the load fails, the loading images stay visible and the banner image is never
		// enabled.
		AssetBundlePath.GetInductionBannerObservable(data.Id, out _assetBundleStruct)
			.Subscribe(x =>
			{
				// The load can finish after this banner is destroyed.
				if (!BannerImage)
				{
					return;
				}

				LoadingImageSetterParent.SetActive(false);
				BannerImage.sprite = x;
				BannerImage.enabled = true;
			}, ex => { })
			.AddTo(this);

		Button.OnClickResistOverlapAction(() => Application.OpenURL(data.Url));
	}

	private void OnDestroy()
	{
		AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
	}
}
