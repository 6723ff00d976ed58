/*
 * Fills one arena rank reward row: rank name, reward name with its count, and the receive date
 * when one exists. A character reward gets a new icon under CharaGameObject and hides the item
 * image; any other reward loads its item sprite from an asset bundle.
 */
using System;
using Assets.Scripts.AssetBundles;
using Burst.Shared.Dto.Arena;
using UniRx;
using UnityEngine;

public partial class ArenaRankRewardPrefabController
{
    /// <summary>
    /// ランクと報酬を表示する。キャラクター報酬はアイコン（タップで clicked）、それ以外は報酬アイテムの画像
    /// </summary>
    public void SetData(ArenaRankRewardMasterDto dto, Action clicked)
    {
        ArenaRankText.text = dto.ArenaRankName;
        RewardNameText.text = string.Format("{0} ×{1}", dto.ItemName, dto.ItemCount);
        // 受け取り済みの報酬は受取日を表示する
        GetImage.SetActive(dto.GetDate.HasValue);
        // Unreceived rewards show an empty date.
        RewardGetDateText.text = dto.GetDate.HasValue ? dto.GetDate.Value.ToString("yyyy/MM/dd") : string.Empty;

        CharaGameObject.SetActive(dto.DetailCharacterDto != null);
        ItemImage.gameObject.SetActive(dto.DetailCharacterDto == null);
        if (dto.DetailCharacterDto != null)
        {
            // A new icon is instantiated on every call.
            var chara = Instantiate(CharacterIconPrefab, CharaGameObject.transform, false);
            chara.GetComponent<CharacterIconController>().Set(dto.DetailCharacterDto, false, clicked);
            return;
        }

        _assetBundleStruct = AssetBundlePath.GetItemAssetBundleStruct(dto.EquipCategory, dto.ItemId);
        // Load failures are ignored, leaving the current sprite; the subscription ends with this
        // component.
        ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(_assetBundleStruct)
            .Subscribe(sprite => ItemImage.sprite = sprite, ex => { })
            .AddTo(this);
    }
}
