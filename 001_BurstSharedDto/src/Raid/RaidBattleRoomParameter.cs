using Burst.Shared.Dto.Battle.Const;
using System;

namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// レイド募集ルーム情報
    /// </summary>
    public class RaidBattleRoomParameter
    {
        /// <summary>ルームID</summary>
        public long RoomId { get; set; }

        /// <summary>ホストプレイヤーのユーザーUID</summary>
        public int HostUid { get; set; }

        /// <summary>ホストプレイヤーのニックネーム</summary>
        public string HostName { get; set; }

        /// <summary>パスコード</summary>
        public string PassCode { get; set; }

        /// <summary>ユニークID</summary>
        public long UniqueId { get; set; }

        /// <summary>デッキ順番</summary>
        public int DeckPosition { get; set; }

        /// <summary>緯度</summary>
        public float Latitude { get; set; }

        /// <summary>経度</summary>
        public float Longitude { get; set; }

        /// <summary>シェアレベル</summary>
        public BattleConstBase.RaidRoomSharedType RoomSharedType { get; set; }

        /// <summary>累計最大総敵HP</summary>
        public int TotalMaxEnemyHitPoint { get; set; }

        /// <summary>開催終了時間</summary>
        public DateTime EndDateTime { get; set; }

        /// <summary>リーダーキャラ情報</summary>
        public Character.UserEquipCharacterDto LeaderCharacter { get; set; }

        /// <summary>クエストマスターDTO</summary>
        public RaidQuestMasterDto QuestMaster { get; set; }
    }
}
