using System;
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.Login;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Home
{
	/// <summary>
	/// /Home/Index APIの返り値
	/// </summary>
	public class HomeDto : IApiResultDto
	{
		/// <summary>
		/// お知らせ未読数
		/// </summary>
		public int NewsCount { get; set; }

		/// <summary>
		/// プレゼント数
		/// </summary>
		public int PresentCount { get; set; }

		/// <summary>
		/// フレンド申請
		/// </summary>
		public bool HasFriendApply { get; set; }

		/// <summary>
		/// トークルーム未読
		/// </summary>
		public bool HasTalkUnRead { get; set; }

		/// <summary>
		/// フレンドのタイムライン新着コメント
		/// </summary>
		public bool HasTimelineNewComment { get; set; }

		/// <summary>
		/// チームのタイムライン新着コメント
		/// </summary>
		public bool HasTeamTimelineNewComment { get; set; }

		/// <summary>
		/// フレンドに追加された
		/// </summary>
		public bool HasNewFriend { get; set; }

		/// <summary>
		/// フレンドUid一覧
		/// </summary>
		public int[] FriendUids { get; set; }

		/// <summary>
		/// ホームのバトル進行度のお知らせ
		/// </summary>
		public HomeBattleNoticeDto HomeBattleNotice { get; set; }

		/// <summary>
		/// ログインボーナス確認画面用DTO
		/// </summary>
		public LoginBonusDto UserLoginBonusDto { get; set; }

		/// <summary>
		/// 自分がハイスコア貢献した際の、ガチャポイント増加量
		/// </summary>
		public GachaPointByQuestDto GachaPointByQuest { get; set; }

		/// <summary>
		/// ゲーム内で制御できる設定
		/// </summary>
		public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

		/// <summary>
		/// Store link sent to the client; printed as a token and skipped when null.
		/// </summary>
		public string StoreUrl { get; set; }

		/// <summary>
		/// 行動力
		/// </summary>
		public int ActionPoint { get; set; }

		/// <summary>
		/// 最後に行動力回復した時刻
		/// </summary>
		public DateTime ActionPointLastHealTime { get; set; }

		/// <summary>
		/// セール品店舗がオープンしているか
		/// </summary>
		public bool IsOpenSaleShop { get; set; }

		/// <summary>
		/// クエストチケット交換がオープンしているか
		/// </summary>
		public bool IsOpenQuestTicketShop { get; set; }

		/// <summary>
		/// キャラクター交換がオープンしているか
		/// </summary>
		public bool IsOpenCharacterExchange { get; set; }

		/// <summary>
		/// 融合確率アップがオープンしているか
		/// </summary>
		public bool IsFusionProbabilityUp { get; set; }

		/// <summary>
		/// プラス確率アップがオープンしているか
		/// </summary>
		public bool IsPlusProbabilityUp { get; set; }

		/// <summary>
		/// 誘導バナーがオープンしているか
		/// </summary>
		public bool IsOpenInductionBanner { get; set; }

		/// <summary>
		/// 離脱復帰ログインボーナス受取可否
		/// </summary>
		public bool IsComebackLoginBonus { get; set; }

		/// <summary>
		/// お知らせ
		/// </summary>
		public EventNoticeDto EventNotice { get; set; }

		/// <summary>
		/// GvG通知
		/// </summary>
		public HomeGvGNoticeDto HomeGvGNotice { get; set; }

		/// <summary>
		/// Nested DTOs print through their own ToString, so their tokens appear inline; null
		/// children are dropped.
		/// </summary>
		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		/// <summary>
		/// Token order is fixed by this list, with the friend ids always last.
		/// </summary>
		public object[] TokenProperties()
		{
			var list = new List<object>
			{
				NewsCount,
				PresentCount,
				HasFriendApply,
				HasTalkUnRead,
				HasTimelineNewComment,
				HasNewFriend,
				HomeBattleNotice,
				UserLoginBonusDto,
				GachaPointByQuest,
				FlexibleAppSettingsItem,
				StoreUrl,
				ActionPoint,
				ActionPointLastHealTime.Ticks,
				IsOpenSaleShop,
				IsOpenQuestTicketShop,
				IsOpenCharacterExchange,
				IsFusionProbabilityUp,
				IsPlusProbabilityUp,
				IsOpenInductionBanner,
				HomeGvGNotice,
			};
			// A null or empty friend list adds no tokens.
			if (FriendUids != null && FriendUids.Any())
			{
				// Friend uids are sorted ascending so the same set always yields the same trailing
				// tokens.
				list.AddRange(FriendUids.OrderBy(x => x).Cast<object>().ToArray());
			}
			return list.ToArray();
		}
	}

    public class QuestDto
    {
        public string Notice { get; set; }
    }

    /// <summary>
    /// Home-screen raid notice state; the deck may be null.
    /// </summary>
    public class RaidDto
    {
        public bool IsOpen { get; set; }
        public bool IsNotice { get; set; }
        public UserDeckDto UseRaidBattleDeck { get; set; }
    }
}
