/*
 * Describes one friend for a friend list, including leader character, friend status, multi bonus
 * count, arena league and favorite flag. ToString builds a single-line debug dump framed by start
 * and end markers.
 */
using System.Linq;
using Burst.Shared.Dto.Character;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Friend
{
	public class FriendUserDto
	{
		/// <summary>
		/// プレイヤーID
		/// </summary>
		public int Uid { get; set; }

		/// <summary>
		/// ニックネーム
		/// </summary>
		public string NickName { get; set;}

		/// <summary>
		/// プレイヤーランク
		/// </summary>
		public int Rank { get; set; }

        /// <summary>
        ///  最終ログイン日
        /// </summary>
        public string LastLogin { get; set; }

		/// <summary>
		/// リーダーキャラクター
		/// </summary>
		public UserEquipCharacterDto LeaderCharacter { get; set; }
		
		/// <summary>
		/// フレンドステータス
		/// </summary>
		public FriendStatus FriendStatus { get; set; }

        /// <summary>
        /// フレンドに送れるマルチボーナスのカウント(最大99)
        /// </summary>
        public int FriendMultiBonusCount { get; set; }

        /// <summary>
        /// 最高到達リーグ
        /// </summary>
        public string ArenaRankName { get; set; }

        /// <summary>
        /// お気に入りフラグ
        /// </summary>
        public bool IsFavorite { get; set; }

		/// <summary>
		/// Only Uid, NickName, Rank, LeaderCharacter and FriendStatus are printed; LastLogin,
		/// FriendMultiBonusCount, ArenaRankName and IsFavorite are left out. A null NickName or
		/// LeaderCharacter prints as nothing after its label, because string.Format renders a null
		/// argument as empty.
		/// </summary>
		public override string ToString()
		{
			return string.Join(" "
				, "########### FriendUserDto Start ###########"
				, string.Format("Uid:{0}",Uid)
				, string.Format("NickName:{0}",NickName)
				, string.Format("Rank:{0}",Rank)
				, string.Format("LeaderCharacter:{0}",LeaderCharacter)
				, string.Format("FriendStatus:{0}",FriendStatus)
				, "########### FriendUserDto End ###########");
		}
	}
}
