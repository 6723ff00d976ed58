/*
 * Drives the home screen's battle menu. Set reads the notice data, colours each mode's monitor
 * image, enables or disables modes and raises a badge when a quest or raid notice exists. Clicking
 * the battle button runs ShowCoroutine, which bounces the panel up, fades the label and background
 * in, then shows the notices. The close button runs HideCoroutine to reverse this. Both coroutines
 * end in SwitchBattlePanelComplete, which fixes the final state, and both rely on the resting
 * panel Y that Start records.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Home;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class UIHomeBattleMenuController : MonoBehaviour
{
    /// <summary>
    /// Durations in seconds; the coroutines divide elapsed time by these to get a 0 to 1 progress,
    /// e.g. 0.4 s into the show gives 0.5.
    /// </summary>
    private const float AnimationShowSpeed = 0.8f;
    private const float AnimationHideSpeed = 0.4f;

	public CanvasGroup BattleMenuCanvasCanvasGroup;

    public GameObject BattleMenuPanel;

	public GameObject DisablePanel;

    public Button BattleButton;

    public Button QuestButton;

    public Button RaidButton;

    public Button ArenaButton;

    public Button GvGButton;

    public Image BattleButtonMonitorImage;

    public Image BattleButtonStringImage;

    public Image QuestButtonMonitorImage;

    public Image RaidButtonMonitorImage;

    public Image ArenaButtonMonitorImage;

    public Image GvGButtonMonitorImage;

    public Animator[] MonitorImageAnimators;

    public Button CloseButton;

    public Image Background;

    public Image BackgroundImage;

    public UIHomeBattleNoticePrefabController[] UIHomeBattleNoticePrefabControllers;

    /// <summary>
    /// Resting local Y of the closed panel, captured in Start; the show animation offsets from it
    /// and the hide animation returns to it.
    /// </summary>
    private float _defaultBattlePanelLocalPositionY;

    private Color _battleStringColor;

    private HomeBattleNoticeDto _homeBattleNotice;

    /// <summary>
    /// True when Set found a quest or raid notice; used to bring the badge back after the menu
    /// closes.
    /// </summary>
    private bool _hasEvent;

    public IDisposable PlayingVoice { get; private set; }
	
    IEnumerator Start()
    {
        // ローカル座標Yにしないとうまく」動かなかったのでローカル座標

		// コルーチンで行うとコンテキスト変わるまで変更されたときにおかしくなるので直接プロパティ設定
        _defaultBattlePanelLocalPositionY = BattleMenuPanel.transform.localPosition.y;

        // Keeps the label's start-up RGB at full alpha as the label's open colour, so the label can
        // fade from black to it and back.
        _battleStringColor = new Color(BattleButtonStringImage.color.r, BattleButtonStringImage.color.g, BattleButtonStringImage.color.b, 1f);

        // Enables the monitor animators one at a time, 0.1 s apart, so they start staggered
        // instead of all in sync.
        foreach (var monitorImageAnimator in MonitorImageAnimators)
        {
	        monitorImageAnimator.enabled = true;
            yield return new WaitForSeconds(0.1f);
        }
    }
	
    /// <summary>
    /// Must run before the battle button is clicked, since ShowCoroutine reads the Quest and Raid
    /// parts of _homeBattleNotice. Raid lights up only when both the caller's flag and the data's
    /// IsOpen are true; quest, arena and GvG follow only the caller's flags.
    /// </summary>
    public void Set(HomeBattleNoticeDto data, bool isOpenQuest, bool isOpenRaid, bool isOpenArena, bool isOpenGvG)
	{
		BattleButton.OnClickResistOverlapAction(OnClickBattle, 2f);
        CloseButton.OnClickResistOverlapAction(OnClickClose, 2f);

        _homeBattleNotice = data;
        GlobalObject.Instance.UseRaidBattleDeck = _homeBattleNotice.Raid.UseRaidBattleDeck;
        GlobalObject.Instance.UseArenaDeck = _homeBattleNotice.Arena.UseArenaDeck;
        GlobalObject.Instance.UseGvGBattleDeck = _homeBattleNotice.GvG.UseGvGDeck;

	    // 開いている時だけ
        if (isOpenRaid && _homeBattleNotice.Raid.IsOpen)
        {
		    // The main battle button's monitor takes the raid colour, red when a raid deck is set
		    // and yellow otherwise; when raid is closed it keeps whatever colour it had.
		    BattleButtonMonitorImage.color = RaidButtonMonitorImage.color = (_homeBattleNotice.Raid.UseRaidBattleDeck != null) ? Color.red : Color.yellow;
	    }
	    else
	    {
		    RaidButton.interactable = false;
			RaidButtonMonitorImage.color = Color.gray;
	    }

	    QuestButton.enabled = isOpenQuest;
		QuestButtonMonitorImage.color = (!isOpenQuest) ? Color.gray : Color.yellow;

        ArenaButton.enabled = isOpenArena;
        ArenaButtonMonitorImage.color = (!isOpenArena) ? Color.gray : Color.yellow;

        GvGButton.enabled = isOpenGvG;
        GvGButtonMonitorImage.color = (!isOpenGvG) ? Color.gray : Color.yellow;


        _hasEvent = (!string.IsNullOrEmpty(data.Quest.Notice) || !string.IsNullOrEmpty(data.Raid.Notice));
	    if (_hasEvent)
	    {
			BattleButton.GetComponent<Animator>().SetBool("Badge", true);
	    }
	}

    public void OnClickBattle()
    {
        // 開いている間はバッジを消す
        BattleButton.GetComponent<Animator>().SetBool("Badge", false);

        StartCoroutine(ShowCoroutine());
    }

    public void OnClickClose()
    {
        // バウンドを始める前にお知らせ非表示
        Background.gameObject.SetActive(false);
        UIHomeBattleNoticePrefabControllers.ForEach(x => x.gameObject.SetActive(false));

        // バウンドを始める前にバトルメニュー非表示
        StartCoroutine(HideCoroutine());

	    gameObject.StopVoice();

	    // Re-raises the badge that OnClickBattle cleared, so pending notices stay flagged while
	    // the menu is closed.
	    if (_hasEvent)
	    {
		    BattleButton.GetComponent<Animator>().SetBool("Badge", true);
	    }
    }

    private IEnumerator ShowCoroutine()
    {
        // The back key stays blocked for the whole animation and is re-enabled at the end only
        // outside the tutorial.
        GlobalSceneHistory.Instance.BackKeyEnabled = false;

        var function = EasingFunctionFactory.Create(EaseType.EaseOutBounce);

        var startTime = Time.time;

        var currentTime = Time.time;

        // adnim.clip.lengthリトル硬直を使うと、ある速度までしか引き延ばせないので時間指定
        while (currentTime < startTime + AnimationShowSpeed)
        {
            // Progress from accumulated frame time; e.g. 0.2 s in gives 0.2 / 0.8 = 0.25.
            var percentage = (currentTime - startTime) / AnimationShowSpeed;

            // バトルメニューパネルを一番上に持っていく
            var culcY = function.Calculate(0f, Mathf.Abs(_defaultBattlePanelLocalPositionY), percentage);

            // Adds the eased offset to the resting Y; with a resting Y of -300 the panel climbs
            // toward 0, which the snap after the loop then sets exactly.
            var positionY = _defaultBattlePanelLocalPositionY + culcY;
            BattleMenuPanel.transform.localPosition = new Vector3(BattleMenuPanel.transform.localPosition.x, positionY);

            // Start位置の黒色からスタート時の色に時間経過で変化をかける
            BattleButtonStringImage.color = Color.Lerp(Color.black, _battleStringColor, percentage);

            // 背景レイヤーを表示
            var alpha = function.Calculate(BackgroundImage.color.a, 1f, percentage);
            BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, alpha);

            currentTime += Time.deltaTime;

            yield return null;
        }

        // 誤差をここで直しておく。
        BattleMenuPanel.transform.localPosition = new Vector3(BattleMenuPanel.transform.localPosition.x, 0f);

        // Forces the final On state, so colours and alpha left slightly short by the last frame
        // are set exactly.
        SwitchBattlePanelComplete(BattleMenuStatus.On);

        // Slot 0 holds the quest notice and slot 1 the raid notice, so the array needs at least
        // two entries.
        if(!string.IsNullOrEmpty(_homeBattleNotice.Quest.Notice))
            UIHomeBattleNoticePrefabControllers[0].Set(_homeBattleNotice.Quest.Notice);

        if(_homeBattleNotice.Raid.IsOpen && !string.IsNullOrEmpty(_homeBattleNotice.Raid.Notice))
            UIHomeBattleNoticePrefabControllers[1].Set(_homeBattleNotice.Raid.Notice);

        // チュートリアル中はバックキー動かさない
        if (!GlobalObject.Instance.IsTutorial)
        {
            GlobalSceneHistory.Instance.BackKeyEnabled = true;
        }
    }

    private IEnumerator HideCoroutine()
    {
        var function = EasingFunctionFactory.Create(EaseType.EaseOutCubic);

        var startTime = Time.time;

        var currentTime = Time.time;
        while (currentTime < startTime + AnimationHideSpeed)
        {
            var percentage = (Time.time - startTime) / AnimationHideSpeed;

            // バトルメニューパネルを下に持っていく
            var positionY = function.Calculate(BattleMenuPanel.transform.localPosition.y, _defaultBattlePanelLocalPositionY, percentage);
            BattleMenuPanel.transform.localPosition = new Vector3(BattleMenuPanel.transform.localPosition.x, positionY);

            BattleButtonStringImage.color = Color.Lerp(BattleButtonStringImage.color, Color.black, percentage);

            // 背景レイヤーを非表示
            var alpha = function.Calculate(BackgroundImage.color.a, 0f, percentage);
            BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, alpha);

            currentTime += Time.deltaTime;

            yield return null;
        }

        // 誤差をここで直しておく。
        BattleMenuPanel.transform.localPosition = new Vector3(BattleMenuPanel.transform.localPosition.x, _defaultBattlePanelLocalPositionY);

        SwitchBattlePanelComplete(BattleMenuStatus.Off);
    }

    /// <summary>
    /// Sets the end state of each animation. On hides the battle button's monitor, disables the
    /// button and DisablePanel, and shows the background at full alpha. Off undoes each of these
    /// and hides the background at zero alpha.
    /// </summary>
    private void SwitchBattlePanelComplete(BattleMenuStatus status)
    {
        switch (status)
        {
            case BattleMenuStatus.On:
                BattleButtonMonitorImage.gameObject.SetActive(false);
                BattleButtonStringImage.color = _battleStringColor;
                BattleButton.interactable = false;

				DisablePanel.SetActive(false);

                Background.gameObject.SetActive(true);
                BackgroundImage.color = new Color (BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, 1f);
                break;
            case BattleMenuStatus.Off:
                BattleButtonMonitorImage.gameObject.SetActive(true);
                BattleButtonStringImage.color = Color.black;
                BattleButton.interactable = true;

				DisablePanel.SetActive(true);

                Background.gameObject.SetActive(false);
                BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, 0f);

                break;
        }
    }

    private enum BattleMenuStatus
    {
        On,
        Off
    }
}
