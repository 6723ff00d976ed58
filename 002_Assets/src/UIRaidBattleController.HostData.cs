/*
 * Fills the in-battle raid panel from MineRaidBattle: host name, member count against the area's
 * limit, quest name, remaining time, enemy HP and the outcome label. The boss icon then loads from
 * an asset bundle. The panel has no previous or next panel, so both navigation properties throw.
 */
using System;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;
using UniRx;

public partial class UIRaidBattleController
{
    /// <summary>
    /// 戦闘中のレイドは行き止まりのパネルで、次へも戻るも無い
    /// </summary>
    public override UIAbstractRaidModeController NextController
    {
        // Any attempt to move forward or back from this panel fails at once with
        // NotSupportedException.
        get { throw new NotSupportedException(); }
    }

    public override UIAbstractRaidModeController PreviousController
    {
        get { throw new NotSupportedException(); }
    }

    /// <summary>
    /// ホスト、参加人数、クエスト、残り時間、敵のHPとボスを表示する
    /// </summary>
    private void SetHostData()
    {
        var master = MineRaidBattle.RaidMasterDto;
        // If the host is no longer among the members, the label shows an empty name instead of
        // failing.
        var host = MineRaidBattle.BattleMemberDtos.FirstOrDefault(x => x.JoinUid == MineRaidBattle.HostUid);
        UserNameLabel.text = string.Format("ホスト：<color=white>{0}</color>", host == null ? string.Empty : host.NickName);
        // The limit is looked up by casting the master's AreaId to RaidQuestAreas. An area missing
        // from RaidMemberCounts throws.
        JoinCountLabel.text = string.Format("参加：<color=white>{0}</color>/{1}",
            MineRaidBattle.BattleMemberDtos.Length,
            SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidMemberCounts[(BattleConstBase.RaidQuestAreas)master.AreaId]);
        QuestNameLabel.text = master.Name;

        // Time is measured against the NtpDateTime clock, not the device clock. For example, 125
        // seconds left shows as 02：05.
        var timeSpan = MineRaidBattle.TimeLimit - SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
        // Zero or negative time shows 00：00, so the label never shows a negative count.
        TimeLimitLabel.text = timeSpan > TimeSpan.Zero
            ? string.Format("残り <color=white>{0:00}：{1:00}</color>", timeSpan.Minutes, timeSpan.Seconds)
            : "残り <color=white>00：00</color>";

        EnemyHpSlider.maxValue = MineRaidBattle.MaxEnemyHp;
        EnemyHpSlider.value = MineRaidBattle.CurrentEnemyHp;

        // A clear is checked before a retire. The label is empty while the battle is still going.
        ResultLabel.text = IsClear ? "攻略成功" : IsRetire ? "攻略失敗" : string.Empty;

        CharacterAssetBundle.GetIconObservable(master.RaidBossId, out _assetBundleStruct)
            .Subscribe(sprite =>
            {
                // Checking BossImage skips the assignment when the image was destroyed before the
                // icon finished loading.
                if (BossImage) BossImage.sprite = sprite;
            }, ex => { });
    }
}
