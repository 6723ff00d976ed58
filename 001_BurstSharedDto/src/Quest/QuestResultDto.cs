/*
 * Holds the result of finishing a quest and renders it in two ways. ToString builds one
 * space-separated log line, and TokenProperties returns an ordered object array used to build a
 * response-check token. Both methods flatten each collection into a string in the same way. They
 * sort elements by fixed keys, so the output does not depend on insertion or array order, and they
 * turn a null collection into an empty string. The two differ in which properties they include and
 * in the per-element tags that ToString adds.
 */
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.Friend;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Quest
{
	/// <summary>クエスト終了結果を表すクラスです。</summary>
	public class QuestResultDto : IApiResultDto
	{
		#region プロパティ

		/// <summary>戦闘IDを取得または設定します。</summary>
		public long BattleId { get; set; }

		/// <summary>マルチプレイクエストかどうか を取得または設定します。</summary>
		public bool IsMultiQuest { get; set; }

		/// <summary>ホストかどうかを取得または設定します。</summary>
		public bool IsHost { get; set; }

		/// <summary>チュートリアルかどうかを取得または設定します。</summary>
		public bool IsTutorial { get; set; }

		/// <summary>クエストタイプを取得または設定します。</summary>
		public QuestType QuestType { get; set; }

		/// <summary>クエストマスタを取得または設定します。</summary>
		public QuestMasterDto QuestMaster { get; set; }

		/// <summary>ユーザーのクエスト情報を取得または設定します。</summary>
		public UserQuestDto UserQuest { get; set; }

		/// <summary>レイドクエスト通知メッセージを取得または設定します。</summary>
		public string NoticeRaidMessage { get; set; }

		/// <summary>ストーリーブック獲得メッセージを取得または設定します。</summary>
		public string NoticeStoryBookTitle { get; set; }

		/// <summary>新規ガチャ通知有無 を取得または設定します。</summary>
		public bool IsNoticeNewGacha { get; set; }

		/// <summary>初回クリア報酬を取得または設定します。</summary>
		public Dictionary<int, ItemDto> FirstMeetingRewards { get; set; }

		/// <summary>クエスト終了前のユーザー経験値を取得または設定します。</summary>
		public ExpDto BeforeExp { get; set; }

		/// <summary>クエスト終了後のユーザー経験値を取得または設定します。</summary>
		public ExpDto AfterExp { get; set; }

		/// <summary>BaseRewardItem を取得または設定します。</summary>
		public ItemDto[] BaseRewardItems { get; set; }

		/// <summary>
		/// ErrorCode is emitted as its integer value in both ToString and the token array, not as
		/// its enum name.
		/// </summary>
		public BattleApiErrorCode ErrorCode { get; set; }

		/// <summary>
		/// ErrorMessage appears in ToString but is not one of the token properties, so changing its
		/// text leaves the token inputs unchanged.
		/// </summary>
		public string ErrorMessage { get; set; }

		/// <summary>NormalSoulItems を取得または設定します。</summary>
		public List<QuestRewardItemDto> NormalSoulItems { get; set; }

		/// <summary>NormalTreasureItems を取得または設定します。</summary>
		public List<QuestRewardItemDto> NormalTreasureItems { get; set; }

		/// <summary>NoContinueItem を取得または設定します。</summary>
		public ItemDto NoContinueItem { get; set; }

		/// <summary>クエストリザルト情報 ユーザ配列を取得または設定します。</summary>
		public UserQuestResultDto[] UserQuestResults { get; set; }

		/// <summary>サポートユーザ情報を取得または設定します。</summary>
		public FriendUserDto HelperUser { get; set; }

		/// <summary>デッキ位置ごとのダメージ合計データを取得または設定します。</summary>
		public Dictionary<DeckPosition, DamagePointSummaryDto> DamagePointSummaries { get; set; }

		/// <summary>オートソートで売却した武具の情報を取得または設定します。</summary>
		public AutoSellResultDto AutoSellResult { get; set; }

		/// <summary>ユーザー情報を取得または設定します。</summary>
		public UserInfoDto UserInfo { get; set; }

		/// <summary>キャラクタ武器情報一覧を取得または設定します。</summary>
		public UserEquipCharacterDto[] UserEquipCharacters { get; set; }

		/// <summary>動的アプリ設定を取得または設定します。</summary>
		public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

		/// <summary>レビューペーン表示有無を取得または設定します。</summary>
		public bool ShouldRecommendReview { get; set; }

		/// <summary>
		/// Neither ToString nor TokenProperties reads this dictionary, and ShouldRecommendReview is
		/// likewise left out of both, so neither value affects the log line or the token inputs.
		/// </summary>
		public Dictionary<int, FriendMultiBonusResultDto> FriendMultiBonusResults { get; set; }

		#endregion

		#region IApiResultDto インターフェースの実装

		/// <summary>整形された文字列表現を得ます。</summary>
		public override string ToString()
		{
			// Pairs are sorted by key and written as key-value, so keys 3 and 1 print as "1-<item>
			// 3-<item>". Each value must be non-null because ToString is called on it.
			string str_FirstMeetingRewards = FirstMeetingRewards == null ? string.Empty : string.Join(" ", FirstMeetingRewards.OrderBy(x => x.Key).Select(x => x.Key + "-" + x.Value.ToString()).ToArray());
			// Items sort by Uid, then EquipCategory, then ItemId. For example, two items sharing
			// Uid 7 and the same category are ordered by ItemId, so equal sets print identically
			// whatever their array order.
			string str_BaseRewardItems = BaseRewardItems == null ? string.Empty : string.Join(" ", BaseRewardItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[BaseRewardItems] " + x.ToString()).ToArray());
			// The soul and treasure lists use the same three-key ordering, with a section tag
			// before each element so entries from different lists can be told apart in the log.
			string str_NormalSoulItems = NormalSoulItems == null ? string.Empty : string.Join(" ", NormalSoulItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[NormalSoulItems] " + x.ToString()).ToArray());
			string str_NormalTreasureItems = NormalTreasureItems == null ? string.Empty : string.Join(" ", NormalTreasureItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[NormalTreasureItems] " + x.ToString()).ToArray());
			// Results are ordered by their user's Uid, which requires every entry to have a
			// non-null UserDto.
			string str_UserQuestResults = UserQuestResults == null ? string.Empty : string.Join(" ", UserQuestResults.OrderBy(x => x.UserDto.Uid).Select(x => "[UserQuestResults] " + x.ToString()).ToArray());
			// Keys are printed as integers, for example "1-<summary>", to match the token format.
			string str_DamagePointSummaries = DamagePointSummaries == null ? string.Empty : string.Join(" ", DamagePointSummaries.OrderBy(x => x.Key).Select(x => ((int)x.Key) + "-" + x.Value.ToString()).ToArray());
			// Characters are ordered by Id, so the same set prints the same way regardless of
			// array order.
			string str_UserEquipCharacters = UserEquipCharacters == null ? string.Empty : string.Join(" ", UserEquipCharacters.OrderBy(x => x.Id).Select(x => "[UserEquipCharacters] " + x.ToString()).ToArray());

			// Joining with spaces keeps the whole dump on one line between the Start and End
			// markers. Null scalar properties show as empty text because string.Format writes null
			// arguments as empty.
			return string.Join(" ", new string[] {
				"########### QuestResultDto Start ###########",
				string.Format("BattleId:{0}", BattleId),
				string.Format("IsMultiQuest:{0}", IsMultiQuest),
				string.Format("IsHost:{0}", IsHost),
				string.Format("IsTutorial:{0}", IsTutorial),
				string.Format("QuestType:{0}", (int)QuestType),
				string.Format("QuestMaster:{0}", QuestMaster),
				string.Format("UserQuest:{0}", UserQuest),
				string.Format("NoticeRaidMessage:{0}", NoticeRaidMessage),
				string.Format("NoticeStoryBookTitle:{0}", NoticeStoryBookTitle),
				string.Format("IsNoticeNewGacha:{0}", IsNoticeNewGacha),
				string.Format("FirstMeetingRewards:{0}", str_FirstMeetingRewards),
				string.Format("BeforeExp:{0}", BeforeExp),
				string.Format("AfterExp:{0}", AfterExp),
				string.Format("AfterExp:{0}", " " + str_BaseRewardItems),
				string.Format("ErrorCode:{0}", (int)ErrorCode),
				string.Format("ErrorMessage:{0}", ErrorMessage),
				string.Format("NormalSoulItems:{0}", str_NormalSoulItems),
				string.Format("NormalTreasureItems:{0}", str_NormalTreasureItems),
				string.Format("UserQuestResults:{0}", str_UserQuestResults),
				string.Format("HelperUser:{0}", HelperUser),
				string.Format("DamagePointSummaries:{0}", str_DamagePointSummaries),
				string.Format("AutoSellResult:{0}", AutoSellResult),
				string.Format("UserInfo:{0}", UserInfo),
				string.Format("UserEquipCharacters:{0}", str_UserEquipCharacters),
				string.Format("FlexibleAppSettingsItem:{0}", FlexibleAppSettingsItem),
				"########### QuestResultDto End ###########",
			});
		}

		/// <summary>応答確認用のトークンを生成するためのオブジェクト群を得ます。</summary>
		public object[] TokenProperties()
		{
			// This flattening repeats ToString's orderings but drops the bracketed tags, so each
			// token string is the bare element ToString outputs joined by spaces. The orderings
			// here and in ToString must be kept in step.
			string str_FirstMeetingRewards = FirstMeetingRewards == null ? string.Empty : string.Join(" ", FirstMeetingRewards.OrderBy(x => x.Key).Select(x => x.Key + "-" + x.Value.ToString()).ToArray());
			string str_BaseRewardItems = BaseRewardItems == null ? string.Empty : string.Join(" ", BaseRewardItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => x.ToString()).ToArray());
			string str_NormalSoulItems = NormalSoulItems == null ? string.Empty : string.Join(" ", NormalSoulItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => x.ToString()).ToArray());
			string str_NormalTreasureItems = NormalTreasureItems == null ? string.Empty : string.Join(" ", NormalTreasureItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => x.ToString()).ToArray());
			// This uses the same Uid ordering as ToString, and a null UserDto in any entry throws
			// here as well.
			string str_UserQuestResults = UserQuestResults == null ? string.Empty : string.Join(" ", UserQuestResults.OrderBy(x => x.UserDto.Uid).Select(x => x.ToString()).ToArray());
			// Keys are ordered by their enum value before being cast to int, so the sequence is
			// stable for a given set of deck positions.
			string str_DamagePointSummaries = DamagePointSummaries == null ? string.Empty : string.Join(" ", DamagePointSummaries.OrderBy(x => x.Key).Select(x => ((int)x.Key) + "-" + x.Value.ToString()).ToArray());
			string str_UserEquipCharacters = UserEquipCharacters == null ? string.Empty : string.Join(" ", UserEquipCharacters.OrderBy(x => x.Id).Select(x => x.ToString()).ToArray());

			// Position in this array is part of the token contract: reordering, adding or removing
			// entries changes the token inputs. QuestType and ErrorCode are cast to int so their
			// numeric values are used, and ErrorMessage and AutoSellResult are included only in
			// ToString, not here.
			return new object[] {
				BattleId, 
				IsMultiQuest, 
				IsHost, 
				IsTutorial, 
				(int)QuestType, 
				QuestMaster, 
				UserQuest, 
				NoticeRaidMessage, 
				NoticeStoryBookTitle, 
				IsNoticeNewGacha, 
				str_FirstMeetingRewards, 
				BeforeExp, 
				AfterExp, 
				str_BaseRewardItems, 
				(int)ErrorCode, 
				str_NormalSoulItems, 
				str_NormalTreasureItems, 
				str_UserQuestResults, 
				HelperUser, 
				str_DamagePointSummaries, 
				UserInfo, 
				str_UserEquipCharacters, 
				FlexibleAppSettingsItem, 
			};
		}

		#endregion
	}
}
