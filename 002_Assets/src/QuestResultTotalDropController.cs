/*
 * Builds the total-drop panel of a quest result. The Set...DropData methods create one drop-item
 * prefab per reward under DropItemPanel: normal drops start opened, while rare and luck drops
 * start closed. OnDropItemReverse animates the opened group first and then the closed group. Start
 * wires the next button either to the gacha tutorial or to the next result step, copies the quest
 * result's user info into GlobalObject and plays a voice once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 探索向けの結果報酬TotalDropController
/// </summary>
public class QuestResultTotalDropController : MonoBehaviour
{
    public GameObject DropItemPrefab;

    public GameObject DropItemPanel;

    public Button NextButton;

    public Text NextButtonText;

    /// <summary>
    /// Holds every created item controller in creation order. The list is never cleared, so
    /// repeated Set calls add more items.
    /// </summary>
    public readonly List<QuestResultDropItemPrefabController> PrefabControllers = new List<QuestResultDropItemPrefabController>();

    private IDisposable _voiceDisposable;

    void Start()
    {

        // At the tutorial's gacha stage the button leads to the gacha tutorial. Otherwise it moves
        // to the next step, and its label depends on CanGotoFriendApply.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial &&
            SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus == TutorialState.Gacha)
        {
            NextButton.OnClickResistOverlapAction(() => { SingletonMonoBehaviour<QuestResultManager>.Instance.OnNextGachaTutorial(); });
            NextButtonText.text = "次のチュートリアルへ";
        }
        else
        {
            NextButton.OnClickResistOverlapAction(() =>
            {
                SingletonMonoBehaviour<QuestResultManager>.Instance.OnNextTotalDrop();
            });

            NextButtonText.text = SingletonMonoBehaviour<QuestResultManager>.Instance.CanGotoFriendApply ? "次へ" : "クエストTOPへ";
        }

        /// <summary>TOPへ戻るのに再度カードの取得を防ぐ(Bugfix)</summary>
        SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo = SingletonMonoBehaviour<QuestResultManager>.Instance.QuestResultDto.UserInfo;

        // 遊び手:ロッタの声を再生 ※メインスレッド
        _voiceDisposable = this.gameObject.PlayVoiceAsync(Voice.あなたのクエスト戦果はこちらです)
            .First()
            .Subscribe(_ => { }, ex => { });
    }

    private void OnDisable()
    {
        _voiceDisposable?.Dispose();
    }

    /// <summary>
    /// 通常ドロップ表示：宝
    /// </summary>
    /// <param name="dropItems"></param>
    public void SetNormalTreasureDropData(QuestRewardItemDto[] dropItems)
    {
        // Only the normal setters pass isAllOpened as true. The rare and luck setters leave it
        // false, and OnDropItemReverse uses that flag to split the two groups.
        dropItems.ForEach(x => CreatePrefab(CoverItemType.通常宝箱, x, true));
    }

    /// <summary>
    /// 通常ドロップ表示：魂
    /// </summary>
    /// <param name="dropItems"></param>
    public void SetNormalSoulDropData(QuestRewardItemDto[] dropItems)
    {
        dropItems.ForEach(x => CreatePrefab(CoverItemType.通常ソウル, x, true));
    }

    /// <summary>
    /// レアドロップ表示：宝
    /// </summary>
    /// <param name="dropItems"></param>
    public void SetRareTreasureDropData(QuestRewardItemDto[] dropItems)
    {
        dropItems.ForEach(x => CreatePrefab(CoverItemType.レア宝箱, x));
    }

    /// <summary>
    /// レアドロップ表示：魂
    /// </summary>
    /// <param name="dropItems"></param>
    public void SetRareSoulDropData(QuestRewardItemDto[] dropItems)
    {
        dropItems.ForEach(x => CreatePrefab(CoverItemType.レアソウル, x));
    }

    /// <summary>
    /// ラックドロップ表示：宝
    /// </summary>
    /// <param name="dropItems"></param>
    public void SetLuckTreasureDropData(QuestRewardItemDto[] dropItems)
    {
        dropItems.ForEach(x => CreatePrefab(CoverItemType.ラック宝箱, x));
    }

    /// <summary>
    /// ラックドロップ表示：魂
    /// </summary>
    /// <param name="dropItems"></param>
    public void SetLuckSoulDropData(QuestRewardItemDto[] dropItems)
    {
        dropItems.ForEach(x => CreatePrefab(CoverItemType.ラックソウル, x));
    }

    /// <summary>
    /// 個別アイテムのPrefab生成
    /// </summary>
    /// <param name="coverItemType"></param>
    /// <param name="dropItem"></param>
    /// <param name="isAllOpened"></param>
    private void CreatePrefab(CoverItemType coverItemType, QuestRewardItemDto dropItem, bool isAllOpened = false)
    {
        var obj = Instantiate(DropItemPrefab, Vector3.zero, Quaternion.identity);
        var prefabController = obj.GetComponent<QuestResultDropItemPrefabController>();

        obj.transform.SetParent(DropItemPanel.transform, false);

        Sprite sprite = null;
        // Characters skip the sprite lookup and go on with a null sprite.
        if (dropItem.EquipCategory != EquipCategory.キャラクター)
        {
            SingletonMonoBehaviour<QuestResultManager>.Instance.TryGetSprite(dropItem.EquipCategory, dropItem.ItemId, out sprite);
        }

        // Unlike the rare-drop tile, this passes QuestResultManager as the fourth argument and
        // false as the fifth.
        prefabController.SetData(coverItemType, dropItem, sprite, SingletonMonoBehaviour<QuestResultManager>.Instance, false, isAllOpened);

        PrefabControllers.Add(prefabController);
    }

    /*
     * 通常報酬とレア報酬で表示ズレがあるので
     * 処理終了の遅い方を基準として演出を終了させる
     */
    /// <summary>
    /// アイテムを回す
    /// </summary>
    public IEnumerator OnDropItemReverse()
    {
        // These LINQ queries are lazy. OnReverseAnimation is called, and PrefabControllers is
        // read, only when each sequence is enumerated after its wait.
        var reverseNormalCoroutines = from x in PrefabControllers
                                      where x.IsAllOpened == true
                                      select x.OnReverseAnimation();
        yield return new WaitForSeconds(0.6f);
        // Opened items start 0.6 s in and are not waited on. Closed items follow at 1.4 s (0.6 +
        // 0.8) and are yielded on, so the closed group decides when this coroutine ends.
        reverseNormalCoroutines.ForEach(controller => StartCoroutine(controller));

        var reverseRareCoroutines = from x in PrefabControllers
                                    where x.IsAllOpened == false
                                    select x.OnReverseAnimation();
        yield return new WaitForSeconds(0.8f);
        yield return this.StartCoroutineContinue(reverseRareCoroutines);
    }
}
