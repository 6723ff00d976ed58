/*
 * Sets up the friend-request panel shown after a quest or raid result, choosing between
 * QuestResultManager and UIRaidResultManager by whether a QuestResultManager instance exists.
 * CreateButton shows the panel fully transparent, registers the Next action and, after the end of
 * the frame, starts building one scroll element per friend. SetElementData fills each element and,
 * in the quest case, queues its friend multi-bonus bar animation in AnimationList. OnSlideAsync
 * later runs all queued animations together and reveals the Next button when they end, while
 * ShowPopUp shows first-meeting and friend-bonus reward popups one by one with the button
 * disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Friend;
using Burst.Shared.Dto.Quest;
using UnityEngine.UI;
using UniRx;

public class QuestResultFriendApplyController : MonoBehaviour
{
    public GameObject FriendApplyPrefab;

    public UIScrollViewController ScrollView;

    public Button NextButton;

    public Text NextButtonLabel;

    public MissionOverNoticeManager MissionPopUp;

    /// <summary>
    /// Filled only by SetElementData for friends with a bonus entry; OnSlideAsync sees only the
    /// animations queued by the time it runs.
    /// </summary>
    public readonly List<IObservable<Unit>> AnimationList = new List<IObservable<Unit>>();

    private void OnEnable()
    {
        // Unity's object-to-bool conversion makes this false when no QuestResultManager exists,
        // which is treated as the raid result case.
        if (SingletonMonoBehaviour<QuestResultManager>.Instance)
        {
            SingletonMonoBehaviour<QuestResultManager>.Instance.SubTitle.text = "フレンド申請の送信";
            NextButtonLabel.text = "クエストTOPへ";
        }
        else
        {
            SingletonMonoBehaviour<UIRaidResultManager>.Instance.TitleText.text = "フレンド申請の送信";
            NextButtonLabel.text = "レイドモード一覧へ";
        }
    }

    public IEnumerator CreateButton(IEnumerable<FriendUserDto> userDtos, Action nextButtonAction)
    {
        // アニメーション中にレイヤーが表示されないようにするためにアルファを０にしておく
        this.gameObject.GetComponent<CanvasGroup>().alpha = 0;
        this.gameObject.SetActive(true);

        NextButton.OnClickResistOverlapAction(nextButtonAction);

        yield return new WaitForEndOfFrame();

        // The scroll view build is started as its own coroutine and this coroutine does not wait
        // for it to finish.
        StartCoroutine(ScrollView.CreateScrollView(userDtos, FriendApplyPrefab, (instance, dto, index) => SetElementData(instance, dto), ScrollViewType.Vertical));
    }

    private void SetElementData(GameObject target, FriendUserDto dto)
    {
        var prefabController = target.GetComponent<QuestResultFriendApplyPrefabController>();
        if (SingletonMonoBehaviour<QuestResultManager>.Instance)
        {
            FriendMultiBonusResultDto multiBonus = null;
            // FriendMultiBonusResults is keyed by user id; a missing dictionary or key leaves
            // multiBonus null, which is passed on unchanged and queues no animation.
            if (SingletonMonoBehaviour<QuestResultManager>.Instance.QuestResultDto.FriendMultiBonusResults != null) {
                SingletonMonoBehaviour<QuestResultManager>.Instance.QuestResultDto.FriendMultiBonusResults.TryGetValue(dto.Uid, out multiBonus);
            }

            prefabController.SetData(dto, () => SingletonMonoBehaviour<QuestResultManager>.Instance.ShowCharacterDetail(this.gameObject, dto.LeaderCharacter, QuestResultManager.Panel.QuestResultFriend), multiBonus);

            if (multiBonus != null) {
                // FromCoroutine defers the slide: the bar animation toward
                // AfterFriendMaxBonusCount starts only when the observable is subscribed in
                // OnSlideAsync.
                this.AnimationList.Add(
                    Observable.FromCoroutine<Unit>((observer, cancel) => prefabController.FriendMultiBonusBarController.OnSlideAsync(observer, cancel, multiBonus.AfterFriendMaxBonusCount)));
            }
        }
        else
        {
            // Raid results pass no multi-bonus data.
            prefabController.SetData(dto, () => SingletonMonoBehaviour<UIRaidResultManager>.Instance.ShowCharacterDetail(this.gameObject, dto.LeaderCharacter, UIRaidResultManager.Panel.QuestResultFriend), null);
        }
    }

    public IEnumerator ShowPopUp()
    {
        // Reads QuestResultManager directly, so this applies to the quest path; the button stays
        // disabled until both popup series finish.
        NextButton.interactable = false;
        // 初マルチボーナス
        var rewardItems = SingletonMonoBehaviour<QuestResultManager>.Instance.QuestResultDto.FirstMeetingRewards;
        if (rewardItems != null && rewardItems.Any()) {
            // First-meeting rewards are shown in ascending key order, one notice per key with the
            // key out of 100 and the diamond count, each waited on until hidden.
            foreach (var rewardKey in rewardItems.Select(x => x.Key).OrderBy(x => x)) {
                NoticeManager.Instance.CreateNoticeShort("初マルチボーナス！", $"{Environment.NewLine}{rewardKey}/100人目{Environment.NewLine}ダイヤ{rewardItems[rewardKey].ItemNum}個獲得！{Environment.NewLine}<color=yellow>プレゼントBOXからご確認ください。</color>", "OK");
                while (NoticeManager.Instance.NoticeShortController.gameObject.activeSelf) {
                    yield return null;
                }
            }
        }

        // フレンドマルチ人数ボーナス
        if (SingletonMonoBehaviour<QuestResultManager>.Instance.QuestResultDto.FriendMultiBonusResults != null) {
            // Only bonus entries that carry a granted reward produce a popup, each shown and
            // waited on before the next.
            var friendMultiBonusRewardItems = SingletonMonoBehaviour<QuestResultManager>.Instance.QuestResultDto.FriendMultiBonusResults
                .Where(x => x.Value.GotReward != null)
                .Select(x => x.Value).ToArray();
            if (friendMultiBonusRewardItems.Any()) {
                foreach (var item in friendMultiBonusRewardItems) {
                    this.MissionPopUp.Create(MissionOverNoticeManager.RewardType.フレンドマルチボーナス, item.GotReward);
                    while (this.MissionPopUp.MissionOverNoticeShortController.gameObject.activeSelf) {
                        yield return null;
                    }
                }
            }
        }
        NextButton.interactable = true;
    }

    public IEnumerator OnSlideAsync()
    {
        // With nothing queued, the button is revealed at once.
        if (!AnimationList.Any())
        {
            NextButton.GetComponent<CanvasGroup>().alpha = 1;
            NextButton.interactable = true;
            yield break;
        }

        // WhenAll runs all queued bar animations together, and the button is revealed on
        // completion and on error alike, so a failed animation does not leave it hidden.
        yield return Observable
            .WhenAll(AnimationList)
            .StartAsCoroutine(_ =>
            {
                NextButton.GetComponent<CanvasGroup>().alpha = 1;
                NextButton.interactable = true;
            }, ex =>
            {
                NextButton.GetComponent<CanvasGroup>().alpha = 1;
                NextButton.interactable = true;
            });
    }
}
