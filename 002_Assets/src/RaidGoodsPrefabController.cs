/*
 * Shows one raid exchange prize. SetData stores the exchange master, fills the price with the
 * current currency name, and shows either a character icon or an item image with a quantity text.
 * Start then compares the user's owned currency with the price and either shows the alert or
 * enables the button. Clicking opens a confirmation notice whose OK callback sends the exchange id
 * to UIRaidExchangeManager.
 */
using System;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.Shop;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 交換所のイベント項目
/// </summary>
public class RaidGoodsPrefabController : MonoBehaviour
{

	[SerializeField]
	public GameObject LoadingImages;

	[SerializeField]
	public GameObject CharaGameObject;

	[SerializeField]
	public GameObject CharacterIconPrefab;
	[SerializeField]
	public GameObject AlertImage;
	[SerializeField]
	public Image GoodsImage;
	[SerializeField]
	public Text GoodsTitleLabel;
	[SerializeField]
	public Text GoodsNameLabel;
	[SerializeField]
	public Text GoodsPriceLabel;
	[SerializeField]
	public Button CurrentButton;

	/// <summary>
	/// レイドの交換情報
	/// </summary>
	private RaidExchangeMasterDto ExchangeMasterDto { get; set; }

	/// <summary>
	/// 各イベントの景品名
	/// </summary>
	private string GoodsName { get; set; }

	AssetBundleStruct _assetBundleStruct;

	// Use this for initialization
	void Start()
	{
	   //交換に必要なものが足りているかをチェック
		int NeedCount = SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.CurrentCash.TotalCashCount;

		//echange Notfund
		if (NeedCount < ExchangeMasterDto.Price)
		{
			AlertImage.SetActive(true);
			return;
		}

		LoadingImages.SetActive(false);

		//ボタンのイベント登録
		CurrentButton.OnClickResistOverlapAction(() => OnClick());
	}

	/// <summary>
	/// 景品を表示する。キャラクターはアイコン（長押しで詳細）、それ以外はアイテムの画像と個数
	/// </summary>
	public void SetData(RaidExchangeMasterDto masterDto, Action longTapAction)
	{
		ExchangeMasterDto = masterDto;
		GoodsPriceLabel.text = string.Format("{0} {1}", SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.CurrentCash.Name, masterDto.Price);

		// Character prizes return early, so no asset bundle is loaded and _assetBundleStruct keeps
		// its default value.
		if (masterDto.GoodsCharacterDto != null)
		{
			var master = masterDto.GoodsCharacterDto.CharacterMasterDto;
			GoodsName = master.Name;
			GoodsTitleLabel.text = master.Name;
			GoodsNameLabel.text = string.Empty;
			GoodsImage.gameObject.SetActive(false);
			var iconObject = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
			iconObject.transform.SetParent(CharaGameObject.transform, false);
			// Long tap is enabled only when an action was passed.
			iconObject.GetComponent<CharacterIconController>().SetData(master.Id, master.Element, longTapAction != null, longTapAction);
			return;
		}

		var item = masterDto.GoodsItemDto;
		GoodsName = item.Name;
		GoodsTitleLabel.text = item.Name;
		GoodsNameLabel.text = GetGoodsText(item.EquipCategory, item.ItemNum);
		_assetBundleStruct = AssetBundlePath.GetItemAssetBundleStruct(item.EquipCategory, item.ItemId);
		ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(_assetBundleStruct)
			.Subscribe(sprite =>
			{
				if (GoodsImage) GoodsImage.sprite = sprite;
			}, ex => { });
	}

	/// <summary>
	/// アイテム表示文言の取得
	/// </summary>
	private string GetGoodsText(EquipCategory equipCategory, int itemNum)
	{
		// Maps the category to a unit suffix. For example, 1000 of ゴルド gives "1000 ゴルド", 5 of a
		// capacity category gives "+ 5 追加", and 3 of any other category gives "3 個".
		switch (equipCategory)
		{
			case EquipCategory.ゴルド:
				return string.Format("{0} ゴルド", itemNum);
			case EquipCategory.クエスト経験値:
				return string.Format("{0} EXP", itemNum);
			case EquipCategory.フレンドポイント:
				return string.Format("{0} ポイント", itemNum);
			case EquipCategory.パーティコスト:
			case EquipCategory.フレンド上限:
			case EquipCategory.キャラクター所持上限:
				return string.Format("+ {0} 追加", itemNum);
			default:
				return string.Format("{0} 個", itemNum);
		}
	}

	/// <summary>
	/// 交換ボタンをクリック
	/// </summary>
	public void OnClick()
	{
		// Cancel passes no callback, so only OK proceeds to ExecuteExchange.
		NoticeManager.Instance.CreateNotice("交換確認",
			string.Join(Environment.NewLine, new string[]
			{
				string.Format("<color=yellow>{0}</color>と",GoodsName),
				"交換します。",
				"よろしいですか？",
				string.Empty,
				string.Format("必要な{0}：<color=yellow>{1}</color>",SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.CurrentCash.Name,ExchangeMasterDto.Price),
			}),"OK", ExecuteExchange,"キャンセル",null);
	}

	/// <summary>
	/// 本交換を実行
	/// </summary>
	private void ExecuteExchange()
	{
		// Only the exchange id is sent; the price and currency are not passed from here.
		var exchangeValue = new RaidExchangeInfo()
		{
			ExchangeId = ExchangeMasterDto.Id,
		};
		// 交換を実際に行う
		SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.ExecuteExchange(exchangeValue);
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
