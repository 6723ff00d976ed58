/*
 * Fills one limited-shop entry and runs its purchase. Set writes the name, price and end date,
 * enables the buy button from the product's purchase state, and loads the item sprite from an
 * asset bundle. Awake wires the button to a confirmation notice, and choosing the purchase option
 * there starts Buy. Buy stops with a maintenance notice while the shop is closed; otherwise it
 * starts loading and passes the product id to Google in-app billing. The button is switched off
 * again when LimitedShopManager adds this product id to its purchased list, and the bundle
 * recorded by Set is unloaded on destroy.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Shop;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class LimitedShopItemPrefabController : MonoBehaviour {
    public GameObject LoadingImageSetter;
    public Image ItemImage;
    public Text Description;
    
    public Button BuyButton;

    /// <summary>
    /// Stored by Set and read later by the confirmation text and by Buy.
    /// </summary>
    private ShopDetail _shopDetail;
    /// <summary>
    /// Filled through the out parameter when Set requests the sprite; OnDestroy unloads the bundle
    /// by its path.
    /// </summary>
    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// Shows name, price and the sale's end, loads the item's image, and turns the buy button off
    /// for a product that can't be bought or once it has been bought here.
    /// </summary>
    public IEnumerator Set(ShopDetail shopDetail, DateTime endDate) {
        _shopDetail = shopDetail;
        Description.text = string.Join(Environment.NewLine, new[] { shopDetail.Name, string.Format("{0}円", shopDetail.Price), string.Format("{0:yyyy/MM/dd HH:mm}まで", endDate) });
        BuyButton.interactable = shopDetail.CanPurchase == Burst.Shared.Common.AppCode.CanPurchaseResult.購入可能;
        // AddTo ties the subscription to this object, so it ends when the entry is destroyed; each
        // call to Set adds another subscription.
        LimitedShopManager.Instance.PurchasedProductId.ObserveAdd()
            .Where(x => x.Value == shopDetail.ProductId)
            .Subscribe(_ => BuyButton.interactable = false)
            .AddTo(this);

        LoadingImageSetter.SetActive(true);
        // The error handler is empty, so a failed load leaves the sprite unchanged, and the
        // loading indicator is still hidden afterwards.
        yield return AssetBundlePath.GetAssetBundleObservable((Burst.Shared.Common.AppCode.EquipCategory)shopDetail.EquipCategory, shopDetail.EquipId, out _assetBundleStruct)
            .StartAsCoroutine(x => {
                ItemImage.sprite = x;
                ItemImage.enabled = true;
            }, ex => { });
        LoadingImageSetter.SetActive(false);
    }

    private IEnumerator Buy() {
        // While the shop setting is closed, loading is ended and the notice's only button sends
        // the user to HomeScene, so no purchase is made.
        if (!SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem.IsOpenShop) {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
            NoticeManager.Instance.CreateNotice("メンテナンス", "ショップ機能はただいまメンテナンス中です", "ホームへ",
                () => {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
                });
            yield break;
        }
        
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        // Any earlier purchase of the same product id is consumed before a new purchase is
        // requested, and the user's Uid is passed as the second argument.
        Prime31.GoogleIAB.consumeProduct(_shopDetail.ProductId);
        Prime31.GoogleIAB.purchaseProduct(_shopDetail.ProductId, SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid.ToString());
    }
    
    private void OnDestroy() {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
    private void Awake() {
        // A click only opens the confirmation; Buy runs as a coroutine on this object only when 購入
        // is chosen, and キャンセル does nothing.
        BuyButton.OnClickAsObservable().Subscribe(_ => {
            NoticeManager.Instance.CreateNoticeShort("購入確認", string.Join(Environment.NewLine, new[]{ string.Format("「{0}」を購入します。", _shopDetail.Name), "よろしいですか？" }),
            "購入", () => {
                StartCoroutine(Buy());
            }, 
            "キャンセル");
        }).AddTo(this);
    }
}
