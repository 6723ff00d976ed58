/*
 * Sets up the timeline scene by hiding the global navigator's title, header and footer and placing
 * one timeline panel under the given parent. The panel's back button runs GlobalSceneHistory.Back.
 * A history action registered here invokes the BackAction held in GlobalObject's
 * TimelineSceneParams.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// タイムライン管理クラス
/// </summary>
public class UITimelineManager : SingletonMonoBehaviour<UITimelineManager>
{
    public GameObject TimelinePanelPrefab;
    public GameObject TimelinePanelParent;
    
    #region unityFunction

    /// <summary>
    /// 開始時処理
    /// </summary>
    private void Start()
    {
        SetGlobalNavigatorShow(false);

        InstantiateTimelinePanel();
    }

    #endregion

    #region UI作成

    /// <summary>
    /// タイムラインパネルをインスタンスする
    /// </summary>
    public void InstantiateTimelinePanel()
    {
        var panelObj = Instantiate(TimelinePanelPrefab);
        // Passing false keeps the prefab's local layout instead of preserving its world position.
        panelObj.transform.SetParent(TimelinePanelParent.transform, false);
        var controller = panelObj.GetComponent<UITimelineController>();
        controller.Set();

        // 閉じるボタンに、戻る処理を実装
        GlobalSceneHistory.AddAction(() =>
        {
            // BackAction is read when this action runs, not when it is registered, so it uses
            // whatever TimelineSceneParams holds then.
            GlobalObject.Instance.TimelineSceneParams.BackAction.Invoke();
        });
        
        controller.BackButton.OnClickResistOverlapAction(GlobalSceneHistory.Back);
    }

    /// <summary>
    /// グローバルナビゲーターの表示・非表示設定
    /// </summary>
    /// <param name="isShow">表示するかどうか？</param>
    public void SetGlobalNavigatorShow(bool isShow)
    {
        // Does nothing when no navigator instance exists.
        if (GlobalNavigatorController.Instance == null) return;

        GlobalNavigatorController.Instance.TitlePanel.gameObject.SetActive(isShow);
        GlobalNavigatorController.Instance.HeaderPanel.SetActive(isShow);
        GlobalNavigatorController.Instance.FooterPanel.SetActive(isShow);
    }

    #endregion
}
