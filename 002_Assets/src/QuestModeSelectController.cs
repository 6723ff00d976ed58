/*
 * Drives the quest mode choice screen: solo, multiplayer recruit, multiplayer join and a story
 * movie button. Awake wires the three mode buttons through UniRx observables. These buttons share
 * the CanClick flag, which OnEnable sets to true and each handler clears before acting, so later
 * taps are ignored until a failure path or a re-enable restores it. The multiplayer handlers show
 * a loading overlay and call ValidateLocation before choosing the mode. This controller has no
 * previous controller and no back action.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Assets.Scripts.Core.Utility;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using Assets.Scripts.EnumValues;

public class QuestModeSelectController : AbstractQuestSelectController
{
    public Button SoloPlay;
    public Button MultiRecruit;
    public Button MultiJoin;
    public Button StoryMovie;
    public Sprite StoryMovieOpenSprite;
    public Image StoryMovieImage;
    public Text StoryMovieText;
    public bool CanClick;
    public PelvitroBalloonController PelvitroController;

    public override string Title
    {
        get { return "クエスト"; }
    }

    public override string SubTitle
    {
        get { return "モード選択"; }
    }

    protected override Voice? PlayVoice
    {
        get { return Voice.プレイモードを選択して下さい; }
    }

    public override AbstractQuestSelectController PreviousController
    {
        get { return null; }
    }

    public override UnityAction BackButtonAction
    {
        get { return null; }
    }

    void Awake()
    {
        // AddTo(this) ties each subscription to this component's lifetime. Solo has no completion
        // handler because it never starts loading.
        SoloPlay.OnClickAsObservable().Subscribe(ClickSoloPlay, ClickSoloPlayError).AddTo(this);
        MultiRecruit.OnClickAsObservable().Subscribe(ClickMultiRecruit, ClickMultiRecruitError, ClickMultiRecruitCompleted).AddTo(this);
        MultiJoin.OnClickAsObservable().Subscribe(ClickMultiJoin, ClickMultiJoinError, ClickMultiJoinCompleted).AddTo(this);
        // The story movie button uses a plain listener and is not gated by CanClick.
        StoryMovie.onClick.AddListener(ClickStoryMovie);
    }

    /// <summary>
    /// The voice handling of AbstractQuestSelectController, for subclasses that hide OnEnable and
    /// OnDisable.
    /// </summary>
    protected void OnEnableBase()
    {
        base.OnEnable();
    }

    protected void OnDisableBase()
    {
        base.OnDisable();
    }

    void OnEnable()
    {
        CanClick = true;
        // The global scene history is reset each time this screen becomes active, before the base
        // voice handling runs.
        GlobalSceneHistory.Reset();
        base.OnEnable();
    }

    void OnDisable()
    {
        base.OnDisable();
    }

    private void ClickSoloPlay(Unit _)
    {
        // This guards against repeated taps. After a successful solo choice, CanClick stays false
        // until OnEnable runs again.
        if (!CanClick) return;
        CanClick = false;
        SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectQuestMode(QuestMode.ソロ);
    }
    private void ClickSoloPlayError(Exception ex)
    {
        CanClick = true;
    }

    private void ClickMultiRecruit(Unit _)
    {
        if (!CanClick) return;
        CanClick = false;

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        // ValidateLocation takes a success callback and then a failure callback. On success,
        // loading is ended before the mode switch. On failure, taps are re-enabled.
        SingletonMonoBehaviour<QuestSelectManager>.Instance.ValidateLocation(
            () =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectQuestMode(QuestMode.マルチ募集);
            },
            () =>
            {
                // Only this failure branch and the Rx error handler set CanClick back to true for
                // the multiplayer buttons.
                CanClick = true;
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
            });
    }
    private void ClickMultiRecruitError(Exception ex)
    {
        CanClick = true;
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }
    private static void ClickMultiRecruitCompleted()
    {
        // Completion of the click stream also ends the loading overlay.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    private void ClickMultiJoin(Unit _)
    {
        if (!CanClick) return;
        CanClick = false;

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        // This follows the same flow as recruit but selects the join mode.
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
            });
    }
    private void ClickMultiJoinError(Exception ex)
    {
        CanClick = true;
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }
    private static void ClickMultiJoinCompleted()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    private static void ClickStoryMovie()
    {
        // This loads the StoryMovie scene with 0 as the second argument. It also passes a callback
        // that loads QuestSelectScene.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(
            "StoryMovie",
            0,
            () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("QuestSelectScene")
        );
    }
}
