/*
 * Fills one raid ranking row with rank and name, points, list position and the leader's icon. If
 * the loader does not have the icon yet, BattleManager is given a download plus a look-up again
 * after 0.3 s.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Raid;
using UnityEngine;
using UnityEngine.UI;

public class UIRankingPrefabController : MonoBehaviour
{
    public Image CharacterIcon;
    public Text UserLabel;
    public Text TotalAtkLabel;
    public Text RankingLabel;

    public void SetData(RaidAttackPointRankingDto data, int ranking)
    {
        // The rank comes from the data, while the position label uses the ranking argument, which
        // the list view sets from sorted order.
        UserLabel.text = string.Format("RANK <color=white>{0}  {1}</color>", data.Rank, data.NickName);
        TotalAtkLabel.text = string.Format("ポイント：<color=white>{0}</color>", data.TotalAttackPoint);
        RankingLabel.text = string.Format("順位：<color=white>{0} 位</color>", ranking);

        var characterId = data.LeaderCharacter.CharacterMasterDto.Id;
        Sprite iconSp;
        if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(characterId, out iconSp))
        {
            // The download and the delayed second look-up run through BattleManager, so they
            // continue after this method returns.
            SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutineContinue(
                new IEnumerator[]
                {
                    SingletonMonoBehaviour<CharacterLoader>.Instance.DownLoadSpriteIcon(CharacterAssetBundle.GetBattleIconAssetBundlePath(characterId)),
                    this.WaitCoroutine(BattleYielders.WaitForSeconds(0.3f), () =>
                    {
                        if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(characterId, out iconSp)) { }
                    })
                },
                null);
        }

        // With no sprite available, the icon image is left as it was.
        if (iconSp == null) return;

        CharacterIcon.sprite = iconSp;
        CharacterIcon.enabled = true;
    }
}
