/*
 * Shows one dropped reward on the result screen as a covered card that is later flipped to reveal
 * it. SetData must run first: it records the reward and places a cover instance under
 * SelfRectTransform. It also places either a character icon or the item sprite there, and shows
 * the item or the cover depending on whether the card starts open. OnReverseAnimation then reveals
 * the card through the cover's own flip coroutine. When a character is new, it first plays the
 * new-character effect of whichever result manager singleton exists. The DTO, kind and flags
 * stored by SetData are the state that coroutine reads.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class QuestResultDropItemPrefabController : MonoBehaviour
{
    public GameObject RewardIconPrefab;
    public Image DropItemImage;
    public GameObject CharacterIconPrefab;
    public Transform SelfRectTransform;
    public GameObject LoadingImages;
    public Text DropItemCount;

    /// <summary>
    /// Copied from the reward in SetData; it decides whether the card holds a character icon or the
    /// plain item image, both here and in OnReverseAnimation.
    /// </summary>
    public EquipCategory EquipCategory { get; private set; }

    public CharacterIconController CharacterIconController { get; set; }

    private CoverItemIconController CoverItemIconController { get; set; }

    /// <summary>
    /// True when SetData was told the card starts uncovered.
    /// </summary>
    public bool IsOpened { get; private set; }

    /// <summary>
    /// When true, OnReverseAnimation flips at once without waiting and without the new-character
    /// effect.
    /// </summary>
    public bool IsAllOpened { get; private set; }

    private QuestRewardItemDto CurrentItemDto { get; set; }

    private CoverItemType currentItemType { get; set; }

    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// Lays a cover of the given kind over the dropped item: a character icon for characters, the
    /// item's sprite otherwise. With isOpenEvent the item shows at once, uncovered. A character's
    /// detail opens on a long tap on the quest result screen.
    /// </summary>
    public void SetData(CoverItemType coverItemType, QuestRewardItemDto dropItem, Sprite texture, MonoBehaviour manager, bool isOpenEvent, bool isAllOpened)
    {
        CurrentItemDto = dropItem;
        currentItemType = coverItemType;
        EquipCategory = dropItem.EquipCategory;
        IsAllOpened = isAllOpened;
        IsOpened = isOpenEvent;
        // A count above one shows as, for example, x3; a count of one or less leaves the label
        // empty.
        DropItemCount.text = dropItem.ItemNum > 1 ? $"x{dropItem.ItemNum}" : string.Empty;
        if (LoadingImages)
        {
            LoadingImages.SetActive(false);
        }

        var cover = Instantiate(RewardIconPrefab, Vector3.zero, Quaternion.identity);
        cover.transform.SetParent(SelfRectTransform, false);
        // Turned off until its kind is set, since the cover picks its icon when enabled.
        cover.SetActive(false);
        CoverItemIconController = cover.GetComponent<CoverItemIconController>();
        CoverItemIconController.SetCoverItemType(coverItemType);

        GameObject itemObject;
        // Characters get a fresh icon instance; every other category reuses the DropItemImage
        // already in the prefab.
        if (EquipCategory == EquipCategory.キャラクター)
        {
            itemObject = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
            itemObject.transform.SetParent(SelfRectTransform, false);
            CharacterIconController = itemObject.GetComponent<CharacterIconController>();
            var questResultManager = manager as QuestResultManager;
            // The long tap is wired only when the manager is a QuestResultManager and the reward
            // carries detail data; otherwise it stays null.
            System.Action longTap = null;
            if (questResultManager != null && dropItem.DetailCharacterDto != null)
            {
                longTap = () => questResultManager.ShowCharacterDetail(questResultManager.QuestResultTotalDrop.gameObject, dropItem.DetailCharacterDto, QuestResultManager.Panel.QuestResultTotalDrop);
            }
            // Prefers the full detail data and falls back to the bare item id.
            if (dropItem.DetailCharacterDto != null)
            {
                CharacterIconController.Set(dropItem.DetailCharacterDto, false, null, longTap);
            }
            else
            {
                CharacterIconController.Set(dropItem.ItemId, false, null, longTap);
            }
            // Taps stay off until the result screen has turned every card.
            CharacterIconController.Button.enabled = isOpenEvent;
        }
        else
        {
            itemObject = DropItemImage.gameObject;
            DropItemImage.sprite = texture;
            // A null sprite hides the image so it does not render as a blank box.
            DropItemImage.enabled = texture != null;
        }

        // Exactly one of cover and item is visible: an open card shows the item, a closed one
        // shows the cover until the flip swaps them.
        cover.SetActive(!isOpenEvent);
        itemObject.SetActive(isOpenEvent);
    }

    public IEnumerator OnReverseAnimation()
    {
        // In this case the flip is started but not awaited and the coroutine ends at once, so
        // whoever runs it does not wait on this card.
        if (IsAllOpened)
        {
            StartCoroutine(EquipCategory == EquipCategory.キャラクター
                ? CoverItemIconController.OnReverseAnimation(CharacterIconController.gameObject, transform)
                : CoverItemIconController.OnReverseAnimation(DropItemImage.gameObject, transform));
            yield break;
        }
        
        if (EquipCategory == EquipCategory.キャラクター)
        {
           
            // Only a new character plays the effect before flipping; other characters flip
            // straight away.
            if (CurrentItemDto.IsNew)
            {
                // Each result manager singleton that exists gets a 0.4 s pause and then the
                // effect. The loop polls every frame until the effect's object goes inactive, so
                // the flip waits for the effect to close. If both singletons exist, both effects
                // run in turn.
                if (SingletonMonoBehaviour<QuestResultManager>.Instance)
                {
                    yield return new WaitForSeconds(0.4f);
                    SingletonMonoBehaviour<QuestResultManager>.Instance.EffectController.SetDataStartAnimation(CurrentItemDto, currentItemType);
                    while (SingletonMonoBehaviour<QuestResultManager>.Instance.EffectController.gameObject.activeSelf) yield return null;
                }
                
                if (SingletonMonoBehaviour<UIRaidResultManager>.Instance)
                {
                    yield return new WaitForSeconds(0.4f);
                    SingletonMonoBehaviour<UIRaidResultManager>.Instance.EffectController.SetDataStartAnimation(CurrentItemDto, currentItemType);

                    while (SingletonMonoBehaviour<UIRaidResultManager>.Instance.EffectController.gameObject.activeSelf) yield return null;
                }
            }

            // Awaited here, unlike the all-opened path, so this coroutine finishes only after the
            // flip does.
            yield return StartCoroutine(CoverItemIconController.OnReverseAnimation(CharacterIconController.gameObject, transform));
        }
        else
        {
            yield return StartCoroutine(CoverItemIconController.OnReverseAnimation(DropItemImage.gameObject, transform));
        }

    }

    void OnDestroy()
    {
        // Unloads only when a bundle path has been recorded for this card.
        if (!string.IsNullOrEmpty(_assetBundleStruct.AssetBundlePath)) {
            AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
        }
    }
}
