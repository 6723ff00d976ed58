/*
 * Drives one diamond purchase entry in the shop. Start wires a confirm-then-buy button and follows
 * the shop manager's monthly charge total to enable or disable it. Set stores the detail, adds the
 * diamond animation object and writes the label. Buy checks that the shop is open and, for
 * category 15, the diamond cap before starting a Google IAB purchase. SwitchButtonOnOff reads
 * _shopDetail, so it relies on Set having stored a detail.
 */
using System;
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.ShopUtil;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Shop;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIShopItemPrefabController : MonoBehaviour
{
    /// <summary>
    /// テキストの親
    /// </summary>
    public Transform ItemParent;

    /// <summary>
    /// テキスト
    /// </summary>
    public Text ItemText;

    /// <summary>
    /// CanvasGroup情報
    /// </summary>
    public CanvasGroup CanvasGroup;

    /// <summary>
    /// 購入ボタン
    /// </summary>
    public Button BuyButton;

    /// <summary>
    /// ショップの詳細
    /// </summary>
    private ShopDetail _shopDetail;

    /// <summary>
    /// アセットバンドル情報
    /// </summary>
    private AssetBundleStruct _assetBundleStruct;

    private void Start()
    {
        BuyButton.OnClickResistOverlapAction(() =>
        {
            NoticeManager.Instance.CreateNoticeShort(
                "購入確認",
                string.Join(Environment.NewLine, new[]
                    {
                        "購入します。",
                        "よろしいですか？",
                    }),
                "購入",
                () => StartCoroutine(Buy()),
                "キャンセル",
                NoticeManager.Instance.OnClickCancel
                );
        }, 2f);

        // 月額パス加入の状態の場合は、ボタンを非アクティブ状態にする
        UIShopManager.Instance.ChargingForCurrentMonth
            .Distinct()
            .Subscribe(SwitchButtonOnOff);
    }

    /// <summary>
    /// セット
    /// </summary>
    public void Set(int shopId,ShopDetail data)
    {
        if (data == null)
        {
            return;
        }

        _shopDetail = data;

        // 画像ファイルを取得
        AssetBundlePath.GetDiamondWithAnimationObservable(out _assetBundleStruct)
            .Subscribe(x =>
            {
                var lDiamondObj = Instantiate(x);
                lDiamondObj.name = "Diamond";
                lDiamondObj.transform.SetParent(ItemParent, false);
                // The parent is shown only after the diamond object has been added to it.
                ItemParent.gameObject.SetActive(true);
            });
        // Placeholder 1 is the name, 0 a newline and 2 the price. A name "Pack" with price 480
        // gives "Pack", then "480円" on the next line.
        ItemText.text = string.Format("{1}{0}{2}円", Environment.NewLine,_shopDetail.Name,_shopDetail.Price);

        // Applies the current monthly total at once, so the button matches the new detail without
        // waiting for a change.
        SwitchButtonOnOff(UIShopManager.Instance.ChargingForCurrentMonth.Value);
    }

    /// <summary>
    /// 購入
    /// </summary>
    private IEnumerator Buy()
    {
        // ショップ機能が止められていたらダメ
        if (!GlobalObject.Instance.SettingsItem.IsOpenShop)
        {
            GlobalNavigatorController.Instance.EndLoading();

            NoticeManager.Instance.CreateNotice(
                "メンテナンス",
                "ショップ機能はただいまメンテナンス中です",
                "ホームへ",
                () => { GlobalNavigatorController.Instance.LoadScene("HomeScene"); }
            );
            yield break;
        }

        GlobalNavigatorController.Instance.StartLoading(true);

        // アイテム種別がダイヤの場合、所持上限チェックを行う
        if (_shopDetail.EquipCategory == 15
            && 99999999 < GlobalObject.Instance.UserInfo.Diamond + _shopDetail.Num)
        {
            GlobalNavigatorController.Instance.EndLoading();

            NoticeManager.Instance.Error(
                string.Join(Environment.NewLine, new[]
                {
                    "所持上限を超えてしまうため、",
                    "購入できません。"
                }),
                null,
                "閉じる"
            );
            yield break;
        }

        // Consumption is requested for the same product id before the purchase. The user's Uid
        // goes in as the purchase's second argument.
        Prime31.GoogleIAB.consumeProduct(_shopDetail.ProductId);
        Prime31.GoogleIAB.purchaseProduct(_shopDetail.ProductId,
            GlobalObject.Instance.UserInfo.Uid.ToString());
    }



    /// <summary>
    /// 月額課金制限以上の場合ボタンをオフにする
    /// </summary>
    /// <param name="chargingForCurrentMonth"></param>
    private void SwitchButtonOnOff(int chargingForCurrentMonth)
    {
        // The limit depends on the user's age category.
        var lChargingLimit = ShopUtil.GetChargingLimit(GlobalObject.Instance.AgeCategory);

        // 定期ダイヤガチャ飽和 もしくは 月額課金制限以上の場合ボタンをオフにする
        if ((_shopDetail.EquipCategory == 160 && UIShopManager.Instance.HasMonthlyPass)
            || lChargingLimit < _shopDetail.Price + chargingForCurrentMonth)
        {
            // Turns off the Button component itself, and the half alpha on the CanvasGroup dims
            // the whole entry.
            BuyButton.enabled = false;
            CanvasGroup.alpha = 0.5f;
        }
        else
        {
            BuyButton.enabled = true;
            CanvasGroup.alpha = 1f;
        }
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
