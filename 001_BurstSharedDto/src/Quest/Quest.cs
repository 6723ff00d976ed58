/*
 * Holds the data exchanged for quest selection and quest results, plus the stage and progress
 * details nested inside them. QuestSelectDto and QuestResultParameter each flatten their contents
 * through TokenProperties into an object array in a fixed order, sorting arrays and dictionaries
 * first so the same data gives the same sequence regardless of incoming order. QuestSelectDto does
 * this through the ToString methods of its nested DTOs. StageMasterDto, UserStageProgressDto,
 * UserQuestDto and UserQuestMissionDto form a chain in which each renders its children sorted and
 * prefixed with a tag. Each of these ToString methods produces a single space-joined line framed
 * by start and end banners.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.Friend;
using Burst.Shared.Dto.MultiQuest;
using Burst.Shared.Dto.User;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Quest
{
    #region QuestSelect

    /// <summary>
    /// 討伐選択結果DTO
    /// </summary>
    public class QuestSelectDto : IApiResultDto
    {
        /// <summary>
        /// 表示するクエスト群
        /// </summary>
        public StageMasterDto[] StageMasterDtos { get; set; }

        /// <summary>
        /// ユーザークエスト進捗情報
        /// </summary>
        public UserStageProgressDto[] UserStageProgressDtos { get; set; }

        /// <summary>
        /// 表示するイベントステージグループ
        /// </summary>
        public EventStageMasterDto[] EventStageMasterDtos { get; set; }

        /// <summary>
        /// ユーザーイベントクエスト進捗情報（エリアでは無くステージ単位で保持しています。）
        /// </summary>
        public UserStageProgressDto[] UserEventStageProgressDtos { get; set; }

        /// <summary>
        /// クエストチケットから挑戦できるイベントクエスト
        /// </summary>
        public EventStageMasterDto[] TicketStageMasterDtos { get; set; }

        /// <summary>
        /// 装備チケット情報
        /// </summary>
        public UserEquipQuestTicketDto[] UserEquipQuestTicketDtos { get; set; }

        /// <summary>
        /// クエストフォローDTO
        /// </summary>
        public QuestHelperDto[] QuestHelperDtos { get; set; }


        /// <summary>
        /// フレキシブルアプリ設定
        /// </summary>
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        /// <summary>
        /// Each collection is collapsed into one string, so the result always has eight elements
        /// whatever is null: seven strings and then the settings object itself, which may be null.
        /// </summary>
        public object[] TokenProperties()
        {
            // A null array gives an empty string; otherwise the items are sorted by StageId,
            // rendered with their own ToString and joined with spaces, so stages 5 and 2 become
            // the text of stage 2, a space, then the text of stage 5.
            var strStageMasterDtos = this.StageMasterDtos == null? string.Empty : string.Join(" ", this.StageMasterDtos.OrderBy(x => x.StageId).Select(x => x.ToString()).ToArray());
            // Progress entries follow the same rule; each one's ToString in turn renders its
            // nested quests and missions, all sorted, so a change in any of those ToString methods
            // changes this string.
            var strUserStageProgressDtos = this.UserStageProgressDtos == null ? string.Empty : string.Join(" ", this.UserStageProgressDtos.OrderBy(x => x.StageId).Select(x => x.ToString()).ToArray());
            // Event stages, event progress and ticket stages also sort by StageId, so entries
            // arriving in any order yield the same three strings.
            var strEventStageMasterDtos = this.EventStageMasterDtos == null ? string.Empty : string.Join(" ", this.EventStageMasterDtos.OrderBy(x => x.StageId).Select(x => x.ToString()).ToArray());
            var strUserEventStageProgressDtos = this.UserEventStageProgressDtos == null ? string.Empty : string.Join(" ", this.UserEventStageProgressDtos.OrderBy(x => x.StageId).Select(x => x.ToString()).ToArray());
            var strTicketStageMasterDtos = this.TicketStageMasterDtos == null ? string.Empty : string.Join(" ", this.TicketStageMasterDtos.OrderBy(x => x.StageId).Select(x => x.ToString()).ToArray());
            // Tickets sort by their QuestTicketMaster's Category and then its Id, so every ticket
            // needs a non-null QuestTicketMaster or the sort throws.
            var strUserEquipQuestTicketDtos = this.UserEquipQuestTicketDtos == null ? string.Empty : string.Join(" ", this.UserEquipQuestTicketDtos.OrderBy(x => x.QuestTicketMaster.Category).ThenBy(x => x.QuestTicketMaster.Id).Select(x => x.ToString()).ToArray());
            // Helpers are ordered by HelperUid before rendering.
            var strQuestHelperDtos = this.QuestHelperDtos == null ? string.Empty : string.Join(" ", this.QuestHelperDtos.OrderBy(x => x.HelperUid).Select(x => x.ToString()).ToArray());

            // The order of these eight elements is fixed; reordering them changes the sequence
            // produced for the same data.
            return new object[] {
                    strStageMasterDtos,
                    strUserStageProgressDtos,
                    strEventStageMasterDtos,
                    strUserEventStageProgressDtos,
                    strTicketStageMasterDtos,
                    strUserEquipQuestTicketDtos,
                    strQuestHelperDtos,
                    this.FlexibleAppSettingsItem
                };
        }
    }

    /// <summary>
    /// クエスト結果のユーザー報酬情報
    /// </summary>
    public class UserQuestResultDto
    {
        /// <summary>
        /// 達成率報酬のプラス運加算数
        /// </summary>
        public int AddOnPlusLuck { get; set; }

        /// <summary>
        /// ユーザ情報
        /// </summary>
        public FriendUserDto UserDto { get; set; }

        /// <summary>
        /// 達成率報酬アイテムの報酬
        /// </summary>
        public QuestRewardItemDto[] LuckItems { get; set; }

        /// <summary>
        /// RARE以上、SSR未満の魂の結晶
        /// </summary>
        public QuestRewardItemDto[] RareSoulItems { get; set; }

        /// <summary>
        /// RARE以上、SSR未満の秘宝
        /// </summary>
        public QuestRewardItemDto[] RareTreasureItems { get; set; }

        /// <summary>
        /// Produces one space-joined line in which each item is tagged with its list name, so items
        /// from the three lists stay distinguishable once flattened into the same text; a null list
        /// renders as an empty value.
        /// </summary>
        public override string ToString()
        {
            // Items are sorted by Uid, then EquipCategory, then ItemId; two luck items sharing Uid
            // and EquipCategory with ItemIds 9 and 4 appear as 4 then 9.
            var luckItems = LuckItems == null
                ? string.Empty
                : string.Join(" ", LuckItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[LuckItems] " + x.ToString()).ToArray());

            var rareSoulItems = RareSoulItems == null
                ? string.Empty
                : string.Join(" ", RareSoulItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[RareSoulItems] " + x.ToString()).ToArray());

            var rareTreasureItems = RareTreasureItems == null
                ? string.Empty
                : string.Join(" ", RareTreasureItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[RareTreasureItems] " + x.ToString()).ToArray());

            // UserDto is rendered through its own ToString and prints as empty when null.
            var list = new List<string>
            {
                "########### UserQuestResultDto Start ###########",
                string.Format("AddOnPlusLuck:{0}", AddOnPlusLuck),
                string.Format("UserDto:{0}", UserDto),
                string.Format("LuckItems:{0}", luckItems),
                string.Format("RareSoulItems:{0}", rareSoulItems),
                string.Format("RareTreasureItems:{0}", rareTreasureItems),
                "########### UserQuestResultDto End ###########",
            };

            // Joined with spaces rather than newlines, so the whole result, banners included,
            // stays on one line.
            return string.Join(" ", list.ToArray());
        }
    }




    #endregion

    #region QuestResult
    /// <summary>
    /// クエスト結果を渡すパラメーター
    /// </summary>
    public class QuestResultParameter : IPostParameter
    {
        /// <summary>
        /// バトルID
        /// </summary>
        public long BattleId { get; set; }

        /// <summary>
        /// マルチクエストか否か
        /// </summary>
        public bool IsMultiQuest { get; set; }

        /// <summary>
        /// チュートリアルか否か
        /// </summary>
        public bool IsTutorial { get; set; }

        /// <summary>
        /// クエスト種類
        /// </summary>
        public QuestType QuestType { get; set; }

        /// <summary>
        /// ステージID
        /// </summary>
        public int StageId { get; set; }

        /// <summary>
        /// エリアID
        /// </summary>
        public int AreaId { get; set; }

        /// <summary>
        /// 種別ID
        /// </summary>
        public int TypeId { get; set; }

        /// <summary>
        /// イベント番号
        /// </summary>
        public int EventNo { get; set; }

        /// <summary>
        /// 戦闘回数
        /// </summary>
        public int TurnCount { get; set; }

        /// <summary>
        /// MAXコンボ数
        /// </summary>
        public int MaxComboCount { get; set; }

        /// <summary>
        /// バーストアタック最大継続回数
        /// </summary>
        public int MaxBurstAttackContinueCount { get; set; }

        /// <summary>
        /// バーストチェイン回転数
        /// </summary>
        public int MaxBurstChainRollCount { get; set; }

        /// <summary>
        /// バーストチェイン成功総数
        /// </summary>
        public int TotalBurstChainCount { get; set; }

        /// <summary>
        /// フルバーストチェイン成功総数
        /// </summary>
        public int TotalFullBurstChainCount { get; set; }

        /// <summary>
        /// パーフェクトチェイス総数
        /// </summary>
        public int TotalPerfectChaseActionCount { get; set; }

        /// <summary>
        /// チェイス総数
        /// </summary>
        public int TotalChaseActionExecutionCount { get; set; }

        /// <summary>
        /// オーラ効果適用数 キー：AuraGimmickCategory 値：適用数
        /// </summary>
        public Dictionary<BattleConstBase.AuraGimmickCategory, int> AuraEffectCount { get; set; }

        /// <summary>
        /// コンティニュー回数
        /// </summary>
        public int ContinueCount { get; set; }

        /// <summary>
        /// 取得ゴールド
        /// </summary>
        public int Gold { get; set; }

        /// <summary>
        /// 同ルームのプレイヤ情報
        /// </summary>
        public Dictionary<DeckPosition, RoomUserDto> RoomUsers { get; set; }

        /// <summary>
        /// プレイヤー所持カード情報
        /// </summary>
        public BattleResultCharacter[] Players { get; set; }

        /// <summary>
        /// 敵カード情報
        /// </summary>
        public Dictionary<int, BattleResultCharacter[]> Enemies { get; set; }

        /// <summary>
        /// マルチ討伐報酬ドロップ結果
        /// </summary>
        public QuestDropResultDto MultiQuestDrawResult { get; set; }

        /// <summary>
        /// 敵減少HPポイント
        /// </summary>
        public Dictionary<DeckPosition, int> EnemyMinusHitPoints { get; set; }

        /// <summary>
        /// 敵が復活した場合
        /// </summary>
        public Dictionary<DeckPosition, bool> EnemyRevives { get; set; }

        /// <summary>
        /// Starts with eighteen scalar values in a fixed order, then appends each optional section
        /// only when it is non-null, so a missing section shortens the array instead of leaving a
        /// gap.
        /// </summary>
        public object[] TokenProperties()
        {
            // QuestType is cast to int, so the enum contributes its numeric value rather than the
            // enum object.
            var results = new List<object>
            {
                this.BattleId, 
                this.IsMultiQuest,
                this.IsTutorial,
                (int)this.QuestType, 
                this.StageId, 
                this.AreaId, 
                this.TypeId, 
                this.EventNo, 
                this.TurnCount,
                this.MaxComboCount, 
                this.MaxBurstAttackContinueCount, 
                this.MaxBurstChainRollCount, 
                this.TotalBurstChainCount, 
                this.TotalFullBurstChainCount, 
                this.TotalPerfectChaseActionCount, 
                this.TotalChaseActionExecutionCount, 
                this.ContinueCount, 
                this.Gold
            };

            // Only the counts are appended, ordered by category key, and the keys themselves are
            // left out: with category A sorting before B, {B: 5, A: 2} contributes 2, 5.
            if (this.AuraEffectCount != null)
            {
                results.AddRange(
                    this.AuraEffectCount.OrderBy(x => x.Key)
                        .Select(x => (object)x.Value).ToArray());
            }

            // Room users are ordered by deck position, and each user's own token values are
            // concatenated in that order.
            if (this.RoomUsers != null)
            {
                results.AddRange(this.RoomUsers.OrderBy(x => x.Key).SelectMany(x => x.Value.TokenProperties()).ToList());
            }

            // Players keep their array order with no sort, so the same players listed in a
            // different order give a different sequence.
            if (this.Players != null)
            {
                results.AddRange(this.Players.SelectMany(x => x.TokenProperties()).ToList());
            }

            // Enemy groups are visited in ascending int key order, e.g. keys 2 and 1 are taken as
            // 1 then 2; characters within a group keep their array order.
            if (this.Enemies != null)
            {
                // Sorting the entries first matters because Dictionary enumeration order does not
                // follow the keys.
                foreach (var enemiy in this.Enemies.OrderBy(x => x.Key))
                {
                    results.AddRange(enemiy.Value.SelectMany(x => x.TokenProperties()).ToList());
                }
            }

            // The drop result contributes its own token values in whatever order its
            // TokenProperties returns them.
            if (this.MultiQuestDrawResult != null)
            {
                results.AddRange(this.MultiQuestDrawResult.TokenProperties());
            }

            // As with the aura counts, only the hit point values are appended, ordered by deck
            // position.
            if (this.EnemyMinusHitPoints != null)
            {
                results.AddRange(this.EnemyMinusHitPoints.OrderBy(x => x.Key)
                    .Select(x => (object)x.Value).ToArray());
            }

            // Revive flags follow the same rule: values only, ordered by deck position.
            if (this.EnemyRevives != null)
            {
                results.AddRange(this.EnemyRevives.OrderBy(x => x.Key)
                    .Select(x => (object)x.Value).ToArray());
            }

            // The first eighteen positions always hold the same fields; what follows depends on
            // which sections were supplied and how many entries each has.
            return results.ToArray();
        }
    }
    #endregion

    #region StageMaster
    /// <summary>
    /// ステージマスタデータ
    /// </summary>
    public class StageMasterDto
    {
        /// <summary>
        /// ステージID
        /// </summary>
        public int StageId { get; set; }

        /// <summary>
        /// 国ID
        /// </summary>
        public int CountryId { get; set; }

        /// <summary>
        /// ステージ名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// バナーID
        /// </summary>
        public int BannerId { get; set; }

        /// <summary>
        /// クエストマスタ
        /// </summary>
        public QuestMasterDto[] QuestMasterDtos { get; set; }

        /// <summary>
        /// Renders stage id, country, banner and nested quests on one line; Name is not included.
        /// Quests are sorted by AreaId and each is tagged "[QuestMasterDtos]".
        /// </summary>
        public override string ToString()
        {
            var strQuestMasterDtos = this.QuestMasterDtos == null
                ? string.Empty
                : string.Join(" ", this.QuestMasterDtos.OrderBy(x => x.AreaId).Select(x => "[QuestMasterDtos] " + x.ToString()).ToArray());

            var list = new List<string>
            {
                "########### StageMasterDto Start ###########",
                string.Format("StageId:{0}", this.StageId),
                string.Format("CountryId:{0}", this.CountryId),
                string.Format("BannerId:{0}", this.BannerId),
                string.Format("QuestMasterDtos:{0}", strQuestMasterDtos),
                "########### StageMasterDto End ###########"
            };

            // The banner text is part of the returned string, so it also flows into the strings
            // QuestSelectDto builds for its token sequence.
            return string.Join(" ", list.ToArray());
        }
    }
    #endregion

    #region UserStageProgress
    /// <summary>
    /// クエストミッションの情報(クリア済みかどうか。)
    /// </summary>
    public class UserQuestMissionDto
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// ステージID
        /// </summary>
        public int StageId { get; set; }

        /// <summary>
        /// 種別ID
        /// </summary>
        public int TypeId { get; set; }

        /// <summary>
        /// エリアID
        /// </summary>
        public int AreaId { get; set; }

        /// <summary>
        /// クエストミッションID
        /// </summary>
        public int MissionId { get; set; }

        /// <summary>
        /// クエストミッション報酬アイテム
        /// </summary>
        public ItemDto RewardDto { get; set; }
        /// <summary>
        /// クリア済みか？
        /// </summary>
        public bool IsClear { get; set; }

        /// <summary>
        /// たった今クリアしたか？（アイテムGET演出を行うかどうか判定する用）
        /// </summary>
        public bool IsClearNow { get; set; }

        /// <summary>
        /// Renders every field between banners on one space-joined line; RewardDto uses its own
        /// ToString and prints as empty when null.
        /// </summary>
        public override string ToString()
        {
            var list = new List<string>
            {
                "########### UserQuestMissionDto Start ###########",
                string.Format("Uid:{0}", Uid),
                string.Format("StageId:{0}", StageId),
                string.Format("TypeId:{0}", TypeId),
                string.Format("AreaId:{0}", AreaId),
                string.Format("MissionId:{0}", MissionId),
                string.Format("RewardDto:{0}", RewardDto),
                string.Format("IsClear:{0}", IsClear),
                string.Format("IsClearNow:{0}", IsClearNow),
                "########### UserQuestMissionDto End ###########"
            };

            return string.Join(" ", list.ToArray());
        }
    }

    /// <summary>
    /// クエストの情報(クリア済みかどうか。)
    /// </summary>
    public class UserQuestDto
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// ステージID
        /// </summary>
        public int StageId { get; set; }


        /// <summary>
        /// エリアID
        /// </summary>
        public int AreaId { get; set; }

        /// <summary>
        /// クリア済みか？
        /// </summary>
        public bool IsClear { get; set; }

        /// <summary>
        /// クエストミッション進捗情報
        /// </summary>
        public UserQuestMissionDto[] UserQuestMissionDtos { get; set; }

        /// <summary>
        /// Missions are sorted by MissionId and tagged before being embedded, and
        /// UserStageProgressDto nests this string once for each quest.
        /// </summary>
        public override string ToString()
        {
            var strUserQuestMissionDtos = this.UserQuestMissionDtos == null
                ? string.Empty
                : string.Join(" ", this.UserQuestMissionDtos.OrderBy(x => x.MissionId).Select(x => "[UserQuestMissionDtos] " + x.ToString()).ToArray());

            var list = new List<string>
            {
                "########### QuestMasterDto Start ###########",
                string.Format("Uid:{0}", Uid),
                string.Format("StageId:{0}", StageId),
                string.Format("AreaId:{0}", AreaId),
                string.Format("IsClear:{0}", IsClear),
                string.Format("UserQuestMissionDtos:{0}", strUserQuestMissionDtos),
                "########### QuestMasterDto End ###########"
            };

            // Each quest becomes one tagged segment inside its stage's line, so missions appear
            // nested two levels deep in QuestSelectDto's strings.
            return string.Join(" ", list.ToArray());
        }
    }

    /// <summary>
    /// ステージの情報(クリア済みかどうか。)
    /// </summary>
    public class UserStageProgressDto
    {
        /// <summary>
        /// ステージID
        /// </summary>
        public int StageId { get; set; }

        /// <summary>
        /// クリア済みか？
        /// </summary>
        public bool IsClear { get; set; }

        /// <summary>
        /// クエスト進捗情報
        /// </summary>
        public UserQuestDto[] UserQuestDtos { get; set; }
    
        /// <summary>
        /// Quests are sorted by StageId and tagged before being embedded, and a null array renders
        /// as empty. QuestSelectDto.TokenProperties uses this string for each progress entry, so
        /// any change here changes that token sequence.
        /// </summary>
        public override string ToString()
        {
            var strUserQuestDtos = this.UserQuestDtos == null
                ? string.Empty
                : string.Join(" ", this.UserQuestDtos.OrderBy(x => x.StageId).Select(x => "[UserQuestDtos] " + x.ToString()).ToArray());

            var list = new List<string>
            {
                "########### StageMasterDto Start ###########",
                string.Format("StageId:{0}", this.StageId),
                string.Format("IsClear:{0}", this.IsClear),
                string.Format("UserQuestDtos:{0}", strUserQuestDtos),
                "########### StageMasterDto End ###########"
            };

            return string.Join(" ", list.ToArray());
        }
    }
    #endregion
}
