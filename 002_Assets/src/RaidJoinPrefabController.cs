/*
 * Renders one joinable room entry for either a raid battle or a GvG first-round battle. Both
 * SetData variants fill the host name, join count, quest name, ticket cost, enemy HP, remaining
 * time and level image through shared private helpers, then register a button handler. The raid
 * version allows joining only when the user is not already a member, and routes to friend
 * selection. The GvG version refuses when the user already has a first-round battle; otherwise it
 * stores the battle on UIGvGFirstRoundManager and advances to its main controller. SetLevelImage
 * also disables the button when tickets fall short.
 */
using System;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.Raid;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 部屋一覧Prefab
/// </summary>
public partial class RaidJoinPrefabController : MonoBehaviour
{
	/// <summary>
	/// Indexed by AreaId - 1, so area ids 1 to 4 map to the four sprites.
	/// </summary>
	public Sprite[] LevelSpriteList = new Sprite[4];
	public Text AlertText;
	public Button CurrentButton;
	public Image BossImage;
	public Image LevelImage;
	public Text NameLabel;
	public Text JoinLabel;
	public Text QuestLabel;
	public Text TicketLabel;

	public Slider EnemyHpSlider;
	public Text EnemyTimeLabel;

	private AssetBundleStruct _assetBundleStruct;

	private IDisposable _disposable;

	private string ConfirmMessage { get {
		return string.Join(Environment.NewLine,new string[]{
			"継続中のバトルがあるため、",
			"乱入できません。",
			string.Empty,
			"一部バトルを終了してからおこしください。",
		});
	} }

	/// <summary>
	/// レイド戦用のSetData
	/// </summary>
	public void SetData(UserRaidBattleDto dto)
	{
		var raidMaster = dto.RaidMasterDto;
		SetBossCharacterIconImage(raidMaster.RaidBossId);
		//ホストの名前を取得
		var hostMemberDto = dto.BattleMemberDtos.FirstOrDefault(x => x.JoinUid == dto.HostUid);
		// An empty name is shown when the host is not among the members.
		var hostUserName = hostMemberDto == null ? string.Empty : hostMemberDto.NickName;
		NameLabel.text = string.Format("ホスト：<color=white>{0}</color>", hostUserName);
		//ロードに必要な情報をセット
		SetQuestNameAndJoinCount(dto.BattleMemberDtos.Count(), SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidMemberCounts[(Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidQuestAreas)raidMaster.AreaId], raidMaster.Name);
		var ticketMaster = SingletonMonoBehaviour<UIRaidModeManager>.Instance.UserTicketList.FirstOrDefault(x => x.QuestTicketMaster.Id == raidMaster.QuestTicketId);
		//必要なチケット枚数は最小
		var usedTicketCount = raidMaster.QuestTicketNum / 2;
		SetTicketLabel(ticketMaster.QuestTicketMaster.Name, usedTicketCount);

		SetEnemyTimeLimitAndHitPoint(dto.MaxEnemyHp, dto.CurrentEnemyHp, dto.TimeLimit);
		SetLevelImage(LevelSpriteList[raidMaster.AreaId - 1], ticketMaster.ItemCount , raidMaster.QuestTicketNum,false);
		CurrentButton.OnClickResistOverlapAction(() =>
		{
			//自分が既にこのバトルに参加しているかをチェック
			if (dto.BattleMemberDtos.All(x => x.JoinUid != SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid))
			{  
				//フレンドとして画面遷移
				SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnClickFriendSelect(dto);
			}
			else
			{
				NoticeManager.Instance.CreateNoticeShort("乱入不可", ConfirmMessage, "OK");
			}
			
		});
	}

	/// <summary>
	/// GvG用のSetData
	/// </summary>
	public void SetGvGJoinData(UserGvGFirstBattleDto dto)
	{
		var questMaster = dto.GvGQuestMasterDto;
		SetBossCharacterIconImage(questMaster.BossCharacterId);
		//ホストの名前を取得
		var hostMemberDto = dto.BattleMemberDtos.FirstOrDefault(x => x.JoinUid == dto.HostUid);
		var hostUserName = hostMemberDto == null ? string.Empty : hostMemberDto.NickName;
		NameLabel.text = string.Format("ホスト：<color=white>{0}</color>", hostUserName);
		// GvG rooms use a fixed cap of 5 members.
		SetQuestNameAndJoinCount(dto.BattleMemberDtos.Count(), 5, questMaster.Name);
		var ticketDto = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.CurrentTicketDto;
		//必要なチケット枚数は半分
		var usedTicketCount = questMaster.QuestTicketCount / 2;
		SetTicketLabel(ticketDto.QuestTicketMaster.Name, usedTicketCount);

		SetEnemyTimeLimitAndHitPoint(dto.MaxEnemyHp, dto.CurrentEnemyHp, dto.TimeLimit);
		SetLevelImage(LevelSpriteList[questMaster.AreaId - 1], ticketDto.ItemCount, questMaster.QuestTicketCount, true);
		CurrentButton.OnClickResistOverlapAction(() =>
		{
			//自分が既にバトル中かをチェック
			var myGvGDto = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.TeamGvGDto.UserGvGDtos
				.First(x => x.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.Uid);
			if (myGvGDto.FirstBattleId.HasValue)
			{
				NoticeManager.Instance.CreateNoticeShort("乱入不可", ConfirmMessage, "OK");
				return;
			}

			// Clears any selected quest master and sets the chosen battle before switching panels
			// to MainController.
			SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.SelectedMasterDto = null;
			SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.CurrentBattleDto = dto;
			SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnGoNextPanel(SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController);
		});
	}

	private void SetQuestNameAndJoinCount(int joinCount, int maxJoinCount, string questName)
	{
										JoinLabel.text = string.Format("参加：<color=white>{0}</color>/{1}",joinCount, maxJoinCount);
		QuestLabel.text = questName;
	}

	/// <summary>
	/// チケット描写位置
	/// </summary>
	private void SetTicketLabel(string ticketName,int usedCount)
	{
		TicketLabel.text = string.Format("消費：<color=white>{0} x{1}</color>",ticketName, usedCount);
	}

	/// <summary>
	/// 敵時間制限設定
	/// </summary>
	private void SetEnemyTimeLimitAndHitPoint(int maxEnemyHp, int currentEnemyHp, DateTime timeLimit)
	{
		//HP
		EnemyHpSlider.maxValue = maxEnemyHp;
		EnemyHpSlider.value = currentEnemyHp;
		//Time Limit
		var timeSpan = timeLimit - SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
		// Only the minutes and seconds components are shown, so 1 hour 5 minutes 30 seconds reads
		// 05：30.
		EnemyTimeLabel.text = string.Format("残り <color=white>{0:00}：{1:00}</color>", timeSpan.Minutes, timeSpan.Seconds);
	}


	/// <summary>
	/// レベルイメージ用のSetData
	/// </summary>
	private void SetLevelImage(Sprite sprite,int curentCount,int needCount,bool isGvG)
	{
		// The entry locks when the held count is below half the full cost, using integer division.
		// Needing 6 and holding 2 gives 2 < 3, so the button is disabled and the image is grayed.
		var isLock = curentCount < (needCount / 2);
		CurrentButton.interactable = !isLock;
		LevelImage.enabled = true;
		LevelImage.sprite = sprite;
		LevelImage.color = isLock ? Color.gray : Color.white;
		// The alert's parent object is toggled, so the whole alert panel shows only while locked.
		AlertText.transform.parent.gameObject.SetActive(isLock);
		if(isGvG){
			AlertText.text = string.Format("聖域の証が{0}足りません", Environment.NewLine);
		}else{
			AlertText.text = string.Format("勇気の証が{0}足りません", Environment.NewLine);
		}
	}

	public void PrefabDestroy()
	{
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		// キャッシュから削除
		AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false, false);
	}
}
