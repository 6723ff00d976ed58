using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Assets.Scripts.Tutorial;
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

    public EquipCategory EquipCategory { get; private set; }

    public CharacterIconController CharacterIconController { get; set; }

    private CoverItemIconController CoverItemIconController { get; set; }

    public bool IsOpened { get; private set; }

    public bool IsAllOpened { get; private set; }

    private QuestRewardItemDto CurrentItemDto { get; set; }

    private CoverItemType currentItemType { get; set; }

    private AssetBundleStruct _assetBundleStruct;

    public IEnumerator OnReverseAnimation()
    {
        // Once everything has been revealed, the flip is started without waiting and no
        // new-character presentation is shown again.
        if (IsAllOpened)
        {
            StartCoroutine(EquipCategory == EquipCategory.キャラクター
                ? CoverItemIconController.OnReverseAnimation(CharacterIconController.gameObject, transform)
                : CoverItemIconController.OnReverseAnimation(DropItemImage.gameObject, transform));
            yield break;
        }
        
        if (EquipCategory == EquipCategory.キャラクター)
        {
           
            // Only a newly obtained character gets the full-screen presentation, and the flip
            // waits until that effect object hides itself.
            if (CurrentItemDto.IsNew)
            {
                // Both the quest and raid result managers are checked, so this works on either
                // result screen; if neither exists, the flip runs straight away.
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

            yield return StartCoroutine(CoverItemIconController.OnReverseAnimation(CharacterIconController.gameObject, transform));
        }
        else
        {
            yield return StartCoroutine(CoverItemIconController.OnReverseAnimation(DropItemImage.gameObject, transform));
        }

    }

    void OnDestroy()
    {
        // Nothing is unloaded when no bundle path was ever recorded.
        if (!string.IsNullOrEmpty(_assetBundleStruct.AssetBundlePath)) {
            AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
        }
    }
}
