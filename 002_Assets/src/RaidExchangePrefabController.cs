/*
 * Shows one raid currency entry in the exchange. SetData writes the name, the owned/limit count
 * and the weekly normal and ranking counts, then starts loading the currency icon. The button
 * stores this CashId on UIRaidExchangeManager before moving to the next panel. The asset bundle
 * recorded during loading is unloaded in OnDestroy.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 交換所のイベント項目
/// </summary>
public class RaidExchangePrefabController : MonoBehaviour
{
	public GameObject LoadingImages;
	public Text CashNameLabel;
	public Image CashImage;
	public Text CashCountLabel;
	public Text CashWeekLabel;
	public Text CashRankingLabel;
	public Button CurrentButton;

	private AssetBundleStruct _assetBundleStruct;

	/// <summary>
	/// Raid用通貨ID
	/// </summary>
	private int CashId { get; set; }

	// Use this for initialization
	private void Start()
	{
		// 交換ボタンのイベント登録
		CurrentButton.OnClickResistOverlapAction(() => OnClick());
	}

	/// <summary>
	/// 通貨の名前、所持数、今週の獲得数（通常とランキング）とアイコンを表示する
	/// </summary>
	public void SetData(RaidCashMasterDto masterDto)
	{
		CashId = masterDto.Id;
		CashNameLabel.text = masterDto.Name;
		CashCountLabel.text = string.Format("{0}/{1}", masterDto.TotalCashCount, masterDto.CashLimitCount);
		CashWeekLabel.text = string.Format("{0}/{1}", masterDto.NormalWeekCashCount, masterDto.NormalWeekLimit);
		CashRankingLabel.text = string.Format("{0}/{1}", masterDto.RankingWeekCashCount, masterDto.RankingWeekLimit);

		LoadingImages.SetActive(true);
		// The out struct is assigned before the call returns, so OnDestroy can unload the bundle
		// even if the sprite never arrives.
		AssetBundlePath.GetRaidCashObservable(masterDto.Id, out _assetBundleStruct)
			.Subscribe(sprite =>
			{
				// Unity's implicit bool check skips components that were already destroyed when
				// the load completes late; on error, only the loading indicator is hidden.
				if (CashImage) CashImage.sprite = sprite;
				if (LoadingImages) LoadingImages.SetActive(false);
			}, ex =>
			{
				if (LoadingImages) LoadingImages.SetActive(false);
			});
	}

	/// <summary>
	/// 交換ボタンをクリック
	/// </summary>
	public void OnClick()
	{
		SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.CashId = CashId;

		// 交換リストを表示
		SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.OnGoNextPanel();
	}

	/// <summary>
	/// 破棄する時に開放
	/// </summary>
	private void OnDestroy()
	{
		// キャッシュから削除
		AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false, false);
	}

}
