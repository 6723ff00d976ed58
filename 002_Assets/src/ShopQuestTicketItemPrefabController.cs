/*
 * Shows one quest ticket offer and exchanges diamonds for it. Start creates the item icon prefab.
 * Set wires the button, binds the owned count text and stores the detail. A click checks the daily
 * exchange flag and then the diamond balance before asking for confirmation. Buy posts the ticket
 * id, and OnSuccessBuy copies the returned diamond balances, marks the offer as exchanged today
 * and raises the owned count.
 */
using System;
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Shop;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Burst.Shared.Dto.Common;

public partial class ShopQuestTicketItemPrefabController : MonoBehaviour
{
    /// <summary>
    /// 所持数のプロパティ
    /// </summary> 
    public ReactiveProperty<int> HasCount = new IntReactiveProperty();

    /// <summary>
    ///  アイテムの親
    /// </summary>
    public Transform ItemParent;

    /// <summary>
    /// アイテムのプレハブ
    /// </summary>
    public GameObject ItemPrefab;

    /// <summary>
    /// アイテムのコントローラー
    /// </summary>
    private ItemPrefabController _itemPrefabController;

    /// <summary>
    /// ItemNameText
    /// </summary>
    public Text ItemNameText;
    
    /// <summary>
    /// HasCountText
    /// </summary>
    public Text HasCountText;
    
    /// <summary>
    /// Description
    /// </summary>
    public Text Description;

    /// <summary>
    /// Button
    /// </summary>
    public Button Button;
    
    /// <summary>
    /// ButtonText
    /// </summary>
    public Text ButtonText;

    /// <summary>
    /// マスタデータ
    /// </summary>
    private QuestTicketShopDetailDto _questTicketShopDetailMaster;

    private void Start()
    {
        // アイテムのPrefab生成とセット
        var lItemObj = Instantiate(ItemPrefab);
        lItemObj.transform.SetParent(ItemParent, false);
        _itemPrefabController = lItemObj.GetComponent<ItemPrefabController>();
    }

    /// <summary>
    /// セット
    /// </summary>
    /// <param name="data"></param>
    public IEnumerator Set(QuestTicketShopDetailDto data)
    {
        Button.OnClickResistOverlapAction(() =>
        {
            // The handler reads the stored detail at click time, so it sees the IsExchangeToday
            // flag set by OnSuccessBuy without a reload.
            if (_questTicketShopDetailMaster.IsExchangeToday)
            {
                NoticeManager.Instance.CreateNoticeShort(
                    "交換不可",
                    string.Join(Environment.NewLine, "１日１回しか交換できません。"),
                    "OK",
                    null,
                    string.Empty,
                    null
                    );
                return;
            }

            // ダイヤが足りない
            if (GlobalObject.Instance.UserInfo.Diamond < _questTicketShopDetailMaster.NeedDiamond)
            {
                NoticeManager.Instance.CreateNoticeShort(
                    "ダイヤ不足",
                    string.Join(Environment.NewLine, new[]
                    {
                        "ダイヤが不足しています。",
                        "ダイヤ購入ショップへ移動しますか？",
                        string.Format("（ダイヤ所持数：<color=yellow>{0}</color>個）",GlobalObject.Instance.UserInfo.Diamond)
                    }),
                     "OK",
                    () =>
                    {
                        // The OK choice opens the age verification panel with "ShopScene" instead
                        // of changing scene directly.
                        GlobalNavigatorOverlayManager.Instance.SetActiveAgeVerificationPanel(true, "ShopScene");
                    },
                    "キャンセル",
                    null
                );

                return;
            }

            NoticeManager.Instance.CreateNoticeShort(
                "交換確認",
                string.Join(Environment.NewLine, new[]
                {
                    string.Format("ダイヤ{0}個で", _questTicketShopDetailMaster.NeedDiamond),
                    string.Format("<color=yellow>{0}</color>", _questTicketShopDetailMaster.Name),
                    "のチケットと交換できます。",
                    string.Empty,
                    "交換しますか？"
                }),
                    "交換する",
                () => Buy(),
                "キャンセル",
                null
            );
        });

        // 所持数の表示を更新
        HasCount.Subscribe(hasCount =>
        {
            HasCountText.text = string.Format("所持数：<color=white>{0}</color>", hasCount);
        });

        // Must be stored before any click, since the button handler and Buy both read this field.
        _questTicketShopDetailMaster = data;
        ItemNameText.text = data.Name;
        HasCount.Value = data.HasCount;

        // Waits one frame before the coroutine ends.
        yield return null;
    }

    /// <summary>
    /// ダイヤでチケットと交換する
    /// </summary>
    private void Buy()
    {
        // The loading indicator is ended in the completion callback. The error callback goes to
        // ApiUtil.OnFail with Buy.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        ObservableAPI.PostApiAsync<QuestTicketShopParameter, DiamondDto>("api/ShopApi/BuyQuestTicket", new QuestTicketShopParameter { Id = _questTicketShopDetailMaster.Id })
            .Subscribe(OnSuccessBuy, ex => ApiUtil.OnFail(ex, Buy), () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading())
            .AddTo(this);
    }

    /// <summary>
    /// 交換成功
    /// </summary>
    private void OnSuccessBuy(DiamondDto result)
    {
        // The server's free and paid balances replace the local ones, instead of subtracting
        // NeedDiamond on the client.
        GlobalObject.Instance.UserInfo.FreeDiamond = result.FreeDiamond;
        GlobalObject.Instance.UserInfo.PaidDiamond = result.PaidDiamond;
        // A second click in the same session now hits the once-per-day notice.
        _questTicketShopDetailMaster.IsExchangeToday = true;

        NoticeManager.Instance.CreateNoticeShort(
            "交換完了",
            string.Join(Environment.NewLine, new[]
            {
                "【利用方法】",
                string.Empty,
                "バトル→クエスト→イベントから",
                "交換したチケットステージを",
                "実行できます。"
            })
        );
        // Raising Value triggers the subscription that redraws HasCountText.
        HasCount.Value += 1;
    }
}
