/*
 * Mode selection panel for sanctuary quests, with solo, multi-recruit and multi-join buttons. The
 * manager calls Set once the sanctuary top data has loaded. Set shows the end time and loads the
 * background from an asset bundle, which OnDestroy unloads. CanClick blocks further taps from the
 * moment a mode is tapped. For the multi modes it stays blocked until a location check fails or
 * the button stream errors.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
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
    /// <summary>
    /// Filled by the out parameter in Set; OnDestroy reads its path to unload the bundle.
    /// </summary>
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
        // Null means the panel offers no back action.
        get { return null; }
    }

    private void Awake()
    {
        // Subscriptions are tied to this object's lifetime through AddTo.
        SoloPlay.OnClickAsObservable().Subscribe(OnClickSolo, OnFailSolo).AddTo(this);
        MultiRecruit.OnClickAsObservable().Subscribe(OnClickMultiRecruit, OnFailMultiRecruit, OnCompleteMultiRecruit).AddTo(this);
        MultiJoin.OnClickAsObservable().Subscribe(OnClickMultiSupport, OnFailMultiSupport, OnCompleteMultiSupport).AddTo(this);
    }

    /// <summary>
    /// Shows the end of the current sanctuary and loads its background, once SanctuaryTop is known.
    /// </summary>
    public void Set()
    {
        var manager = SingletonMonoBehaviour<QuestSelectManager>.Instance;
        // Needs QuestSelectApi.SanctuaryTop to be non-null. The end time is shown as month/day
        // hour:minute followed by まで.
        EndDateText.text = manager.QuestSelectApi.SanctuaryTop.SanctuaryEndDate.ToString("MM/dd HH:mm") + "まで";
        // The loading panel stays up until OnSuccess hides it. OnFail does not hide it.
        LoadingImagePanel.SetActive(true);
        AssetBundlePath.GetGvGSanctuaryQuestBackgroundObservable(manager.SelectedSanctuaryType, out _assetBundleStruct)
            .Subscribe(OnSuccess, OnFail)
            .AddTo(this);
    }

    private void OnEnable()
    {
        CanClick = true;
        // Clears the global scene history whenever this panel is shown.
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

    private void OnClickSolo(Unit unit)
    {
        if (!CanClick)
        {
            return;
        }
        // Solo does not set CanClick back on success; control passes to OnSelectQuestMode.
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

        CanClick = false;
        // The loading overlay is ended on both outcomes of the location check.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        SingletonMonoBehaviour<QuestSelectManager>.Instance.ValidateLocation(
            () =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectQuestMode(QuestMode.マルチ募集);
            },
            () =>
            {
                // A failed location check makes the buttons usable again.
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
        // Unity's overloaded bool check catches a destroyed Image when the load finishes after
        // this panel is gone.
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
        // A failed load hides the image, but the loading panel stays visible.
        this.Image.enabled = false;
    }
}
