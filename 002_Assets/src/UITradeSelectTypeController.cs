/*
 * Implements the first trade page, which chooses between recruiting by building a room and
 * searching for nearby rooms. Both buttons first check UITradeManager.IsTradedToday and show a
 * once-a-day notice instead of proceeding. Recruit requires UITradeManager.TradePhotonRoom and
 * calls its CreateRoom, while Search hands TradeType.Search to OnSelectTradeType. NextController
 * maps the chosen TradeType to the matching page.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// トレードタイプ選択ページ
/// </summary>
public class UITradeSelectTypeController : UITradeAbstractController
{
    public Button RecruitButton; // 3枠からトレード部屋を建てる
    public Button SearchButton; // 近くのトレード部屋を検索する

    public override UITradeAbstractController CurrentController => this;

    /// <summary>
    /// Null, as this page has no page before it.
    /// </summary>
    public override UITradeAbstractController PreviousController => null;

    public override UITradeAbstractController NextController
    {
        get
        {
            // Any TradeType other than Recruit or Search gives null.
            UITradeAbstractController controller = null;
            switch (SingletonMonoBehaviour<UITradeManager>.Instance.TradeType)
            {
                case TradeType.Recruit:
                    controller = SingletonMonoBehaviour<UITradeManager>.Instance.UITradeRecruitController;
                    break;
                case TradeType.Search:
                    controller = SingletonMonoBehaviour<UITradeManager>.Instance.UITradeSearchController;
                    break;
            }
            return controller;
        }
    }

    public override string Title => "トレード";

    public override UnityAction TitleBackButtonAction => null;

    private void OnEnable()
    {
        Init();
    }

    // Use this for initialization
    public void Start()
    {
        // Registered in Start, which Unity runs once, while Init in OnEnable runs on every enable.
        RecruitButton.OnClickResistOverlapAction(RecruitUser);
        SearchButton.OnClickResistOverlapAction(SearchUser);
    }

    /// <summary>
    /// ユーザー募集中画面へ
    /// 3枠からトレード部屋を建てます
    /// </summary>
    private static void RecruitUser()
    {
        // The daily limit is checked before the room check, so a user who already traded today
        // sees the limit notice even when no room exists.
        if (SingletonMonoBehaviour<UITradeManager>.Instance.IsTradedToday)
        {
            TradeLimitToday();
            return;
        }

        // 部屋が無ければエラーを表示する
        if (SingletonMonoBehaviour<UITradeManager>.Instance.TradePhotonRoom == null)
        {
            NoticeManager.Instance.Error(
                $"部屋が見つかりませんでした。{Environment.NewLine}トレードトップからやり直してください。");
            return;
        }
        // Recruiting goes straight to CreateRoom rather than through OnSelectTradeType as
        // SearchUser does.
        SingletonMonoBehaviour<UITradeManager>.Instance.TradePhotonRoom.CreateRoom();
    }

    /// <summary>
    /// ユーザー検索画面へ
    /// 近くにいるユーザーを検索します
    /// </summary>
    private static void SearchUser()
    {
        if (SingletonMonoBehaviour<UITradeManager>.Instance.IsTradedToday)
        {
            TradeLimitToday();
            return;
        }

        SingletonMonoBehaviour<UITradeManager>.Instance.OnSelectTradeType(TradeType.Search);
    }

    private static void TradeLimitToday()
    {
        // The notice says trades are limited to one per day and reset at midnight.
        NoticeManager.Instance.CreateNoticeShort("トレード制限",
                    $"トレードは１日１回までです。{Environment.NewLine}※０時にリセットされます。");
    }
}
