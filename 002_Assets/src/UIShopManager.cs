/*
 * Runs the shop screen and Google Play billing. Start subscribes to the store's events and fetches
 * the product list from the server. The ShopDto handler asks the store for those SKUs, and the
 * inventory handler lists only the shop details the store returned. A successful purchase is saved
 * to PlayerPrefs under a per-product key and _buying is set before the server is asked to grant
 * it. Only after the grant is the product consumed, its key deleted and _buying cleared. Each
 * frame while nothing is being bought, any saved key left over is reported to a log API, consumed
 * and deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Configuration;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Shop;
using Burst.Shared.NotGaming.Dto;
using Mobage.Ad;
using Mobage.Core.Base.Common;
using Prime31;
using Prime31.GoogleIABRx;
using UniRx.Triggers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ショップ画面
/// </summary>
public partial class UIShopManager : MonoBehaviour
{
    #region パブリック変数

    [SerializeField]
    public UIScrollViewController UIScrollViewController;
    [SerializeField]
    public GameObject ShopItemPrefab;
    /// <summary>
    /// 決済を確認するボタンのオブジェクト
    /// </summary>
    [SerializeField]
    public Button SettlementButton;
    [SerializeField]
    public Button SpecifiedCommercialTransactionsButton;
    /// <summary>
    /// Set from the server's ShopDto and raised by each purchase's price in OnSuccess, so
    /// subscribers see the month's running spend.
    /// </summary>
    [HideInInspector]
    public ReactiveProperty<int> ChargingForCurrentMonth = new IntReactiveProperty();

    #endregion

    /// <summary>
    /// Null until the product list response arrives; OnSuccessAndroidCoroutine treats null as
    /// failure and just shows the scene.
    /// </summary>
    protected ShopDto ShopDto;

    #region プライベート変数

    /// <summary>
    /// True from a store-reported purchase until the server grant succeeds; while it is set, the
    /// per-frame leftover sweep in Start is paused.
    /// </summary>
    private bool _buying;
    private static UIShopManager _instance;
    /// <summary>
    /// SKUs the store returned, set in OnSuccessAndroidCoroutine; while this is still null the
    /// leftover sweep stays off.
    /// </summary>
    private string[] productIds;

    #endregion

    #region プロパティ

    /// <summary>
    /// 月額パスを持っているか
    /// </summary>
    public bool HasMonthlyPass { get; set; }

    /// <summary>
    /// Maps the player's age category to an amount: 5000 for Under16, 20000 for Between16And19, and
    /// 0 for Over20 or any other value.
    /// </summary>
    public int ChargingLimit
    {
        get
        {
            switch (GlobalObject.Instance.AgeCategory)
            {
                case AgeCategory.Under16:
                    return 5000;
                case AgeCategory.Between16And19:
                    return 20000;
                case AgeCategory.Over20:
                    return 0;
                default:
                    return 0;
            }
        }
    }

    #endregion

    #region クラス

    /// <summary>
    /// 商品一覧を取得するAPI
    /// </summary>
    protected virtual string ProductListApiPath
    {
        // Virtual, so a derived shop can override it to fetch its list from another endpoint.
        get { return "api/ShopApi/Get"; }
    }

    /// <summary>
    /// The store's answers come as events on this object. A purchase left unconsumed (the app
    /// stopped before the server granted it) is reported and consumed while nothing is being
    /// bought.
    /// </summary>
    private void Start()
    {
        gameObject.OnQueryInventorySucceededAsObservable().Subscribe(OnQueryInventorySucceeded, OnQueryInventoryError).AddTo(gameObject);
        gameObject.OnQueryInventoryFailedAsObservable().Subscribe(OnQueryInventoryFailed).AddTo(gameObject);
        gameObject.OnPurchaseFailedAsObservable().Subscribe(OnPurchaseCancelled).AddTo(gameObject);
        gameObject.OnPurchaseSucceededAsObservable().Subscribe(OnPurchaseSucceeded, OnPurchaseSucceededError).AddTo(gameObject);
        // This runs every frame, but ConsumeRemainingProducts is called only when no purchase is
        // in flight and at least one known product id still has a saved key.
        this.UpdateAsObservable().Where(IsNotBuying).Where(HasNotConsumedProduct).Subscribe(ConsumeRemainingProducts).AddTo(gameObject);
        GetProductList();
    }

    private void GetProductList()
    {
        // The OnSuccess overload taking ShopDto is picked here by type. Failures go to
        // OnGetProductListFailed, which hands this method to ApiUtil.OnFail as the retry.
        ObservableAPI.GetApiAsync<ShopDto>(ProductListApiPath).Subscribe(OnSuccess, OnGetProductListFailed);
    }

    protected void OnSuccess(ShopDto data)
    {
        ShopDto = data;
        HasMonthlyPass = data.HasMonthlyPass;
        ChargingForCurrentMonth.Value = data.ChargingForCurrentMonth;
        // ボタンの登録
        SettlementButton.OnClickResistOverlapAction(() => Application.OpenURL(GlobalObject.Instance.SettingsItem.GetFdmlUrl()), 0.5f);
        SpecifiedCommercialTransactionsButton.OnClickResistOverlapAction(() => Application.OpenURL(GlobalObject.Instance.SettingsItem.GetSctlUrl()), 0.5f);

        // The store is asked only for SKUs the server listed; its answer arrives through
        // OnQueryInventorySucceeded or the failure handlers subscribed in Start.
        var skuDetails = ShopDto.ShopDetails.Select(x => x.ProductId);
        GoogleIAB.queryInventory(skuDetails.ToArray());
    }

    /// <summary>
    /// Applies a granted purchase locally: it adds the server's diamond count to PaidDiamond and
    /// announces it. When the item's category is マンスリーパス it also marks the monthly pass with its
    /// expiry. It then adds the price to the month's spend, so 100 spent plus a 120 item gives 220.
    /// </summary>
    protected virtual void OnSuccess(ShopBuyResult result, ShopDetail shopDetail, string receipt, string signature)
    {
        GlobalObject.Instance.UserInfo.PaidDiamond += result.AdditionalDiamond;

        NoticeManager.Instance.CreateNotice("購入完了", string.Format("ダイヤが<color=yellow>{0}個</color>増えました。", result.AdditionalDiamond), "OK", null);
        if (shopDetail.EquipCategory == (int)EquipCategory.マンスリーパス)
        {
            HasMonthlyPass = true;
            GlobalObject.Instance.UserInfo.MonthlyPassExpire = result.MonthlyPassExpire;
        }

        ChargingForCurrentMonth.Value += shopDetail.Price;
    }

    /// <summary>
    /// Gets the player preferences product identifier key.
    /// </summary>
    /// <returns>The player preferences product identifier key.</returns>
    /// <param name="productId">Product identifier.</param>
    private static string PlayerPrefsProductIdKey(string productId)
    {
        // Prefix plus SKU gives one PlayerPrefs key per product, so at most one unfinished
        // purchase per SKU is remembered.
        return "NotConsumedProduct-" + productId;
    }

    /// <summary>
    /// ショップ購入
    /// </summary>
    /// <returns>The buy from shop api.</returns>
    /// <param name="param">Parameter.</param>
    private void RequestShopApiBuy(ShopParameter param, GooglePurchase googlePurchase, ShopDetail shopDetail, BillingEvent billingEvent)
    {
        GlobalNavigatorController.Instance.StartLoading();
        // The grant request times out after 30 seconds. On error, ApiUtil.OnFail receives a
        // closure that reissues the same request with the same purchase data.
        ObservableAPI.PostApiAsync<ShopParameter, ShopBuyResult>("api/ShopApi/Buy", param).Timeout(TimeSpan.FromSeconds(30)).Subscribe(x =>
        {
            SendBillingEvent(billingEvent);
            // Consuming the product and deleting its key happen only after the server has
            // answered, so a purchase whose grant never arrived stays saved for the leftover
            // sweep.
            GoogleIAB.consumeProduct(googlePurchase.productId);
            var key = PlayerPrefsProductIdKey(googlePurchase.productId);
            PlayerPrefs.DeleteKey(key);
            // Clearing the flag re-enables the sweep; the key is already gone, so this purchase is
            // not reported again.
            _buying = false;
            OnSuccess(x, shopDetail, googlePurchase.originalJson, googlePurchase.signature);
        }, ex => ApiUtil.OnFail(ex, () => RequestShopApiBuy(param, googlePurchase, shopDetail, billingEvent)));
    }

    #endregion

    #region シングルトン

    /// <summary>
    /// インスタンスの取得
    /// </summary>
    /// <value>The instance.</value>
    public static UIShopManager Instance
    {
        get
        {
            // Falls back to searching the scene; the result is null when no UIShopManager exists,
            // which Exists reports as false.
            if (_instance != null)
            {
                return _instance;
            }
            _instance = FindObjectOfType<UIShopManager>();
            return _instance;
        }
    }

    public static bool Exists
    {
        get { return Instance != null; }
    }

    /// <summary>
    /// インスタンスの初期化
    /// </summary>
    public void Awake()
    {
        // The first instance to wake claims the slot. A later one that isn't the held instance
        // removes only its own component, not its GameObject.
        if (_instance == null)
        {
            _instance = this;
            return;
        }
        if (Instance == this)
        {
            return;
        }
        Destroy(this);
    }

    /// <summary>
    /// シーン終了時等にインスタンスを初期化
    /// </summary>
    public void OnDestroy()
    {
        // Records the shop in scene history and clears the slot so the next scene's shop can
        // register.
        GlobalSceneHistory.AddHistory("ShopScene");
        _instance = null;
    }

    #endregion

    #region Android版

    /// <summary>
    /// Androidプロダクトの登録をします
    /// </summary>
    /// <param name="productInfo">Product info.</param>
    private static void RegisterIABBillingProduct(List<GoogleSkuInfo> productInfo)
    {
        // One try wraps the whole loop, so an exception on one SKU skips every SKU after it and is
        // only logged.
        try
        {
            foreach (var sku in productInfo)
            {
                var productId = sku.productId;
                var priceFormatted = sku.price;
                var priceCurrencyCode = sku.priceCurrencyCode;
                var priceInMicrosecond = sku.priceAmountMicros;

                // The store gives prices in micro-units, so 120000000 divided by 1000000 is 120.
                var price = decimal.Divide(priceInMicrosecond, 1000000);
                BillingProduct newProduct = new IABBillingProduct(productId, price, priceCurrencyCode, priceFormatted);
                AdEventReporter reporter = new AdEventReporter();
                reporter.RegisterBillingProduct(newProduct,
                    () => { MLog.d("RegisterBillingProduct Success:\n" + newProduct); },
                    (AdError error) => { MLog.e("RegisterBillingProduct Error:" + error); });
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    protected virtual IEnumerator OnSuccessAndroidCoroutine(IEnumerable<GoogleSkuInfo> skuInfos)
    {
        // 失敗時はホームに戻る
        if (ShopDto == null || skuInfos == null)
        {
            yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
            yield break;
        }
        var skuDetails = skuInfos.Select(x => x.productId);
        productIds = skuDetails.ToArray();
        ChargingForCurrentMonth.Value = ShopDto.ChargingForCurrentMonth;
        // Only shop details whose ProductId the store returned are listed: with A, B and C on the
        // server and A and C from the store, two items are shown.
        yield return StartCoroutine(UIScrollViewController.CreateScrollView(ShopDto.ShopDetails.Where(x => productIds.Contains(x.ProductId)),
            ShopItemPrefab, SetDataToScrollView, ScrollViewType.Vertical));

        yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
    }

    protected virtual void SetDataToScrollView(GameObject targetObj, ShopDetail shopDetail, int index)
    {
        var itemController = targetObj.GetComponentInChildren<UIShopItemPrefabController>();
        itemController.Set(ShopDto.ShopId, shopDetail);
    }

    private static void SendBillingEvent(BillingEvent billingEvent)
    {
        try
        {
            // The event is keyed to the device GUID and carries player_level only when user info
            // is loaded; if the send fails, the event is queued as unsent.
            billingEvent.UserId = GlobalObject.Instance.DeviceGuid;
            if (GlobalObject.Instance.UserInfo != null)
            {
                billingEvent.PutPayload("player_level", GlobalObject.Instance.UserInfo.Rank.ToString());
            }

            AdEventReporter reporter = new AdEventReporter();
            reporter.SendBillingEvent(billingEvent,
                () => { },
                (AdError error) => { AdEventReporter.EnqueueUnsentEvent(billingEvent); });
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    #region イベントサブスク

    private static void LoadHomeScene()
    {
        GlobalNavigatorController.Instance.LoadScene("HomeScene", 0f, null);
    }

    private static void LoadHomeSceneOnBack()
    {
        GlobalNavigatorController.Instance.LoadScene("HomeScene", 0f, null);
    }

    /// <summary>
    /// The Unit parameter lets these plug straight into Where on the per-frame stream.
    /// </summary>
    bool IsNotBuying(Unit unit)
    {
        return !_buying;
    }

    bool HasNotConsumedProduct(Unit unit)
    {
        if(productIds == null)
        {
            return false;
        }
        return productIds.Any(y => PlayerPrefs.HasKey(PlayerPrefsProductIdKey(y)));
    }

    void ConsumeRemainingProducts(Unit unit)
    {
        // 消費できてなかったプロダクトがあったら
        foreach(var productId in productIds.Where(x => PlayerPrefs.HasKey(PlayerPrefsProductIdKey(x))))
        {
            // The stored value is the purchase's original JSON rather than a key, and it is sent
            // in the log's Trace.
            var key = PlayerPrefs.GetString(PlayerPrefsProductIdKey(productId));
            var url = string.Format("api/unityunhandledlog");
            var dto = new UnityUnhandledExceptionDto
            {
                Count = 1,
                DeviceModel = GlobalObject.DeviceModel,
                OperatingSystem = GlobalObject.OperatingSystem,
                AppVersion = ClientSettings.GetAppVersion(),
                AppEnvironment = ClientSettings.GetEnvironment(),
                Platform = GlobalObject.Platform.ToString(),
                Uid = GlobalObject.Instance.Uid,
                SceneName = "ShopManager",
                Condition = "consumeProduct: " + productId,
                Trace = string.Format("購入アイテムが付与されていない可能性があります JSON: {0}", key)
            };

            ObservableAPI.PostNotGamingApiAsync<UnityUnhandledExceptionDto>(url, dto).Subscribe();
            // Each leftover is logged, consumed at the store and has its key deleted, so it is
            // handled once; no grant request is made for it.
            GoogleIAB.consumeProduct(productId);
            PlayerPrefs.DeleteKey(PlayerPrefsProductIdKey(productId));
        }
    }

    void OnQueryInventorySucceeded(Tuple<List<GooglePurchase>, List<GoogleSkuInfo>> tuple)
    {
        // The SKU list (Item2) is registered with the ad reporter and then used to build the shop
        // list.
        RegisterIABBillingProduct(tuple.Item2);
        StartCoroutine(OnSuccessAndroidCoroutine(tuple.Item2));
    }

    void OnQueryInventoryError(Exception ex)
    {
        // Subscribed as the error handler of the inventory-success stream. It ends loading, logs
        // the exception with its stack and offers a retry that restarts from GetProductList.
        GlobalNavigatorController.Instance.EndLoading();
        var dto = new UnityUnhandledExceptionDto()
        {
            Count = 1,
            DeviceModel = GlobalObject.DeviceModel,
            OperatingSystem = GlobalObject.OperatingSystem,
            AppVersion = ClientSettings.GetAppVersion(),
            AppEnvironment = ClientSettings.GetEnvironment(),
            Platform = UnityEngine.Application.platform.ToString(),
            Uid = GlobalObject.Instance.Uid,
            SceneName = "Shop",
            Condition = "UIShopManager OnQueryInventorySucceededAsObservable " + ex.Message,
            Trace = ex.StackTrace
        };
        ObservableAPI.PostNotGamingApiAsync<UnityUnhandledExceptionDto>("api/unityunhandledlog", dto).Subscribe();
        NoticeManager.Instance.CreateNotice("エラーが発生しました。", "商品の取得でエラーが発生しました。", "リトライ", GetProductList);
    }

    void OnQueryInventoryFailed(string error)
    {
        // Here the store itself reported a failure message, which becomes the log's Trace; the
        // retry restarts from GetProductList.
        GlobalNavigatorController.Instance.EndLoading();
        var dto = new UnityUnhandledExceptionDto()
        {
            Count = 1,
            DeviceModel = GlobalObject.DeviceModel,
            OperatingSystem = GlobalObject.OperatingSystem,
            AppVersion = ClientSettings.GetAppVersion(),
            AppEnvironment = ClientSettings.GetEnvironment(),
            Platform = UnityEngine.Application.platform.ToString(),
            Uid = GlobalObject.Instance.Uid,
            SceneName = "Shop",
            Condition = "UIShopManager OnQueryInventoryFailedAsObservable",
            Trace = error
        };
        ObservableAPI.PostNotGamingApiAsync<UnityUnhandledExceptionDto>("api/unityunhandledlog", dto).Subscribe();
        NoticeManager.Instance.CreateNotice("エラーが発生しました。", "商品の取得でエラーが発生しました。", "リトライ", GetProductList);
    }

    static void OnPurchaseCancelled(Tuple<string, int> tuple)
    {
        // Every purchase failure from the store arrives here and is shown as a cancellation.
        GlobalNavigatorController.Instance.EndLoading();
        NoticeManager.Instance.CreateNotice("キャンセルされました", "購入がキャンセルされました。", "閉じる", null);
    }

    void OnPurchaseSucceeded(GooglePurchase googlePurchase)
    {
        // The flag and the saved JSON are in place before any network call, so stopping the app
        // mid-grant leaves a record the sweep can find once product ids are loaded again.
        _buying = true;

        var key = PlayerPrefsProductIdKey(googlePurchase.productId);
        PlayerPrefs.SetString(key, googlePurchase.originalJson);
        PlayerPrefs.Save();

        // First throws when the purchased SKU has no matching shop detail.
        var detail = ShopDto.ShopDetails.First(y => y.ProductId == googlePurchase.productId);

        var purchaseSucceedUrl = string.Format("api/purchasesucceed");
        var purchaseSucceedDto = new PurchaseSucceedDto
        {
            Uid = GlobalObject.Instance.UserInfo.Uid,
            AppVersion = ClientSettings.GetAppVersion(),
            AppEnvironment = ClientSettings.GetEnvironment(),
            Platform = UnityEngine.Application.platform.ToString(),

            Signature = googlePurchase.signature,
            ProductId = googlePurchase.productId,
            Receipt = googlePurchase.purchaseToken,
            Price = detail.Price
        };
        // This report is fire-and-forget; its result is not awaited before the grant request is
        // sent.
        ObservableAPI.PostNotGamingApiAsync<PurchaseSucceedDto>(purchaseSucceedUrl, purchaseSucceedDto).Subscribe();

        // 購入検証処理
        var parameter = new ShopParameter
        {
            ShopId = ShopDto.ShopId,
            ProductId = googlePurchase.productId,
            Receipt = googlePurchase.purchaseToken,
            Signature = googlePurchase.signature,
            TransactionState = googlePurchase.purchaseState.ToString(),
            OriginalJson = googlePurchase.originalJson,
            TransactionId = googlePurchase.orderId
        };

        // The billing event is built now but sent only after the grant succeeds.
        var billingEvent = new IABBillingEvent(googlePurchase.orderId, googlePurchase.productId);

        RequestShopApiBuy(parameter, googlePurchase, detail, billingEvent);
    }

    static void OnPurchaseSucceededError(Exception ex)
    {
        // Only logs the error; it shows no notice and does not end loading.
        var dto = new UnityUnhandledExceptionDto()
        {
            Count = 1,
            DeviceModel = GlobalObject.DeviceModel,
            OperatingSystem = GlobalObject.OperatingSystem,
            AppVersion = ClientSettings.GetAppVersion(),
            AppEnvironment = ClientSettings.GetEnvironment(),
            Platform = UnityEngine.Application.platform.ToString(),
            Uid = GlobalObject.Instance.Uid,
            SceneName = "Shop",
            Condition = "UIShopManager OnPurchaseSucceededAsObservable " + ex.Message,
            Trace = ex.StackTrace
        };
        ObservableAPI.PostNotGamingApiAsync<UnityUnhandledExceptionDto>("api/unityunhandledlog", dto).Subscribe();
    }

    void OnGetProductListFailed(Exception ex)
    {
        ApiUtil.OnFail(ex, GetProductList, false);
    }

    #endregion

    #endregion
}
