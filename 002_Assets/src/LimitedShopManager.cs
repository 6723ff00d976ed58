/*
 * Runs the limited-time shop page on top of UIShopManager. It supplies the product-list API path
 * and builds a horizontal scroll view of only those shop details whose product ids came back as
 * Google SKUs. It also handles a finished purchase. OnSuccess updates the diamonds and characters
 * held in GlobalObject, then adds the product id to PurchasedProductId, which the entry
 * controllers watch so they can disable their buy buttons. A static instance lets entries reach
 * the manager while the scene lives, and it is cleared when the manager is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Shop;
using Prime31;
using UniRx;
using UnityEngine;

public class LimitedShopManager : UIShopManager {
    public GameObject LimitedShopPrefab;
    private static LimitedShopManager _instance;
    public UniRx.ReactiveCollection<string> PurchasedProductId = new UniRx.ReactiveCollection<string>();
    
    protected override string ProductListApiPath {
        get { return "api/ShopApi/GetLimitedShop"; }
    }

    protected override void SetDataToScrollView(GameObject targetObj, ShopDetail shopDetail, int index) {
        var limitedShopPrefabController = targetObj.GetComponentInChildren<LimitedShopPrefabController>();
        // Every entry is given the end date of the whole shop DTO, not a date of its own.
        StartCoroutine(limitedShopPrefabController.Set(shopDetail, ShopDto.EndDate));
    }
    
    protected override void OnSuccess(ShopBuyResult result, ShopDetail shopDetail, string receipt, string signature) {
        NoticeManager.Instance.CreateNotice("購入完了", "購入が完了しました。", "OK", null);
        
        // default(int) is 0, so the paid diamond balance changes only when the result carries a
        // non-zero amount.
        if (result.AdditionalDiamond != default(int)) {
            SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.PaidDiamond += result.AdditionalDiamond;
        }

        if (result.AdditionalCharacters.Any()) {
            // Concat with ToArray builds a new array that replaces the stored one; for example, 3
            // held characters plus 2 added give a new array of 5.
            SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters.Concat(result.AdditionalCharacters).ToArray();
        }
        
        PurchasedProductId.Add(shopDetail.ProductId);
    }
    
    protected override IEnumerator OnSuccessAndroidCoroutine(IEnumerable<GoogleSkuInfo> skuInfos)
    {
        // Without shop data or SKU list, the scene is still shown, only with no list built.
        if (ShopDto == null || skuInfos == null) {
            yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
            yield break;
        }
        
        var productIds = skuInfos.Select(x => x.productId).ToArray();
        // Details whose ProductId is not among the SKU ids are left out; for SKUs A and B, a shop
        // listing A, B and C shows two entries.
        yield return StartCoroutine(UIScrollViewController.CreateScrollView<ShopDetail>(ShopDto.ShopDetails.Where(x => 
                productIds.Contains(x.ProductId)), LimitedShopPrefab,
            SetDataToScrollView, Assets.Scripts.Core.ScrollViewType.Horizontal));
        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
    }
    
    public static LimitedShopManager Instance {
        get {
            // When the field is empty, for example before Awake has run, a scene search fills it;
            // the cached result may still be null.
            if (_instance != null) {
                return _instance;
            }
            
            _instance = FindObjectOfType<LimitedShopManager>();
            return _instance;
        }
    }

    public static bool Exists {
        get { return Instance != null; }
    }

    public void Awake() {
        // The first instance to wake claims the field; a later, different one removes only its own
        // component, not its GameObject.
        if (_instance == null) {
            _instance = this;
        }
        else if (Instance != this) {
            Destroy(this);
        }
    }

    public void OnDestroy() {
        // Records the scene in the navigation history on every destroy, and clears the static
        // field so that Instance searches again.
        GlobalSceneHistory.AddHistory("LimitedShopScene");
        _instance = null;
    }
}
