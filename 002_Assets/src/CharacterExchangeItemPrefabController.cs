/*
 * Shows one character-exchange entry: an item icon, its name, count, selection condition and the
 * luck needed, and it wires the button to open the character list for that entry. Set is a
 * coroutine that waits until Start has created the item icon, so it only does its work when run
 * with StartCoroutine.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Party;
using UnityEngine;
using UnityEngine.UI;

/**
 * キャラ交換アイテム表示制御クラス
 */
public class CharacterExchangeItemPrefabController : MonoBehaviour
{
    public Button Button;

    public Transform ItemPrefabParent;
    public GameObject ItemPrefab;
    private ItemPrefabController _itemPrefabController;

    public Text ItemNameText;
    public Text ItemCountText;
    public Text ConditionText;
    public Text NeedLuckText;

    private void Start()
    {
        // アイテム設定
        var itemObject = Instantiate(ItemPrefab);
        itemObject.transform.SetParent(ItemPrefabParent, false);
        _itemPrefabController = itemObject.GetComponent<ItemPrefabController>();
    }

    public IEnumerator Set(CharacterExchangeDetailDto data)
    {
        // ItemPrefabControllerの設定完了を待つ
        while (_itemPrefabController == null)
        {
            // Waits a frame at a time until Start has assigned the item controller.
            yield return null;
        }
        AssetBundleStruct assetBundleStruct;
        _itemPrefabController.Set(
            category: data.EquipCategory,
            itemId: data.EquipId,
            assetBundleStruct: out assetBundleStruct);

        // アイテム名
        ItemNameText.text = data.Name;

        // アイテム個数
        ItemCountText.text = string.Format("{0}個", data.ItemCount);

        // 条件
        ConditionText.text = string.Format("★{0}以上{1}体以内で", data.CanSelectNeedRarity, data.CanSelectCount);

        // 解放必要運値
        NeedLuckText.text = data.NeedLuck.ToString();

        // 押下時
        Button.OnClickResistOverlapAction(() =>
        {
            // On click, this entry's detail id, needed luck, minimum rarity and selection count go
            // to the singleton CharacterExchangeManager, which switches to its character list.
            SingletonMonoBehaviour<CharacterExchangeManager>.Instance
                .SwitchToCharacterList(
                    detailId: data.DetailId,
                    needLuck: data.NeedLuck,
                    canSelectNeedRarity: data.CanSelectNeedRarity,
                    canSelectCount: data.CanSelectCount
                );
        }, 2f);
    }
}
