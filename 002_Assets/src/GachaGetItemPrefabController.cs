using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Gacha;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One drawn item on the gacha result: a cover that turns over to show the character icon or the
/// item's image. A new item stops the reveal to present itself.
/// </summary>
public class GachaGetItemPrefabController : MonoBehaviour
{
    public GachaMaterialPrefabController MaterialController;
    public GameObject CharacterIconPrefab;
    public Transform ItemParent;
    public Image ItemImage;
    public Text ItemNameText;

    public GachaGetItemDto Item { get; private set; }

    public CharacterIconController CharacterIconController { get; private set; }

    public bool IsOpened { get; private set; }

    public bool IsNewGet => Item != null && Item.IsNewGet;

    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// Shows the cover of the item; a character gets its icon, which opens its detail once the
    /// result lets icons be tapped.
    /// </summary>
    public IEnumerator SetData(GachaGetItemDto item, UserEquipCharacterDto userEquipCharacter = null)
    {
        Item = item;
        ItemNameText.text = item.ItemName;
        MaterialController.Set(item.EquipCategory, item.CoverItemType);

        if (item.EquipCategory == EquipCategory.キャラクター)
        {
            var obj = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
            obj.transform.SetParent(ItemParent, false);
            CharacterIconController = obj.GetComponent<CharacterIconController>();
            if (userEquipCharacter != null)
            {
                CharacterIconController.Set(userEquipCharacter, false, () => SingletonMonoBehaviour<UIGachaResultManager>.Instance.OnClickCharaIcon(userEquipCharacter));
            }
            else
            {
                CharacterIconController.Set(item.EquipId);
            }
            CharacterIconController.Button.enabled = false;
            obj.SetActive(false);
        }
        else
        {
            ItemImage.gameObject.SetActive(false);
            yield return AssetBundlePath.GetAssetBundleObservable(item.EquipCategory, item.EquipId, out _assetBundleStruct)
                .StartAsCoroutine(x =>
                {
                    if (!ItemImage) return;
                    ItemImage.sprite = x;
                    ItemImage.enabled = true;
                }, ex => { ItemImage.enabled = false; });
        }
    }

    /// <summary>
    /// Turns the cover over.
    /// </summary>
    public IEnumerator OnReverseAnimation()
    {
        IsOpened = true;
        yield return new WaitForSeconds(0.1f);
        MaterialController.gameObject.SetActive(false);
        if (CharacterIconController != null)
        {
            CharacterIconController.gameObject.SetActive(true);
        }
        else
        {
            ItemImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Turns the cover over; a new item then stops the reveal of the other icons and is presented.
    /// </summary>
    public IEnumerator Open()
    {
        yield return StartCoroutine(OnReverseAnimation());
        if (!IsNewGet) yield break;
        var manager = SingletonMonoBehaviour<UIGachaResultManager>.Instance;
        manager.EffectController.Item = Item;
        manager.Stop();
    }

    private void OnDestroy()
    {
        if (!string.IsNullOrEmpty(_assetBundleStruct.AssetBundlePath))
        {
            AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
        }
    }
}
