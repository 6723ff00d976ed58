/*
 * Shows every item dropped in a finished raid as covered cards and then flips them. Other code
 * calls the Set*DropData methods, each of which creates one card per item with its cover type.
 * Normal treasure and soul cards are marked all-opened; rare and luck cards are not.
 * OnDropItemReverse flips the all-opened cards first and the rest after a further pause. Start
 * also picks where the Next button leads, copies the result's user info into the global object,
 * and plays an intro voice that is disposed in OnDisable.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using Burst.Shared.Dto.Quest;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using CoverItemType = Burst.Shared.Common.AppCode.CoverItemType;
using EquipCategory = Burst.Shared.Common.AppCode.EquipCategory;

public class UIRaidTotalDropResultController : MonoBehaviour
{
    #region public params
    public GameObject DropItemPrefab;
    public GameObject DropItemPanel;
    public Button NextButton;
    public Text NextButtonText;
    /// <summary>
    /// Holds every card controller in creation order; OnDropItemReverse splits it by IsAllOpened.
    /// </summary>
    public readonly List<QuestResultDropItemPrefabController> PrefabControllers = new List<QuestResultDropItemPrefabController>();
    #endregion

    #region private params
    private System.IDisposable _voiceDisposable;
    #endregion

    #region methods
    // Use this for initialization
    void Start ()
    {
        var members = SingletonMonoBehaviour<UIRaidResultManager>.Instance.ResultDto.RaidBattleDto.BattleMemberDtos;
        // With other members in the battle, Next goes on to the friend-apply step; alone, it ends
        // the results.
        if (members.Count() > 1)
        {
            NextButtonText.text = "次へ";
            NextButton.OnClickResistOverlapAction(() =>
            {
                SingletonMonoBehaviour<UIRaidResultManager>.Instance.OnClickNextFriendApply();
            });
        }
        else
        {
            NextButtonText.text = "レイドTOPへ";
            NextButton.OnClickResistOverlapAction(() =>
            {
                SingletonMonoBehaviour<UIRaidResultManager>.Instance.OnClickResultEnd();
            });
        }

        // Replaces the global user info with the copy carried in the raid result.
        SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo = SingletonMonoBehaviour<UIRaidResultManager>.Instance.ResultDto.UserInfo;

        // Only the first emission is used, errors are swallowed, and the handle is kept for
        // OnDisable.
        _voiceDisposable = gameObject.PlayVoiceAsync(Assets.Scripts.EnumValues.Voice.あなたのクエスト戦果はこちらです, 0f)
            .First()
            .Subscribe(_ => {}, ex => {});
    }

    private void OnDisable()
    {
        _voiceDisposable?.Dispose();
    }

    public void SetNormalTreasureDropData(QuestRewardItemDto[] dropItems)
    {
        // Normal items are created already opened; the rare and luck methods below leave
        // isAllOpened false.
        dropItems.ForEach(x =>
        {
            CreatePrefab(CoverItemType.通常宝箱, x, isAllOpened:true);
        });
    }

    public void SetNormalSoulDropData(QuestRewardItemDto[] dropItems)
    {
        dropItems.ForEach(x =>
        {
            CreatePrefab(CoverItemType.通常ソウル, x, isAllOpened: true);
        });
    }

    /// <summary>
    /// レイドダウンドロップ(宝箱)
    /// </summary>
    /// <param name="dropItems"></param>
    public void SetRareTreasureDropData(QuestRewardItemDto[] dropItems)
    {
        dropItems.ForEach(x =>
        {
            CreatePrefab(CoverItemType.レア宝箱, x);
        });
    }

    /// <summary>
    /// レイドダウンドロップ(魂)
    /// </summary>
    /// <param name="dropItems"></param>
    public void SetRareSoulDropData(QuestRewardItemDto[] dropItems)
    {
        dropItems.ForEach(x =>
        {
            CreatePrefab(CoverItemType.レアソウル, x);
        });
    }

    /// <summary>
    /// 幸運ドロップ(宝箱)
    /// </summary>
    /// <param name="dropItems"></param>
    public void SetLuckTreasureDropData(QuestRewardItemDto[] dropItems)
    {
        dropItems.ForEach(x =>
        {
            CreatePrefab(CoverItemType.ラック宝箱, x);
        });
    }

    /// <summary>
    /// 幸運ドロップ(魂)
    /// </summary>
    /// <param name="dropItems"></param>
    public void SetLuckSoulDropData(QuestRewardItemDto[] dropItems)
    {
        dropItems.ForEach(x =>
        {
            CreatePrefab(CoverItemType.ラックソウル, x);
        });
    }

    private void CreatePrefab(CoverItemType coverItemType, QuestRewardItemDto dropItem, bool isAllOpened = false)
    {
        var go = Instantiate(DropItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        var controller = go.GetComponent<QuestResultDropItemPrefabController>();

        go.transform.SetParent(DropItemPanel.transform, false);

        // Stays null for character drops, which are skipped, and when TryGetSprite finds nothing.
        Sprite texture = null;
        //ガチャは対応しない
        if (dropItem.EquipCategory != EquipCategory.キャラクター)
        {
            SingletonMonoBehaviour<UIRaidResultManager>.Instance.TryGetSprite(dropItem.EquipCategory, dropItem.ItemId, out texture);
        }

        // The card is bound to QuestResultManager rather than UIRaidResultManager, with the open
        // event turned off.
        controller.SetData(
            coverItemType: coverItemType,
            dropItem: dropItem,
            texture: texture,
            manager: SingletonMonoBehaviour<QuestResultManager>.Instance,
            isOpenEvent: false,
            isAllOpened: isAllOpened);

        PrefabControllers.Add(controller);
    }

    public IEnumerator OnDropItemReverse()
    {
        // Select is lazy, so OnReverseAnimation is not called until the query is enumerated after
        // the wait.
        var reverseNormalCoroutines = PrefabControllers
            .Where(x => x.IsAllOpened)
            .Select(x => x.OnReverseAnimation());

        yield return new WaitForSeconds(0.6f);

        // Each all-opened card's flip is started without waiting on it, so they all run together.
        reverseNormalCoroutines.ForEach
            (controller => StartCoroutine(controller));

        var reverseRareCoroutines = PrefabControllers
            .Where(x => x.IsAllOpened == false)
            .Select(x => x.OnReverseAnimation());

        // The remaining cards are not flipped until 0.8 seconds later, 1.4 seconds after the
        // method began, and the method then yields on StartCoroutineContinue for them.
        yield return new WaitForSeconds(0.8f);

        yield return this.StartCoroutineContinue(reverseRareCoroutines);

    }
    #endregion

}
