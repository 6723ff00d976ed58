/*
 * Shows one player's raid quest result: the rank-up gauge, reward rows and the three mission
 * slots. SetData must run first, because every other method reads ResultDto and
 * IncrementRewardsCount walks the rows it creates. Mission texts and stars follow one rule: a
 * mission cleared in an earlier battle (IsClear and not IsClearNow) is shown at once, while one
 * cleared in this battle (IsClearNow) is revealed later. OnAlreadyClear sets the stars at once and
 * starts a voice line. OnClear, for the host only, animates the newly cleared missions, then shows
 * reward and over-limit popups one at a time. OnDisable disposes the voice subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIRaidQuestResultController : MonoBehaviour
{
    public GameObject QuestResultRewardPrefab;
    public GameObject RewaredDetailPanel;
    public Text NextRankText;
    public Button NextButton;
    public ExpSliderController ExpSliderController;
    /// <summary>
    /// Mission stars are indexed by clear order, while MissionStateTexts and MissionTitles are
    /// indexed by MissionId minus one; three slots means mission ids 1 to 3.
    /// </summary>
    public GameObject[] MissionStars = new GameObject[3];
    public Text[] MissionStateTexts = new Text[3];
    public Text[] MissionTitles = new Text[3];
    public MissionOverNoticeManager MissionPopUp;

    private readonly List<QuestResultRewardPrefabController> questResultRewardPrefabControllers =
        new List<QuestResultRewardPrefabController>();

    private RaidBattleResultDto ResultDto { get; set;}

    private void Start()
    {
        NextButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIRaidResultManager>.Instance.OnClickNextRecord();
        });
    }
    
    public void SetData(RaidBattleResultDto questResultDto)
    {
        ResultDto = questResultDto;
        // The remaining amount is taken from the post-battle values: NeedTotalExp 1200 and Exp 950
        // show 250.
        NextRankText.text = string.Format("次のランクアップまであと {0}", ResultDto.AfterExp.NeedTotalExp - ResultDto.AfterExp.Exp);

        // The gauge starts from the pre-battle exp and level.
        ExpSliderController.SetData(ResultDto.BeforeExp.Exp, ResultDto.BeforeExp.NeedTotalExp, ResultDto.BeforeExp.Level, false);

        // Only the host gets per-mission text; all other players see a single notice in the middle
        // title slot.
        if (ResultDto.RaidBattleDto.HostUid == ResultDto.UserInfo.Uid)
        {
            ResultDto.QuestMissionMaster.RaidQuestMissionDtos.OrderBy(x => x.MissionId).ForEach(x => {
                // Only missions cleared in an earlier battle show CLEAR and a white title here;
                // newly cleared ones stay blank so OnClear can reveal them.
                MissionStateTexts[x.MissionId - 1].text = (x.IsClearNow || !x.IsClear) ? string.Empty : "CLEAR";
                MissionTitles[x.MissionId - 1].text = x.ClearConditionTitle;
                if (!x.IsClearNow && x.IsClear) MissionTitles[x.MissionId - 1].color = Color.white;
            });
        }
        else
        {
            MissionTitles[1].text = "<color=yellow>       ※ミッションの成功判定はホストのみです </color>";
        }

        // Exp and gold are wrapped in fresh ItemDtos that carry only Name and ItemNum. Rows are
        // created in a fixed order: exp, then gold, then the base rewards.
        var guest = new ItemDto();
        guest.Name = ResultDto.RaidBattleDto.QuestExp.Name;
        guest.ItemNum = ResultDto.RaidBattleDto.QuestExp.ItemNum;
        CreateQuestResultReward(guest);

        guest = new ItemDto();
        guest.Name = ResultDto.RaidBattleDto.QuestGold.Name;
        guest.ItemNum = ResultDto.RaidBattleDto.QuestGold.ItemNum;
        CreateQuestResultReward(guest);
        
        // 各報酬のゲームオブジェクトを生成
        ResultDto.BaseRewardItems.ForEach(CreateQuestResultReward);
    }

    private void CreateQuestResultReward(ItemDto getItemDto)
    {
        var prefab = (GameObject) Instantiate(QuestResultRewardPrefab, Vector3.zero, Quaternion.identity);
        // Passing false keeps the prefab's local transform, so the panel's layout positions it.
        prefab.transform.SetParent(RewaredDetailPanel.transform, false);
        var prefabController = prefab.GetComponent<QuestResultRewardPrefabController>();
        prefabController.SetData(getItemDto.Name, getItemDto.ItemNum);
        // Each row is kept so IncrementRewardsCount can run its count-up later; the list is never
        // cleared, so calling SetData twice would add a second set of rows.
        questResultRewardPrefabControllers.Add(prefabController);
    }

    public IEnumerator IncrementRewardsCount()
    {
        // Hands every row's IncrementRewardCount coroutine to StartCoroutineContinue and yields on
        // the result.
        yield return this.StartCoroutineContinue(questResultRewardPrefabControllers.Select(x => x.IncrementRewardCount()));
    }

    IDisposable _voiceDisposable;
	
    public void OnAlreadyClear()
    {
        var missions = ResultDto.QuestMissionMaster.RaidQuestMissionDtos;
        if (!missions.Any()) return;
        // Example: if the missions are cleared earlier, cleared now and not cleared, the count is
        // 1. Star 0 becomes fully opaque and stars 1 and 2 become transparent, all with animators
        // off, so OnClear can animate the hidden ones.
        var alreadyClearCount = missions.Count(x => !x.IsClearNow && x.IsClear);
        for (int i = 0; i < alreadyClearCount; i++)
        {
            var image = MissionStars[i].GetComponent<Image>();
            var animator = MissionStars[i].GetComponent<Animator>();
            animator.enabled = false;
            image.color = new Color(image.color.r, image.color.g, image.color.b, 1f);
        }

        for (int i = alreadyClearCount; i < missions.Count(); i++)
        {
            var image = MissionStars[i].GetComponent<Image>();
            var animator = MissionStars[i].GetComponent<Animator>();
            animator.enabled = false;
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
        }

        // The voice line depends on whether the level rose: a rank-up line if it did, otherwise
        // the quest-clear line.
        if (ResultDto.BeforeExp.Level < ResultDto.AfterExp.Level)
        {
            // Only the first notification is taken and errors are swallowed; the subscription is
            // kept so OnDisable can cancel it.
            _voiceDisposable = gameObject.PlayVoiceAsync(Voice.ランクアップしました).First().Subscribe(_=>{}, ex=>{});
        }
        else
        {
            _voiceDisposable = gameObject.PlayVoiceAsync(Voice.レイドクエストをクリアしました).First().Subscribe(_=>{}, ex=>{});
        }
    }
    
    public IEnumerator OnClear()
    {
        yield return new WaitForSeconds(0.5f);

        // Guests stop here, after the initial half-second wait.
        if(ResultDto.RaidBattleDto.HostUid != ResultDto.UserInfo.Uid) yield break;

        var missions = ResultDto.QuestMissionMaster.RaidQuestMissionDtos;
            if (!missions.Any()) yield break;

            var alreadyClearCount = missions.Count(x => !x.IsClearNow && x.IsClear);
            // If every mission was cleared earlier, there is nothing to animate or reward.
            if(alreadyClearCount == missions.Length) yield break;

            var clearNowCount = 0;
            for(int i = 0; i < missions.Length; ++i)
            {
                if(!missions[i].IsClearNow) continue;
                // Stars after the earlier clears are lit in order, while the text slots use the
                // row for the mission's id.
                var animator = MissionStars[alreadyClearCount + clearNowCount].GetComponent<Animator>();
                // Each newly cleared mission starts the next hidden star's animation. After 0.3 s
                // it plays the sound and marks the mission's text row.
                animator.enabled = true;
                clearNowCount++;
                yield return new WaitForSeconds(0.3f);
                SystemSeController.Play(SystemSE.アイテムゲット);
                MissionStateTexts[missions[i].MissionId - 1].text = "CLEAR";
                MissionTitles[missions[i].MissionId - 1].color = Color.white;
            }

            yield return new WaitForSeconds(0.5f);

            // クリア報酬のポップアップを出す
            if(clearNowCount > 0)
            {
                // Rewards from the newly cleared missions are merged by category, item id and
                // name. For example, two missions that both give the same item, 10 and 5, produce
                // one popup for 15.
                var clearItemDtos = missions.Where(x=>x.IsClearNow).Select(x=>x.RewardDto).GroupBy(x=>new {x.EquipCategory, x.ItemId, x.Name}).Select(x=> new ItemDto {EquipCategory = x.Key.EquipCategory, ItemId = x.Key.ItemId, Name = x.Key.Name, ItemNum = x.Sum(y=>y.ItemNum)}).ToArray();

                foreach(var itemDto in clearItemDtos)
                {
                    MissionPopUp.Create(MissionOverNoticeManager.RewardType.ミッション, itemDto);
                    // Waits frame by frame until the popup is closed, so the popups appear one
                    // after another.
                    while(MissionPopUp.MissionOverNoticeShortController.gameObject.activeSelf)
                    {
                        yield return null;
                    }
                }
            }

            // A non-empty NoticeRaidCash names a reward that could not be received because of the
            // holding limit. The routine shows a short notice for it and waits until that notice
            // closes.
            if (!string.IsNullOrEmpty(ResultDto.NoticeRaidCash))
            {
                var titleText = "所持上限オーバー";
                var descText = new List<string>();
                descText.Add("「" + ResultDto.NoticeRaidCash + "」の所持数が");
                descText.Add("上限を超えたため獲得できませんでした。");

                NoticeManager.Instance.CreateNoticeShort(
                    titleText,
                    string.Join(System.Environment.NewLine, descText.ToArray()),
                    "確認",
                    null);

                while (NoticeManager.Instance.NoticeShortController.gameObject.activeSelf)
                {
                    yield return null;
                }
            }
    }

    void OnDisable()
    {
        if (_voiceDisposable != null)
        {
            _voiceDisposable.Dispose();
        }
    }
}
