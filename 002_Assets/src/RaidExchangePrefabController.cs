using AssetBundles;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Raid;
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
	/// 交換ボタンをクリック
	/// </summary>
	public void OnClick()
	{
		// The selected currency id must be stored on the manager before moving to the next panel,
		// because that panel reads it.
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
