/*
 * Drives the three switchable panels at the top of the first-round screen and the caption of the
 * button that opens the join list. Start fills the caption from the join DTO array held by
 * UIGvGFirstRoundManager's ApiController and fades in the own-party panel. OnShowGvGFirstRoundTop
 * and OnHideGvGFirstRoundTop pair activation with a canvas fade and toggle IsReady. IsReady is
 * true only after a show fade has finished and false from the start of a hide. SetReload flags all
 * three panels for redisplay.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// GvG聖獣戦画面 上部ボタン制御コンポーネント
/// </summary>
public class GvGFirstRoundSwitchPanelController : MonoBehaviour {

    /// <summary>
    /// 自分のパーティ画面
    /// </summary>
    public UIGvGFirstSwitchMineBattleController MineBattleParentPanel;

    /// <summary>
    /// 乱入確認画面
    /// </summary>
    public UIGvGFirstSwitchJoinConfirmController JoinConfirmParentPanel;

    /// <summary>
    /// 戦況パーティ画面
    /// </summary>
    public UIGvGFirstSwitchMemberConfirmController MemberConfirmParentPanel;

    /// <summary>
    /// 乱入画面への切り替えボタンのテキスト
    /// </summary>
    public Text JoinButtonText;

    /// <summary>
    /// 乱入のフォーマット
    /// </summary>
    private const string JoinButtonTextFormat = "乱入 {0} 件";

    /// <summary>
    /// 画面の準備が出来たかどうか
    /// </summary>
    public bool IsReady { get; set; }

    /// <summary>
    /// 開始処理
    /// </summary>
    private void Start() {
        SetJoinButtonText();
        StartCoroutine(OnShowGvGFirstRoundTop(MineBattleParentPanel.gameObject));
    }

    /// <summary>
    /// 再表示用のフラグをセット
    /// </summary>
    public void SetReload() {
        MineBattleParentPanel.IsReload = true;
        JoinConfirmParentPanel.IsReload = true;
        MemberConfirmParentPanel.IsReload = true;
    }

    /// <summary>
    /// 参加ボタン用のテキストを表示する
    /// </summary>
    public void SetJoinButtonText() {
        var joinDtos = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.JoinGvGFirstBattleDto;
        // A null or empty array both give a count of 0, as in "乱入 0 件"; otherwise the array length
        // is used, so 3 entries give "乱入 3 件".
        if (joinDtos == null || !joinDtos.Any()) {
            var newText = string.Format(JoinButtonTextFormat, 0);
            // The text is assigned only when it differs, so repeated calls leave an unchanged
            // label untouched.
            if (JoinButtonText.text != newText) {
                JoinButtonText.text = newText;
            }
        }
        else {
            var newText = string.Format(JoinButtonTextFormat, joinDtos.Length);
            if (JoinButtonText.text != newText) {
                JoinButtonText.text = newText;
            }
        }
    }

    /// <summary>
    /// 本戦トップを表示する
    /// </summary>
    /// <param name="showGameObject">表示したい本戦トップ</param>
    public IEnumerator OnShowGvGFirstRoundTop(GameObject showGameObject) {
        // The object is activated before the fade starts so the CanvasGroup can be shown while the
        // fade runs.
        showGameObject.SetActive(true);
        yield return StartCoroutine(GlobalNavigatorController.ShowCanvasCoroutine(showGameObject.GetComponent<CanvasGroup>()));        
        IsReady = true;
    }

    /// <summary>
    /// 本戦トップを非表示にする
    /// </summary>
    /// <param name="hideGameObject">非表示したい本戦トップ</param>
    public IEnumerator OnHideGvGFirstRoundTop(GameObject hideGameObject) {
        // IsReady drops before the fade begins, so the screen counts as not ready during the whole
        // hide.
        IsReady = false;
        yield return StartCoroutine(GlobalNavigatorController.HideCanvasCoroutine(hideGameObject.GetComponent<CanvasGroup>()));
        // Deactivation waits until the hide fade coroutine has finished.
        hideGameObject.SetActive(false);
    }
}
