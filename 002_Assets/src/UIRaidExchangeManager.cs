/*
 * Drives the raid exchange screens. Start requests the exchange list and creates a hidden
 * character-detail popup beside this object; OnSuccess, given the fetched data, stores the cash
 * and exchange masters and tutorial state, builds the home panel view and reveals the scene.
 * OnGoNextPanel and OnGoBack move between panels through each controller's NextController or
 * PreviousController, using the target's title, subtitle and back action. ShowCharacterDetail and
 * SwitchPanel swap to the detail popup and back to the select panel, hiding and restoring the
 * global footer. ExecuteExchange posts an exchange with a 10-second timeout, retries through
 * ApiUtil.OnFail, and on success shows a notice whose OK reloads the exchange scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Raid交換の遷移を管理します
/// </summary>
public partial class UIRaidExchangeManager : SingletonMonoBehaviour<UIRaidExchangeManager>
{
    public UIRaidExchangeHomeController RaidHomePanel; //! ホームパネル
    public UIRaidExchangeSelectController RaidSelectPanel; //! セレクトパネル
    public GameObject CharacterDetailPrefab; //! キャラクター詳細プレハブ

    //! ロードしたキャラクター詳細コントローラ
    public CharacterDetailPrefabController CharacterDetail { get; private set; }

    /// <summary>
    /// ディスプレイ
    /// </summary>
    public enum RaidDisplay
    {
        RaidExchangeHome = 0, //! レイド交換ホーム
        RaidExchangeSelect = 1, //! レイド交換選択
    }

    /// <summary>
    /// 交換商品マスタリスト
    /// </summary>
    public RaidCashMasterDto[] RaidCashMasterDtos { get; set; }

    /// <summary>
    /// 交換商品マスタリスト
    /// </summary>
    public RaidExchangeMasterDto[] RaidExchangeMasterDtos { get; set; }

    /// <summary>
    /// 現在指定中の景品
    /// </summary>
    public RaidCashMasterDto CurrentCash { get; set; }

    /// <summary>
    /// 現在のディスプレイ
    /// </summary>
    public RaidDisplay Display { get; set; }

    /// <summary>
    /// ボタンに登録した商品
    /// </summary>
    public int CashId { get; set; }

    /// <summary>
    /// チュートリアルの状態
    /// </summary>
    public RaidTutorialState RaidState { get; set; }

    /// <summary>
    /// Raid交換所情報の取得
    /// </summary>
    private void Start()
    {
        //! Raid交換所のリスト取得
        GetRaidExchangeList();

        var popup = (GameObject)Instantiate(CharacterDetailPrefab, Vector3.zero, Quaternion.identity);
        // Parenting with worldPositionStays false keeps the popup's layout in the parent's space,
        // and making it the last sibling draws it above the exchange panels.
        popup.transform.SetParent(transform.parent, false);
        popup.transform.SetAsLastSibling();
        CharacterDetail = popup.GetComponent<CharacterDetailPrefabController>();
        // Stays inactive until ShowCharacterDetail switches to it.
        popup.SetActive(false);
    }

    /// <summary>
    /// ディスプレイ毎に分岐し、それぞれの値をセットする
    /// </summary>
    public void OnGoNextPanel()
    {
        // Stays null in the select display, so only the home case runs a panel switch.
        UIAbstractRaidExchangeController currentController = null;
        // In the home display CurrentCash is taken with First by CashId, which throws if no master
        // has that Id; the select display leaves for HomeScene instead.
        switch (Display)
        {
            //! Raid交換ホーム
            case RaidDisplay.RaidExchangeHome:
                //! 現在の交換商品情報をリストから取得
                CurrentCash = RaidCashMasterDtos.First(x => x.Id == CashId);
                currentController = RaidHomePanel;
                break;

            //! Raid交換リスト選択
            case RaidDisplay.RaidExchangeSelect:
                GlobalNavigatorController.Instance.LoadScene("HomeScene");
                break;
        }

        //! ディスプレイ移動
        if (currentController != null)
        {
            // The last callback passed to SwitchPanel starts the prize-selection tutorial step
            // only while RaidState is the exchange tutorial.
            StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new GameObject[] {
                currentController.gameObject
            }, new GameObject[] {
                currentController.NextController.gameObject
            }, currentController.NextController.Title, currentController.NextController.SubTitle, currentController.NextController.BackButtonAction,
                        null, null, () =>
                        {
                            if (RaidState == RaidTutorialState.RaidExchange)
                                TutorialStateManager.Instance.StartTutorial(ClientTutorialState.レイド景品選択);
                        }));
        }
    }

    /// <summary>
    /// 戻る
    /// </summary>
    public void OnGoBack(UIAbstractRaidExchangeController selfController)
    {
        // The target's own title, subtitle and back action are used, so the header matches the
        // panel being returned to.
        StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new GameObject[] {
            selfController.gameObject
        }, new GameObject[] {
            selfController.PreviousController.gameObject
        }, selfController.PreviousController.Title, selfController.PreviousController.SubTitle, selfController.PreviousController.BackButtonAction));
    }

    /// <summary>
    /// キャラクター詳細ポップアップの表示
    /// </summary>
    /// <param name="userEquipCharacter"></param>
    public void ShowCharacterDetail(GameObject panel, UserEquipCharacterDto userEquipCharacter)
    {
        // The detail popup gets a fixed title and no back action; its first callback hides the
        // footer and its second gives the detail controller SwitchPanel as the way back.
        StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
            new GameObject[] { panel }, new GameObject[] { CharacterDetail.gameObject },
            "キャラクター詳細", string.Empty, null,
            () =>
            {
                GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
            },
            () =>
            {
                CharacterDetail.Set(userEquipCharacter, SwitchPanel);
            }));
    }

    /// <summary>
    /// キャラクター詳細ポップアップ用のパネルの切り替え
    /// </summary>
    private void SwitchPanel()
    {
        // Always returns to RaidSelectPanel, whichever panel opened the detail, and shows the
        // footer again.
        StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
            new GameObject[] { CharacterDetail.gameObject }, new GameObject[] { RaidSelectPanel.gameObject },
            RaidSelectPanel.Title, RaidSelectPanel.SubTitle, RaidSelectPanel.BackButtonAction,
            () =>
            {
                GlobalNavigatorSettings.Instance.ShowGlobalFooter = true;
            }));
    }

    /// <summary>
    /// Raid交換所情報取得
    /// </summary>
    private IEnumerator OnSuccess(RaidExchangeSelectDto data)
    {
        RaidState = data.RaidState;
        if (RaidState == RaidTutorialState.RaidExchange)
        {
            // Input is disabled during the exchange tutorial until the tutorial is started after
            // the scene is shown.
            TutorialStateManager.Instance.SwitchCanvasGroupInteractable(false);
        }

        RaidCashMasterDtos = data.RaidCashMasterList;
        RaidExchangeMasterDtos = data.RaidExchangeMasterList;

        //! Raidトップパネルのビュー生成
        RaidHomePanel.CreateView();
        // Waits for ShowScene so the tutorial begins only once the scene is visible.
        yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());

        //! チュートリアル：レイド交換所
        if (RaidState == RaidTutorialState.RaidExchange)
            TutorialStateManager.Instance.StartTutorial(ClientTutorialState.レイド交換所);
    }

    /// <summary>
    /// 交換の実行
    /// </summary>
    public void ExecuteExchange(RaidExchangeInfo goodsData)
    {
        // EndLoading is in the completion callback, which Rx does not run after an error; a retry
        // calls StartLoading again.
        GlobalNavigatorController.Instance.StartLoading();
        // A reply slower than 10 seconds becomes an error and goes to the failure handler.
        ObservableAPI.PostApiAsync("api/RaidApi/RaidExchangeExecuteResult", goodsData).Timeout(TimeSpan.FromSeconds(10)).Subscribe(_ =>
        {
            OnExchangeSuccess();
        }, ex =>
        {
            ApiUtil.OnFail(ex, () =>
            {
                // The retry resends the same goodsData as a fresh request.
                ExecuteExchange(goodsData);
            });
        }, () =>
        {
            GlobalNavigatorController.Instance.EndLoading();
        });
    }

    //! 交換実行後の処理
    static void OnExchangeSuccess()
    {
        // Static because it touches no instance state; pressing OK reloads RaidExchangeScene.
        NoticeManager.Instance.CreateNoticeShort(
            "交換完了",
            string.Join(Environment.NewLine,
                "トークンアイテムと",
                "正しく交換されました。",
                string.Empty,
                "<color=yellow>プレゼントBOXからご確認ください。</color>"),
            "OK",
            () => GlobalNavigatorController.Instance.LoadScene("RaidExchangeScene")
        );
    }
}
