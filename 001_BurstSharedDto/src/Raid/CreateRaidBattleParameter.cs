/*
 * Holds what a client sends to create a raid battle record: the room, host, quest stage, type and
 * area, share level, deck, helper and tutorial flag. TokenProperties hands these values to token
 * generation in one fixed order.
 */
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Quest;

namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// 募集記録作成登録Parameter
    /// </summary>
    public class CreateRaidBattleParameter : IPostParameter
    {
        /// <summary>ルームID</summary>
        public long RoomId { get; set; }

        /// <summary>ホストユーザーUID</summary>
        public int HostUserId { get; set; }

        /// <summary>クエストステージID</summary>
        public int StageId { get; set; }

        /// <summary>クエスト挑戦種別ID</summary>
        public int TypeId { get; set; }

        /// <summary>クエスト挑戦エリアID</summary>
        public int AreaId { get; set; }

        /// <summary>シェアレベル</summary>
        public BattleConstBase.RaidRoomSharedType RoomSharedType { get; set; }

        /// <summary>バトル使用のデッキ番号</summary>
        public int DeckId { get; set; }

        /// <summary>助っ人情報</summary>
        public QuestHelperDto Helper { get; set; }

        /// <summary>出撃時チュートリアルかどうか</summary>
        public bool IsTutorial { get; set; }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // The positions in this array matter, so add new fields at a set place. Helper goes in
            // as an object and may be null. The share level goes in as its enum value, not cast to
            // int.
            return new object[] {RoomId,HostUserId,StageId,TypeId,AreaId,RoomSharedType,DeckId,Helper,IsTutorial};
        }
    }
}
