/*
 * Drives the mission-clear popup that shows the diamond reward. Start loads an animated diamond
 * from an asset bundle and parents it under DiamondParent, and OnDestroy unloads that bundle.
 * Enabling the object triggers the show animation. OnClickClose triggers the hide animation, and
 * the hide-end notification sets alpha to 0, triggers the disable state and deactivates the
 * object. Enabling it again runs OnEnable and shows it once more.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     任務完成ポップアップのコントローラー
/// </summary>
public class MissionPopUpPrefabController : MonoBehaviour
{
    private AssetBundleStruct _assetBundleStruct;

    public GameObject LoadingImages;

    /// <summary>
    ///     Diamondの親オブジェクト
    /// </summary>
    public Transform DiamondParent;

    /// <summary>
    ///     獲得クリスタルを表示するテキスト
    /// </summary>
    public Text ConfirmText;

    /// <summary>
    ///     CanvasCroup
    /// </summary>
    public CanvasGroup CanvasGroup;

    public Animator CurrentAnimator;

    public Button OKButton;

    /// <summary>
    /// All five enum values are listed, so the lookups below for IsShow, IsHide and IsDisable
    /// always find their trigger name.
    /// </summary>
    private readonly Dictionary<AnimatorParameter, string> _animationParameters = new Dictionary<AnimatorParameter, string>
    {
        {AnimatorParameter.IsShow, "IsShow"},
        {AnimatorParameter.IsHide, "IsHide"},
        {AnimatorParameter.IsDisable, "IsDisable"},
        {AnimatorParameter.IsIdle, "IsIdle"},
        {AnimatorParameter.IsBright, "IsBright"},
    };

    /// <summary>
    ///     初期化
    /// </summary>
    public void Start()
    {
        LoadingImages.SetActive(true);
        // Fills _assetBundleStruct so that OnDestroy can unload the same bundle. Failed loads are
        // resubscribed up to 5 times, and a final error is ignored.
        AssetBundlePath.GetDiamondWithAnimationObservable(out _assetBundleStruct, null)
            // エラーが起きた場合、リトライ
            .OnErrorRetry((Exception ex) => { }, 5)
            // 最後にSubscribe
            .Subscribe(x =>
            {
                // ダイヤモンド生成
                var diamond = Instantiate(x);
                diamond.name = "Diamond";
                // Without a parent the loading images stay visible and the diamond is left at the
                // scene root.
                if (DiamondParent == null) return;

                // ロード完了後、非表示
                LoadingImages.SetActive(false);
                // 親オブジェクトを指定
                diamond.transform.SetParent(DiamondParent, false);
            },
            (Exception ex) => { });

        // OKボタンにリスナー設定
        OKButton.OnClickResistOverlapAction(OnClickClose, 2f);
    }

    private void OnEnable()
    {
        // Restores full opacity, because OnHideEnd left it at 0 on the previous close.
        CanvasGroup.alpha = 1;

        // ショー状態に変更
        string param;
        if (_animationParameters.TryGetValue(AnimatorParameter.IsShow, out param))
        {
            CurrentAnimator.SetTrigger(param);
        }
    }

    /// <summary>
    ///     ダイヤモンドを獲得した時に
    /// </summary>
    public void Create(int getCount)
    {
        // 獲得クリスタルテキストを更新
        var confirmMessage = string.Join(Environment.NewLine,
            "エリアミッションクリア！",
            string.Format("ダイヤを {0} 個 GET!!しました。", getCount)
        );
        // Example: getCount 3 gives two lines, the clear message followed by "ダイヤを 3 個
        // GET!!しました。".
        ConfirmText.text = confirmMessage;
    }

    /// <summary>
    ///     非表示の時の処理
    /// </summary>
    private void OnHideComplete()
    {
        // 非表示状態に変更
        string param;
        if (_animationParameters.TryGetValue(AnimatorParameter.IsDisable, out param))
        {
            CurrentAnimator.SetTrigger(param);
        }

        // 本体を非アクティブに
        gameObject.SetActive(false);
    }

    /// <summary>
    ///     表示アニメーション終了通知
    /// </summary>
    public void OnShowEnd()
    {
    }

    /// <summary>
    ///     非表示アニメーション終了通知
    /// </summary>
    public void OnHideEnd()
    {
        CanvasGroup.alpha = 0;
        // Alpha is zeroed first so the popup is already invisible when it is deactivated.
        OnHideComplete();
    }

    private void OnButtonActive()
    {
        OKButton.enabled = true;
    }

    private void OnButtonPassive()
    {
        OKButton.enabled = false;
    }

    /// <summary>
    ///     ポップアップを閉じる際に呼ばれる
    /// </summary>
    public void OnClickClose()
    {
        // 非表示状態に変更
        string param;
        if (_animationParameters.TryGetValue(AnimatorParameter.IsHide, out param))
        {
            CurrentAnimator.SetTrigger(param);
        }
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false, false);
    }

    public enum AnimatorParameter
    {
        IsShow,
        IsHide,
        IsDisable,
        IsIdle,
        IsBright,
    }
}
