/*
 * Fills one card of the area list from a QuestMasterDto and animates it. SetData wires the click
 * to QuestSelectManager.OnSelectArea, writes the quest and mission texts, colours the stars from
 * the player's progress in the current quest mode, and labels the card through SetTextData with
 * NEW, CLEAR or a remaining ticket count. OnReverseAnimation, run by the area list for each card,
 * turns the card edge-on, swaps QuestPanel and MissionPanel, and turns it back. SetBlinkText
 * starts a repeating colour pulse on the bonus text that lasts as long as the card's GameObject.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Quest;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;
using QuestType = Burst.Shared.Common.AppCode.QuestType;

public partial class MainAreaSelectPrefabController : MonoBehaviour 
{
	public GameObject MissionPanel;
	public GameObject QuestPanel;
    public Button SelfButton;
    public Text QuestTitleName;
	public Text UsedActionPoint;
    public Image[] QuestStars;
    public Text QuestClearState;
    public Image[] MissionStars;
    public Text[] MissionTitles;
    public Text MissionClearState;
    public Text BlinkText;
    public Animator SelfAnimator;
    /// <summary>
    /// Seconds for each half of a flip, so a full flip takes about one second.
    /// </summary>
    private const float MoveTime = 0.5f;
    /// <summary>
    /// A 90° turn about Y puts the card edge-on, where the panels are swapped; 0° faces the viewer.
    /// </summary>
    private readonly Vector3 _outSideRotation = new Vector3(0f, 90f, 0f);
    private readonly Vector3 _inSideRotation = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// One pulse of the bonus text lasts 0.2 seconds of real time, after which it restarts from
    /// _startColor.
    /// </summary>
    private const float BlinkTime = 0.2f;
    private readonly Color _startColor = new Color(1f, 1f, 0f, 0.2f);
    private readonly Color _endColor = new Color(1f, 1f, 0f, 1f);

    public void SetData(QuestMasterDto questMaster)
	{
        // During the tutorial the card for area 1 is dimmed and made non-interactive, and it gets
        // no click handler.
        if(SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial && questMaster.AreaId == 1)
        {
            var cg = gameObject.GetComponent<CanvasGroup>();
            cg.alpha = ClientConst.DisabledAlpha;
            cg.interactable = false;
        }
        else
        {
            // The lambda captures this card's questMaster, so each card opens its own quest.
            SelfButton.OnClickResistOverlapAction(() =>
            {
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectArea(questMaster);
            }, 2f);
        }

        // Stars start black; only the progress loop further down turns cleared ones white.
        QuestStars.ForEach(x => x.color = Color.black);
        MissionStars.ForEach(x => x.color = Color.black);

        // Quests that cannot be continued get a red marker appended to their name.
        QuestTitleName.text = questMaster.CanContinue ? questMaster.Name : questMaster.Name + "<color=red>【コンテ不可】</color>";
		UsedActionPoint.text = string.Format("消費AP：<color=white>{0}</color>", questMaster.ActionPoint);
        if (questMaster.QuestMissionMasterDtos != null && questMaster.QuestMissionMasterDtos.Any())
        {
            QuestStars.ForEach(x => x.enabled = true);
            MissionStars.ForEach(x => x.enabled = true);

            // Mission titles are matched by index to MissionTitles.
            for (var i = 0; i < questMaster.QuestMissionMasterDtos.Length; i++)
            {
                MissionTitles[i].gameObject.SetActive(true);
                MissionTitles[i].text = questMaster.QuestMissionMasterDtos[i].ClearConditionTitle;
            }
        }
        else
        {
            QuestStars.ForEach(x => x.enabled = false);
            MissionStars.ForEach(x => x.enabled = false);
            MissionTitles[0].text = "限定エリアのためミッションはありません";
            // Only the first title stays, carrying the no-mission message; for example, with three
            // titles Range(1, 2) hides indices 1 and 2.
            Enumerable.Range(1, MissionTitles.Length - 1).ForEach(index => MissionTitles[index].gameObject.SetActive(false));
        }
        SetBlinkText(questMaster);

        UserStageProgressDto[] userStageProgressDtos;
        // Event progress is read for any mode other than QuestType.メイン.
        if(SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestType != QuestType.メイン)
        {
            userStageProgressDtos = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.QuestSelectDto.UserEventStageProgressDtos;
        }
        else
        {
            userStageProgressDtos = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.QuestSelectDto.UserStageProgressDtos;
        }
        var stageProgress = userStageProgressDtos.FirstOrDefault(x => x.StageId == questMaster.StageId);

        // NEWと表示するクリア状態
        if (stageProgress == null || stageProgress.UserQuestDtos == null)
        {
            // With no record for the stage, both panels get the label and every star stays black.
            SetTextData(MissionClearState, false, true, questMaster);
            SetTextData(QuestClearState, false, true, questMaster);
            return;
        }

        // Quest records are matched on both StageId and AreaId.
        var questProgress = stageProgress.UserQuestDtos.FirstOrDefault(x => x.StageId == questMaster.StageId && x.AreaId == questMaster.AreaId);

        // NEWと表示するクリア状態
        if (questProgress == null || questProgress.UserQuestMissionDtos == null)
        {
            // Without a record of this quest, only the quest panel is labelled; the mission
            // panel's label and the stars stay as set above.
            SetTextData(QuestClearState, false, true, questMaster);
            return;
        }

        // CLEARと表示するクリア状態
        if (questProgress.IsClear)
        {
            SetTextData(QuestClearState, true, false, questMaster);
        }

        // ミッション優先表示
        for (var i = 0; i < questProgress.UserQuestMissionDtos.Length; i++)
        {
            // Star i in both panels turns white when mission i is cleared; for example, missions
            // [cleared, not, cleared] give white, black, white. The mission panel is labelled from
            // the quest's own IsClear with isNew false, so it gets no label while the quest is
            // uncleared.
            var color = questProgress.UserQuestMissionDtos[i].IsClear ? Color.white : Color.black;
            QuestStars[i].color = color;
            MissionStars[i].color = color;

            // ミッションのクリア状態を表示
            SetTextData(MissionClearState, questProgress.IsClear, false, questMaster);
        }
    }

    /// <summary>
    /// Writes a status label. For event quests needing a ticket the player holds, the remaining
    /// count takes precedence over CLEAR and NEW; otherwise CLEAR wins over NEW, and with neither
    /// flag set nothing changes.
    /// </summary>
    private void SetTextData(Text text, bool isClear, bool isNew, QuestMasterDto questMaster)
    {
        if(SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestType == QuestType.イベント)
        {
            if(questMaster.NeedTicketId.HasValue)
            {
                var questTicket = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.QuestSelectDto.UserEquipQuestTicketDtos.FirstOrDefault(x => x.QuestTicketMaster.Id == questMaster.NeedTicketId.Value);
                if(questTicket != null)
                {
                    // The count goes to both panels' labels whichever label was passed, but only
                    // the passed one is recoloured.
                    var remainingCountText = string.Format("あと{0}{1}回", Environment.NewLine, questTicket.ItemCount);
                    MissionClearState.text = remainingCountText;
                    QuestClearState.text = remainingCountText;
                    text.color = Color.yellow;
                    // The badge stays on while the quest is uncleared and is switched off once it
                    // is cleared.
                    SelfAnimator.SetBool("Badge", !isClear);
                    return;
                }
            }
        }

        if (isClear)
        {
            text.text = "CLEAR";
            text.color = Color.cyan;
        }
        else if (isNew)
        {
            text.text = "NEW";
            text.color = Color.yellow;
            // Only the NEW case turns the badge on; CLEAR leaves its state untouched.
            SelfAnimator.SetBool("Badge", true);
        }
    }

    /// <summary>
    /// Flips the card in two 0.5 second phases timed with scaled frame time, swapping the panels
    /// between them.
    /// </summary>
    public IEnumerator OnReverseAnimation(QuestSelectManager.AreaSelectType areaSelectType)
    {
        var startTime = Time.time;
        var currentTime = Time.time;

        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInExpo);
        while (currentTime < startTime + MoveTime)
        {
            // Fraction of the phase elapsed; for example, 0.25 s into the 0.5 s phase gives 0.5,
            // which the easing maps to an angle between the two ends.
            var percentage = (currentTime - startTime) / MoveTime;
            SetRotation(easingFunction, _inSideRotation.y, _outSideRotation.y, percentage);
            currentTime += Time.deltaTime;
            yield return null;
        }
        // The last frame's percentage is below 1, so the angle is snapped to exactly 90° before
        // the swap.
        transform.rotation = Quaternion.Euler(_outSideRotation); ;

        // Panels are swapped while the card is edge-on, so the change is not seen.
        var isQuestType = areaSelectType == QuestSelectManager.AreaSelectType.クエスト情報;
        QuestPanel.SetActive(isQuestType);
        MissionPanel.SetActive(!isQuestType);


        startTime = Time.time;
        currentTime = Time.time;

        easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutBack);
        while (currentTime < startTime + MoveTime)
        {
            var percentage = (currentTime - startTime) / MoveTime;
            SetRotation(easingFunction, _outSideRotation.y, _inSideRotation.y, percentage);
            currentTime += Time.deltaTime;
            yield return null;
        }
        // Snaps back to 0° so the card ends square to the viewer even though the last eased frame
        // stopped short.
        transform.rotation = Quaternion.Euler(_inSideRotation); ;
    }

    /// <summary>
    /// Only the Y angle is eased; the other two arguments come from the current rotation.
    /// </summary>
    private void SetRotation(IEasingFunction easingFunction, float startRotationY, float endRotationY, float percentage)
    {
        var rotation = easingFunction.Calculate(startRotationY, endRotationY, percentage);
        transform.rotation = Quaternion.Euler(transform.rotation.x, rotation, transform.rotation.z);
    }

    #region 経過時間テキスト点滅処理

    /// <summary>
    /// One pulse: lerps BlinkText between the colours over BlinkTime using real time, so it keeps
    /// pulsing when Time.timeScale is zero. It then emits one Unit and completes so RepeatSafe can
    /// start the next pulse.
    /// </summary>
    private IEnumerator OnBlinkAsync(IObserver<Unit> observer, UniRx.CancellationToken cancel, Color startColor, Color endColor)
    {
        SetBlinkTextColor(startColor);

        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;

        while (currentTime < startTime + BlinkTime)
        {
            // Checked each frame so disposing the subscription ends the pulse before the next
            // colour write.
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / BlinkTime;
                BlinkText.color = Color.Lerp(startColor, endColor, percentage);
                // Moves currentTime to the current real time; the loop ends on the first frame at
                // or past startTime + BlinkTime.
                currentTime += Time.realtimeSinceStartup - currentTime;
            }
            catch (Exception ex)
            {
                // Errors are passed to the observer instead of escaping the coroutine.
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        // Sets the exact end colour, since the last lerp stopped short of percentage 1.
        SetBlinkTextColor(endColor);
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// A running quest bonus shows its description and the time it has left, blinking until this
    /// card is destroyed; without one the text is hidden.
    /// </summary>
    private void SetBlinkText(QuestMasterDto questMaster)
    {
        var bonusRate = questMaster.QuestBonusRateMaster;
        var now = SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
        // A bonus that is missing, or that has already ended by NtpDateTime.Now, hides the text.
        if (bonusRate == null || bonusRate.EndDate <= now)
        {
            BlinkText.gameObject.SetActive(false);
            return;
        }

        BlinkText.gameObject.SetActive(true);
        // The remaining time is computed once here and is not refreshed by the blinking.
        BlinkText.text = string.Format("{0} あと{1}", bonusRate.Description, (bonusRate.EndDate - now).ToRemainingTimeString());
        // RepeatSafe restarts the pulse each time it completes, AddTo(this) ties it to the
        // GameObject, and the empty error handler ignores failures.
        Observable.FromCoroutine<Unit>((observer, cancel) => OnBlinkAsync(observer, cancel, _startColor, _endColor))
            .RepeatSafe()
            .Subscribe(_ => { }, ex => { })
            .AddTo(this);
    }

    private void SetBlinkTextColor(Color color)
    {
        // Guards against the text having been destroyed while a pulse is still running.
        if (!BlinkText) return;
        BlinkText.color = color;
    }
    #endregion

}
