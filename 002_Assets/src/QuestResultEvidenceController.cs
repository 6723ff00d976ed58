/*
 * Fills the quest-result evidence panel from a QuestResultDto and then plays its staged reveal.
 * SetData must run first: it stores the DTO that OnAlreadyClear, OnClear and StartPopUp all read,
 * sets the experience and mission rows, and spawns one reward prefab per base reward item.
 * OnAlreadyClear lays out the star states without animation and starts a voice line. OnClear, run
 * as a coroutine, then animates newly cleared missions and shows reward and unlock popups one at a
 * time, waiting each time until the popup object is hidden. The Next button hands control back to
 * QuestResultManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Quest;
using UniRx;

public class QuestResultEvidenceController : MonoBehaviour
{
    /// <summary>
    /// Stars are filled in order from index 0, already-cleared missions first and then missions
    /// cleared in this run, regardless of mission id.
    /// </summary>
    public GameObject[] MissionStars = new GameObject[3];
    /// <summary>
    /// Indexed by MissionId - 1, so mission ids are expected to run from 1 to 3.
    /// </summary>
    public Text[] MissionStateTexts = new Text[3];
    public Text[] MissionTitles = new Text[3];

    public GameObject QuestResultRewardPrefab;

    public GameObject RewaredDetailPanel;

    public Text NextRankText;

    public Button NextButton;

    public ExpSliderController ExpSliderController;

    public MissionOverNoticeManager MissionPopUp;

    /// <summary>
    /// Filled by CreateQuestResultReward during SetData and read by IncrementRewardsCount to run
    /// each reward's count animation.
    /// </summary>
    private readonly List<QuestResultRewardPrefabController> questResultRewardPrefabControllers = new List<QuestResultRewardPrefabController>();
    /// <summary>
    /// Holds the most recent voice subscription so OnDestroy can dispose it; each new voice call
    /// replaces the stored reference.
    /// </summary>
    private IDisposable _voiceDisposable;
    private QuestResultDto ResultDto { get; set; }

    // Use this for initialization
    private void Start()
    {
        // The click handler is registered through the project's OnClickResistOverlapAction
        // extension and advances the result sequence on the shared QuestResultManager.
        NextButton.OnClickResistOverlapAction(() => QuestResultManager.Instance.OnNextQuestResultEvidence());
    }

    public void SetData(QuestResultDto questResultDto)
    {
        ResultDto = questResultDto;

        // Remaining experience is the post-quest total needed minus current experience; for
        // example NeedTotalExp 1200 and Exp 950 shows 250.
        this.NextRankText.text = string.Format("次のランクアップまであと {0}", ResultDto.AfterExp.NeedTotalExp - ResultDto.AfterExp.Exp);
        // The slider is seeded with the pre-quest experience and level, not the post-quest ones.
        ExpSliderController.SetData(ResultDto.BeforeExp.Exp, ResultDto.BeforeExp.NeedTotalExp, ResultDto.BeforeExp.Level);

        // Mission rows are filled only for solo quests or for the host of a multi quest; guests
        // keep whatever the rows already show.
        if (!ResultDto.IsMultiQuest || ResultDto.IsHost)
        {
            ResultDto.UserQuest.UserQuestMissionDtos
                .OrderBy(x => x.MissionId)
                .ForEach(x =>
                {
                    // Only missions cleared in an earlier run (IsClear and not IsClearNow) show
                    // CLEAR here; missions cleared in this run stay blank until OnClear animates
                    // them, as do uncleared missions.
                    MissionStateTexts[x.MissionId - 1].text = x.IsClearNow || !x.IsClear ? string.Empty : "CLEAR";

                    // A mission with no matching master entry keeps its existing title text and
                    // color.
                    var missionMaster = ResultDto.QuestMaster.QuestMissionMasterDtos.FirstOrDefault(mission => mission.MissionId == x.MissionId);
                    if (missionMaster != null) {
                        MissionTitles[x.MissionId - 1].text = missionMaster.ClearConditionTitle;
                        if (!x.IsClearNow && x.IsClear) {
                            MissionTitles[x.MissionId - 1].color = Color.white;
                        }
                    }
                });
        }

        // One reward prefab is spawned per base reward item, in list order.
        ResultDto.BaseRewardItems.ForEach(CreateQuestResultReward);
    }

    private void CreateQuestResultReward(ItemDto getItemDto)
    {
        // Spawned at the origin, then reparented with worldPositionStays false so the panel's
        // transform places it.
        var instance = Instantiate(QuestResultRewardPrefab, Vector3.zero, Quaternion.identity);
        instance.transform.SetParent(RewaredDetailPanel.transform, false);
        var controller = instance.GetComponent<QuestResultRewardPrefabController>();
        controller.SetData(getItemDto.Name, getItemDto.ItemNum);
        questResultRewardPrefabControllers.Add(controller);
    }

    public IEnumerator IncrementRewardsCount()
    {
        // Hands every reward controller's count coroutine to the project's StartCoroutineContinue
        // extension and yields on its result.
        yield return this.StartCoroutineContinue(questResultRewardPrefabControllers.Select(x => x.IncrementRewardCount()));
    }

    public void OnAlreadyClear()
    {
        var missions = ResultDto.UserQuest.UserQuestMissionDtos;
        // A quest with no mission masters hides the star group (grandparent of the first star),
        // puts a notice in the first title, hides the other titles and returns before any voice
        // plays.
        if (!ResultDto.QuestMaster.QuestMissionMasterDtos.Any())
        {
            MissionStars[0].transform.parent.parent.gameObject.SetActive(false);
            MissionTitles[0].text = "<color=yellow>       ※限定エリアのためミッションはありません</color>";
            Enumerable.Range(1, MissionTitles.Length - 1).ForEach(index => MissionTitles[index].gameObject.SetActive(false));
            return;
        }
        // With no user missions, or as a guest in a multi quest, the first title becomes a
        // host-only notice and the rest are hidden; with no missions it returns here, but a guest
        // with missions falls through to set stars and play the voice.
        if (!missions.Any() || ResultDto.IsMultiQuest && !ResultDto.IsHost)
        {
            MissionTitles[0].text = "<color=yellow>       ※ミッションの成功判定はホストのみです</color>";
            Enumerable.Range(1, MissionTitles.Length - 1).ForEach(index => MissionTitles[index].gameObject.SetActive(false));
            if (!missions.Any())
            {
                return;
            }
        }
        // Example with three missions, one cleared before and one now: alreadyClearCount is 1, so
        // star 0 is shown at full alpha and stars 1 and 2 are set to alpha 0 with animators off,
        // ready for OnClear.
        var alreadyClearCount = missions.Count(x => !x.IsClearNow && x.IsClear);
        for (var index = 0; index < alreadyClearCount; index++)
        {
            Image image = MissionStars[index].GetComponent<Image>();
            Animator animator = MissionStars[index].GetComponent<Animator>();
            animator.enabled = false;
            image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
        }
        for (var index = alreadyClearCount; index < missions.Count(); index++)
        {
            Image image = MissionStars[index].GetComponent<Image>();
            Animator animator = MissionStars[index].GetComponent<Animator>();
            animator.enabled = false;
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
        }
        // A level increase picks the rank-up voice, otherwise the area-clear voice; only the first
        // value is taken, and values and errors are ignored.
        if (ResultDto.BeforeExp.Level < ResultDto.AfterExp.Level) {
            _voiceDisposable = gameObject.PlayVoiceAsync(Voice.ランクアップしました)
                .First()
                .Subscribe(_ => { }, ex => { });
        } else {
            _voiceDisposable = gameObject.PlayVoiceAsync(Voice.クエストエリアをクリアしました)
                .First()
                .Subscribe(_ => { }, ex => { });
        }
    }

    public IEnumerator OnClear()
    {
        yield return new WaitForSeconds(0.5f);

        // A no-continue reward, if present, is shown first, and the coroutine waits frame by frame
        // until the popup object is deactivated.
        if (ResultDto.NoContinueItem != null) {
            this.MissionPopUp.Create(MissionOverNoticeManager.RewardType.ノーコン報酬, ResultDto.NoContinueItem);
            while (MissionPopUp.MissionOverNoticeShortController.gameObject.activeSelf) {
                yield return null;
            }
        }

        var missions = ResultDto.UserQuest.UserQuestMissionDtos;
        // Guests and quests without missions skip mission animation and also every later popup,
        // including the gacha, raid and film notices.
        if (!missions.Any() || ResultDto.IsMultiQuest && !ResultDto.IsHost) {
            yield break;
        }

        var alreadyClearCount = missions.Count(x => !x.IsClearNow && x.IsClear);
        // When every mission was cleared in an earlier run, nothing is animated and the later
        // popups are skipped as well.
        if (alreadyClearCount == missions.Length) {
            yield break;
        }

        var clearNowCount = 0;
        for (var index = 0; index < missions.Length; index++)
        {
            // Missions not cleared in this run are skipped without using a star slot.
            if (!missions[index].IsClearNow) {
                continue;
            }
            // Newly cleared stars come after the ones already lit, so the star slot is
            // alreadyClearCount + clearNowCount. Text uses the row for the mission's id instead.
            Animator animator = MissionStars[alreadyClearCount + clearNowCount].GetComponent<Animator>();
            animator.enabled = true;
            clearNowCount++;
            // Each new clear plays the item-get sound and waits 0.3 seconds before the row text
            // and title color change.
            SystemSeController.Play(SystemSE.アイテムゲット);
            yield return new WaitForSeconds(0.3f);
            MissionStateTexts[missions[index].MissionId - 1].text = "CLEAR";
            MissionTitles[missions[index].MissionId - 1].color = Color.white;
        }
        yield return new WaitForSeconds(0.5f);

        if (clearNowCount > 0)
        {
            // Rewards of newly cleared missions are merged by equip category, item id and name
            // with counts summed, so two missions each giving 50 of one item produce a single
            // popup for 100.
            var clearItemDtos = missions.Where(x => x.IsClearNow)
                .Select(x => x.RewardDto)
                .GroupBy(x => Tuple.Create(x.EquipCategory, x.ItemId, x.Name))
                .Select(x =>
                {
                    var itemDto = new ItemDto();
                    itemDto.EquipCategory = x.Key.Item1;
                    itemDto.ItemId = x.Key.Item2;
                    itemDto.Name = x.Key.Item3;
                    itemDto.ItemNum = x.Sum(y => y.ItemNum);
                    return itemDto;
                })
                .ToArray();
            foreach (var itemDto in clearItemDtos)
            {
                this.MissionPopUp.Create(MissionOverNoticeManager.RewardType.ミッション, itemDto);
                while (MissionPopUp.MissionOverNoticeShortController.gameObject.activeSelf)
                {
                    yield return null;
                }
            }
        }

        // Unlock notices follow in the order gacha, raid, film, each waited on until closed.
        if (ResultDto.IsNoticeNewGacha) {
            yield return StartCoroutine(StartPopUp(PopUpCategory.Gacha));
        }

        // レイドエリア開放
        if (!string.IsNullOrEmpty(ResultDto.NoticeRaidMessage)) {
            yield return StartCoroutine(StartPopUp(PopUpCategory.Raid));
        }

        // フィルム開放
        if (!string.IsNullOrEmpty(ResultDto.NoticeStoryBookTitle)) {
            yield return StartCoroutine(StartPopUp(PopUpCategory.Film));
        }
    }

    enum PopUpCategory {
        Raid = 1,
        Gacha = 2,
        Film = 3,
    }

    /// <summary>
    /// Builds the title and lines for the category, shows them through NoticeManager joined by
    /// newlines, then yields until the notice is hidden.
    /// </summary>
    IEnumerator StartPopUp(PopUpCategory category) {
        var titleText = string.Empty;
        var descText = (List<string>)null;
        switch (category) {
            case PopUpCategory.Raid:
                titleText = "レイド開放";
                descText = new List<string>() { "レイドクエスト", $"<color=yellow>「{ResultDto.NoticeRaidMessage}」</color>", "が開放されました。" };
                break;
            case PopUpCategory.Film:
                titleText = "フィルム追加";
                descText = new List<string>() { "フィルムタイトル", $"<color=yellow>「{this.ResultDto.NoticeStoryBookTitle}」</color>", "が追加されました。" };
                break;
            case PopUpCategory.Gacha:
                // The gacha case replaces the stored voice subscription with its own voice line.
                _voiceDisposable = gameObject.PlayVoiceAsync(Voice.新しいキャラクターがガチャに追加されました)
                    .First()
                    .Subscribe(_ => { }, ex => { });
                titleText = "キャラクター追加";
                descText = new List<string>() { "<color=yellow>ガチャに新しいキャラクター</color>", "が追加されました。" };
                break;
        }
        // descText stays null only for a category outside the three cases; then no notice is
        // created, but the wait below still runs.
        if (descText != null) {
            NoticeManager.Instance.CreateNoticeShort(titleText, string.Join(Environment.NewLine, descText.ToArray()), "OK");
        }
        while (NoticeManager.Instance.NoticeShortController.gameObject.activeSelf) {
            yield return null;
        }
    }

    private void OnDestroy()
    {
        // Disposes the voice subscription stored last.
        if (_voiceDisposable != null) {
            _voiceDisposable.Dispose();
        }
    }
}
