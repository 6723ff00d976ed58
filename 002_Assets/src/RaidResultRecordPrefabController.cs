/*
 * Builds one row of the raid result record. It spawns a character icon for the member's leader
 * under CharaIconArea and fills three labels with the bonus title for the record type, the
 * nickname and the reward. It then loads the reward sprite from an asset bundle chosen by equip
 * category and item id. OnDestroy unloads the bundle path recorded by that load.
 */
using Assets.Scripts.AssetBundles;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using Ionic.Zlib;
using UniRx;
using UnityEngine.UI;

public class RaidResultRecordPrefabController : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject LoadindImages;
    public UnityEngine.GameObject CharaIconArea;
    public UnityEngine.GameObject CharacterIconPrefab;
    public Image RewardImage;
    public Text Bonus1Label;
    public Text Bonus2Label;
    public Text Bonus3Label;
    private AssetBundleStruct _assetBundleStruct;

    public void SetRecordResultData(UserRaidBattleMemberDto dto, QuestRewardItemDto item, RaidRecordType type)
    {
        var clone =
            UnityEngine.Object.Instantiate(this.CharacterIconPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
        // Passing false keeps the clone's local transform, so it is placed relative to
        // CharaIconArea rather than keeping a world position.
        clone.transform.SetParent(this.CharaIconArea.transform, false);
        var characterIconPrefab = clone.GetComponent<CharacterIconController>();

        characterIconPrefab.Set(dto.LeaderCharacterDto);
        // The bonus title is looked up by record type in the result manager's RaidBonusTexts.
        Bonus1Label.text = Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidResultManager>.Instance.RaidBonusTexts[type];
        Bonus2Label.text = dto.NickName;
        // The rich-text color tag renders the item name and count in white, with a text such as
        // "報酬：" before them.
        Bonus3Label.text = $"報酬：<color=white>{item.Name} {item.ItemNum} 個</color>";

        //画像表示
        this.LoadindImages.SetActive(true);
        AssetBundlePath.GetAssetBundleObservable(item.EquipCategory, item.ItemId, out _assetBundleStruct)
            .Subscribe(x => {
                RewardImage.sprite = x;
                RewardImage.enabled = true;
                this.LoadindImages.SetActive(false);
            }, ex => {
                // On a load failure the reward image is hidden instead of showing a stale sprite.
                RewardImage.enabled = false;
            });
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
}
