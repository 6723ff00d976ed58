/*
 * Profile data for a player: UID, nickname, leader character and its element, friend status, deck,
 * and trophy counts by grade. It also holds the unread talk count, team membership, a maximum deck
 * cost kept only for display, and the arena title and rank.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Profile
{
    public class ProfileDto
    {
        public int Uid { get; set; } //プレイヤーID
        public string Nickname { get; set; } //ニックネーム
        public int LeaderCharacterId { get; set; } //リーダーキャラクターID
        public ElementType LeaderElementType { get; set; } //リーダー　キャラクター　属性
        public FriendStatus FriendStatus { get; set; } //フレンド設定の状態
        public UserDeckDto UserDeck { get; set; } //プレイヤーデッキ
        public int GoldTrophyCount { get; set; } //金トロフィー獲得数
        public int SilverTrophyCount { get; set; } //銀トロフィー獲得数
        public int BronzeTrophyCount { get; set; } //銅トロフィー獲得数
        public int TalkUnReadCount { get; set; } //会話の未読数
        public bool IsTeamMember { get; set; } //チームメンバーかどうか
        public int MaxDeckCost { get; set; } //最大デッキコスト（表示用）
        public string ArenaRankName { get; set; } //アリーナ　称号
        public int ArenaRank { get; set; } //アリーナ順位
    }
}
