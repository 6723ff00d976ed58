/*
 * Loads the invite campaign. GetInformation fetches it and runs OnSuccess as a coroutine.
 * DisplayCampaignImage loads the campaign image while a loading indicator shows. OnDestroy unloads
 * the bundle recorded by that load.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Invite;
using UniRx;

public partial class InviteTopController
{
	/// <summary>
	/// 招待キャンペーンの情報を取得する
	/// </summary>
	private void GetInformation()
	{
		ObservableAPI.GetApiAsync<InviteGetResult>("api/InviteApi/Get")
			.Subscribe(x => StartCoroutine(OnSuccess(x)), ex => ApiUtil.OnFail(ex, GetInformation))
			.AddTo(this);
	}

	/// <summary>
	/// キャンペーンの画像を表示する（0はキャンペーン期間外の画像）
	/// </summary>
	private void DisplayCampaignImage(int campaignId)
	{
		LoadingImageSetterParent.SetActive(true);
		AssetBundlePath.GetInviteCampaignImageObservable(campaignId, out _assetBundleStruct)
			.Subscribe(sprite =>
			{
				// The loading indicator is hidden whether the load succeeds or fails.
				Image.sprite = sprite;
				LoadingImageSetterParent.SetActive(false);
			}, ex => LoadingImageSetterParent.SetActive(false))
			.AddTo(this);
	}

	private void OnDestroy()
	{
		AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
	}
}
