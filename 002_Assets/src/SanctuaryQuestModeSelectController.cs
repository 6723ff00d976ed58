using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.UI;
using Assets.Scripts.Entities.QuestSelect;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 聖域クエストのモード選択コントローラー
/// </summary>
public class SanctuaryQuestModeSelectController : QuestModeSelectController
{
    public GameObject LoadingImagePanel;
    public Image Image;
    public Text EndDateText;
    private AssetBundleStruct _assetBundleStruct;
    public override string Title
    {
        get { return "聖域クエスト"; }
    }

    public override string SubTitle
    {
        get { return "モード選択"; }
    }

    protected override Assets.Scripts.EnumValues.Voice? PlayVoice
    {
        get { return Assets.Scripts.EnumValues.Voice.プレイモードを選択して下さい; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get { return null; }
    }

    /// <summary>
    /// Re-enabling clears the scene history and allows clicks again before the base setup runs.
    /// </summary>
    private void OnEnable()
    {
        CanClick = true;
        GlobalSceneHistory.Reset();
        OnEnableBase();
    }

    private void OnDisable()
    {
        OnDisableBase();
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }

    /// <summary>
    /// CanClick acts as a single-use latch so repeated taps cannot select a mode twice; each path
    /// must reset it on failure or the screen stays locked.
    /// </summary>
    private void OnClickSolo(Unit unit)
    {
        if (!CanClick)
        {
            return;
        }
        CanClick = false;
        SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectQuestMode(QuestMode.ソロ);
    }

    private void OnFailSolo(Exception ex)
    {
        CanClick = true;
    }

    private void OnClickMultiRecruit(Unit unit)
    {
        if (!CanClick)
        {
            return;
        }

        // Multiplayer modes show a loading overlay and validate the location first; both callbacks
        // must end the loading, and only the failure callback re-enables clicks.
        CanClick = false;
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        SingletonMonoBehaviour<QuestSelectManager>.Instance.ValidateLocation(
            () =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectQuestMode(QuestMode.マルチ募集);
            },
            () =>
            {
                CanClick = true;
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
            }
        );
    }

    private void OnFailMultiRecruit(Exception ex)
    {
        CanClick = true;
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    private static void OnCompleteMultiRecruit()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    private void OnClickMultiSupport(Unit unit)
    {
        if (!CanClick)
        {
            return;
        }

        CanClick = false;
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        SingletonMonoBehaviour<QuestSelectManager>.Instance.ValidateLocation(
            () =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectQuestMode(QuestMode.マルチ参加);
            },
            () =>
            {
                CanClick = true;
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
            }
        );
    }

    private void OnFailMultiSupport(Exception ex)
    {
        CanClick = true;
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    private static void OnCompleteMultiSupport()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    private static void IgnoreFail(Exception ex)
    {
    }
    /// <summary>
    /// AssetBundleを読み込むたびに書き換える event handler.
    /// </summary>
    private void OnSuccess(Sprite x)
    {
        // The load may finish after the Image has been destroyed; Unity's overloaded bool check
        // covers that case.
        if (!Image)
        {
            return;
        }
        Image.sprite = x;
        this.Image.enabled = true;
        LoadingImagePanel.SetActive(false);
    }

    private void OnFail(Exception ex)
    {
        this.Image.enabled = false;
    }
}
