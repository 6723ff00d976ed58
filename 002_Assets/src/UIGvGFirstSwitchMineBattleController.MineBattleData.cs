/*
 * Fills the panel for the first-round battle this user is in, from MineBattleData and
 * MineBattleMemberData: boss icon, host name, member count, quest name, enemy HP, time left and
 * holy points.
 */
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using UniRx;

public partial class UIGvGFirstSwitchMineBattleController
{
	/// <summary>
	/// 参加中のバトルの表示：ボス、ホスト、参加人数、クエスト名、残り時間、敵のHPと自分の戦果
	/// </summary>
	private void SetMineBattleData()
	{
		var questMaster = MineBattleData.GvGQuestMasterDto;
		// The previous icon load is disposed first, so a late sprite from an earlier call cannot
		// overwrite this one; the sprite is applied only while BossImage still exists.
		if (_disposable != null)
		{
			_disposable.Dispose();
		}
		_disposable = CharacterAssetBundle.GetIconObservable(questMaster.BossCharacterId, out _assetBundleStruct)
			.Subscribe(sprite =>
			{
				if (BossImage)
				{
					BossImage.sprite = sprite;
				}
			}, ex => { });

		// If no member matches the host uid, the host name is shown empty.
		var hostMemberDto = MineBattleData.BattleMemberDtos.FirstOrDefault(x => x.JoinUid == MineBattleData.HostUid);
		UserNameLabel.text = string.Format("ホスト：<color=white>{0}</color>", hostMemberDto == null ? string.Empty : hostMemberDto.NickName);
		// A first-round battle takes up to five members, as on the join list.
		JoinCountLabel.text = string.Format("参加：<color=white>{0}</color>/{1}", MineBattleData.BattleMemberDtos.Length, 5);
		QuestNameLabel.text = questMaster.Name;

		EnemyHpSlider.maxValue = MineBattleData.MaxEnemyHp;
		EnemyHpSlider.value = MineBattleData.CurrentEnemyHp;
		var timeSpan = MineBattleData.TimeLimit - SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
		TimeLimitLabel.text = string.Format("残り <color=white>{0:00}：{1:00}</color>", timeSpan.Minutes, timeSpan.Seconds);

		ResultLabel.text = string.Format("聖戦pt：<color=white>{0}</color>", MineBattleMemberData.HolyPoint);
	}
}
