/*
 * Drives the first-round top screen of the GvG flow, where three menu buttons switch between a
 * member-confirm panel, a join-boss-battle panel and a mine-battle panel. Button taps write the
 * chosen display into CurrentMode. Start turns each change into a hide-then-show coroutine pair,
 * and these coroutines drive SwitchPanelController, the button colours and the header hint.
 * Reading FirstRoundDto from UIGvGFirstRoundManager's ApiController decides which panel follows
 * this one, sends the player back to GvGTopScene when a second-battle entry is set, and fills the
 * ranking detail prefab.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Burst.Shared.Dto.Quest;
using UniRx;
using UniRx.Triggers;

using Assets.Scripts.Components.Common;


public class UIGvGFirstRoundMainController : UIAbstractGvGFirstRoundController    
{
	public GameObject GvGRankingDetailPrefab;
	public Transform RankingPrefabArea;

	public Button ReloadButton;

	public UIGvGFirstMenuButtonController MemberButton;
	public UIGvGFirstMenuButtonController JoinButton;
	public UIGvGFirstMenuButtonController BattleButton;

	public GvGFirstRoundSwitchPanelController SwitchPanelController;
    public GvGHeaderTitlePrefabController HeaderTitlePrefabController;

	public enum GvGFirstRoundDisplay
	{
		MemberConfirmDisplay,
		JoinBossBattleDisplay,
		MineBattleDisplay
	}
	/// <summary>
	/// Starts at MemberConfirmDisplay, the enum's first member. Only the three button handlers set
	/// it, and Start's pipeline reacts to each change.
	/// </summary>
	public ReactiveProperty<GvGFirstRoundDisplay> CurrentMode =
		new ReactiveProperty<GvGFirstRoundDisplay>();

    public override string Title { get { return "聖戦"; } }
    public override string SubTitle { get { return string.Empty; } }
    public override UIAbstractGvGFirstRoundController NextController
    {
        get {
            UIAbstractGvGFirstRoundController nextController;
            // A HelperDtos list with at least one entry leads to TeamMemberSelectController. A
            // null or empty list leads to PartySelectController, so for example zero helpers skips
            // team member selection.
            if (SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.HelperDtos != null &&
				SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.HelperDtos.Any()) 
            {
                nextController = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.TeamMemberSelectController;
            }
            else 
            {
                nextController = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.PartySelectController;
            }
            return nextController;
        }
    }

    /// <summary>
    /// 予選の最初のパネルなので前のパネルはない
    /// </summary>
    public override UIAbstractGvGFirstRoundController PreviousController
    {
        get { return null; }
    }

    public override UnityAction BackButtonAction
    {
        get {
            // Each get builds a new delegate that leaves the first round for GvGTopScene.
            return () => {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
            };
        }
    }

	/// <summary>
	/// Holds the team information component made from GvGRankingDetailPrefab in Start.
	/// </summary>
	private GvGTeamInformationPrefabController controller { get; set; }

    void OnEnable()
    {
        base.OnEnable();

        // Base OnEnable runs first. Then, if FirstRoundDto already marks a second-battle entry,
        // the screen is left for GvGTopScene instead of staying on this panel.
        if (SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.IsSecondBattleEntry)
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
        }
    }

	/// <summary>
	/// Order is: colour the button, wait for the panel show coroutine, then set the header hint.
	/// One Unit plus completion is emitted only when no cancel stops it on the way.
	/// </summary>
	private IEnumerator SwitchShowButton(IObserver<Unit> observer, CancellationToken cancel, GvGFirstRoundDisplay mode)
	{
		// A pair superseded before this coroutine starts does nothing, not even colouring the
		// button.
		if (cancel.IsCancellationRequested) { yield break; }
		switch (mode)
		{
		case GvGFirstRoundDisplay.MineBattleDisplay:
            BattleButton.ChangeColor(true);
			yield return StartCoroutine(SwitchPanelController.OnShowGvGFirstRoundTop(
				SwitchPanelController.MineBattleParentPanel.gameObject));
			if (cancel.IsCancellationRequested) { yield break; }		

            HeaderTitlePrefabController.Set("↓難易度をタップで選択↓");

		    break;
		case GvGFirstRoundDisplay.JoinBossBattleDisplay:
            JoinButton.ChangeColor(true);
			yield return StartCoroutine(SwitchPanelController.OnShowGvGFirstRoundTop(
				SwitchPanelController.JoinConfirmParentPanel.gameObject));
			if (cancel.IsCancellationRequested) { yield break; }
            
            HeaderTitlePrefabController.Set("↓乱入先をタップで選択↓");
			break;

		case GvGFirstRoundDisplay.MemberConfirmDisplay:
            MemberButton.ChangeColor(true);
			yield return StartCoroutine(SwitchPanelController.OnShowGvGFirstRoundTop(
				SwitchPanelController.MemberConfirmParentPanel.gameObject));
			if (cancel.IsCancellationRequested) { yield break; }
            
            HeaderTitlePrefabController.Set("↓回復対象をタップで選択↓");
			break;
		}
		observer.OnNext(Unit.Default); observer.OnCompleted();
	}

	/// <summary>
	/// Mirrors SwitchShowButton in reverse: the panel is hidden first, and the button is uncoloured
	/// only after the hide coroutine finishes.
	/// </summary>
	private IEnumerator SwitchHideButton(IObserver<Unit> observer, CancellationToken cancel, GvGFirstRoundDisplay mode)
	{
		if (cancel.IsCancellationRequested) { yield break; }

		switch (mode)
		{
		case GvGFirstRoundDisplay.MineBattleDisplay:
			yield return StartCoroutine(SwitchPanelController.OnHideGvGFirstRoundTop(
				SwitchPanelController.MineBattleParentPanel.gameObject));
			// The check sits after the await, so a newer mode change that arrives during the hide
			// animation leaves this button's colour untouched.
			if (cancel.IsCancellationRequested) { yield break; }
            BattleButton.ChangeColor(false);
		break;
		case GvGFirstRoundDisplay.JoinBossBattleDisplay:
			yield return StartCoroutine(SwitchPanelController.OnHideGvGFirstRoundTop(
				SwitchPanelController.JoinConfirmParentPanel.gameObject));
			if (cancel.IsCancellationRequested) { yield break; }
            JoinButton.ChangeColor(false);
			break;
		case GvGFirstRoundDisplay.MemberConfirmDisplay:
			yield return StartCoroutine(SwitchPanelController.OnHideGvGFirstRoundTop(
				SwitchPanelController.MemberConfirmParentPanel.gameObject));
			if (cancel.IsCancellationRequested) { yield break; }
            MemberButton.ChangeColor(false);
			break;
		}
		// Completion here is what lets Concat in Start move on to the show coroutine. A cancelled
		// run never gets here, so its show half never starts.
		observer.OnNext(Unit.Default); observer.OnCompleted();
	}

    /// <summary>
    /// Ignored unless the switch panel is ready; SetReload is called before the load so the panel
    /// state covers the request. After the load the screen moves to the war situation panel.
    /// </summary>
    public void OnClickReload() 
    {
        if (!SwitchPanelController.IsReady) return;
        SwitchPanelController.SetReload();
        SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController
            .OnLoad(true, true, ()=>
                {
                    SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnGoWarSituationPanel();
                }
            );
    }
    
    private void Start()
    {
        // Each mode change pairs the previous and new mode (Buffer(2,1); the lone last mode that
        // the buffer hands on when the screen goes is no change), hides the old panel, then shows
        // the new one. Switch() drops an unfinished transition when a newer change
        // arrives, so only the latest pair finishes; the cancel checks after each await stop a
        // superseded coroutine from recolouring buttons or setting the header.
        this.ObserveEveryValueChanged(x => x.CurrentMode.Value)
            .StartWith(CurrentMode.Value)
                .Buffer(2, 1)
                .Where(x => x.Count == 2)
                    .Select(x => new Tuple<GvGFirstRoundDisplay, GvGFirstRoundDisplay>(
                        x[0], x[1]))
                        .Select(x => Observable.Concat(
                        Observable.FromCoroutine<Unit>(
                        (observer, cancel) => SwitchHideButton(observer, cancel, x.Item1)),
                            Observable.FromCoroutine<Unit>(
                    (observer, cancel) => SwitchShowButton(observer, cancel, x.Item2))))
                                .Switch()
                                    .Subscribe();
		
        // Each handler ignores taps while the switch panel is busy or already in that mode, so
        // CurrentMode only ever moves to a different value. For example, tapping Join while in
        // MemberConfirmDisplay yields the pair (MemberConfirmDisplay, JoinBossBattleDisplay),
        // which hides the member panel and then shows the join panel.
        MemberButton.OnClickAction = () => {
            if (!SwitchPanelController.IsReady || CurrentMode.Value == GvGFirstRoundDisplay.MemberConfirmDisplay) return;
            CurrentMode.Value = GvGFirstRoundDisplay.MemberConfirmDisplay;
        };

        JoinButton.OnClickAction = () => {
            if (!SwitchPanelController.IsReady || CurrentMode.Value == GvGFirstRoundDisplay.JoinBossBattleDisplay) return;
            CurrentMode.Value = GvGFirstRoundDisplay.JoinBossBattleDisplay;
        };

        BattleButton.OnClickAction = () => {
            if (!SwitchPanelController.IsReady || CurrentMode.Value == GvGFirstRoundDisplay.MineBattleDisplay) return;
            CurrentMode.Value = GvGFirstRoundDisplay.MineBattleDisplay;
        };

		// The ranking detail prefab must carry a GvGTeamInformationPrefabController, otherwise the
		// Set call below fails.
		controller = Instantiate(GvGRankingDetailPrefab, RankingPrefabArea).GetComponent<GvGTeamInformationPrefabController>();
		// Fills the ranking detail from the first round's TeamGvGDto once, at Start. Later reloads
		// through OnClickReload do not call Set again.
		controller.Set(SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.TeamGvGDto);
        // Runs after the mode pipeline and button handlers are wired, as the last step of Start.
        SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.CreateNoticeRecovery();
    }
}
