using static Burst.Shared.Common.AppCode;
using System;
using System.Linq;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザー行動ポイント回復レスポンスクラス
    /// </summary>
    public class ActionPointHealResponse
    {
        /// <summary>
        /// 現在の行動ポイント
        /// </summary>
        public int NowActionPoint { get; set; }
        /// <summary>
        /// 行動ポイント回復処理日時
        /// </summary>
        public DateTime ActionPointLastHealTime { get; set; }
    }

    /// <summary>
    /// ユーザー情報Dtoクラス
    /// </summary>
    public class UserInfoDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// ニックネーム
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// ユーザーランク
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// 経験値
        /// </summary>
        public int Exp { get; set; }

        /// <summary>
        /// 行動ポイント
        /// </summary>
        public int ActionPoint { get; set; }

        /// <summary>
        /// 行動ポイント回復更新時刻
        /// </summary>
        public DateTime ActionPointLastHealTime { get; set; }

        /// <summary>
        /// 行動ポイント最大値
        /// </summary>
        public int MaxActionPoint { get; set; }

        /// <summary>
        /// レアクリスタル
        /// </summary>
        public int Diamond { get { return FreeDiamond + PaidDiamond; } }

        /// <summary>
        /// 無料レアクリスタル
        /// </summary>
        public int FreeDiamond { get; set; }

        /// <summary>
        /// 有料レアクリスタル
        /// </summary>
        public int PaidDiamond { get; set; }

        /// <summary>
        /// コイン
        /// </summary>
        public int Gold { get; set; }

        /// <summary>
        /// ソシャガ用ガチャポイント
        /// </summary>
        public int GachaPoint { get; set; }

        /// <summary>
        /// 最大デッキコスト
        /// </summary>
        public int MaxDeckCost { get; set; }

        /// <summary>
        /// 所持できるキャラクターの最大数
        /// </summary>
        public int MaxCharacterCount { get; set; }

        /// <summary>
        /// フレンドマックス数
        /// </summary>
        public int MaxFriendCount { get; set; }

        /// <summary>
        /// リーダー武器ID
        /// </summary>
        public long LeaderEquipId { get; set; }

        /// <summary>
        /// 更新時刻
        /// </summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 現在のレベルでの取得経験値
        /// </summary>
        public int CurrentLevelExp { get; set; }

        /// <summary>
        /// 次のレベルに必要な経験値
        /// </summary>
        public int NextLevelExp { get; set; }

        /// <summary>
        /// チームID(0 = 入っていない)
        /// </summary>
        public long TeamId { get; set; }

        /// <summary>
        /// アリーナランク名
        /// </summary>
        public string ArenaRankName { get; set; }

        /// <summary>
        /// 月額パス有効期限
        /// </summary>
        public DateTime? MonthlyPassExpire { get; set; }

        /// <summary>
        /// Expiry is inclusive, so a time equal to MonthlyPassExpire still counts as having the
        /// pass. A null expiry always means no pass.
        /// </summary>
        public bool HasMonthlyPass(DateTime now)
        {
            return MonthlyPassExpire.HasValue && now <= MonthlyPassExpire.Value;
        }

        /// <summary>
        /// Reuses the signing values as log text. Null entries such as a missing ArenaRankName are
        /// dropped, so later values shift left in the text.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        /// <summary>
        /// Fixed signing order. Nickname, ActionPointLastHealTime and UpdateTime are not part of
        /// it. Diamond is included as well as the two amounts it is summed from: for example, free
        /// 30 and paid 20 give 50, 30, 20.
        /// </summary>
        public object[] TokenProperties()
        {
            // The expiry is signed as ticks. When it is absent, 0 is sent instead. Both branches
            // box a long, because the int 0 is widened to match Ticks.
            return new object[]
            {
                Uid,
                Rank,
                Exp,
                ActionPoint,
                MaxActionPoint,
                Diamond,
                FreeDiamond,
                PaidDiamond,
                Gold,
                GachaPoint,
                MaxDeckCost,
                MaxCharacterCount,
                MaxFriendCount,
                LeaderEquipId,
                CurrentLevelExp,
                NextLevelExp,
                TeamId,
                ArenaRankName,
                !MonthlyPassExpire.HasValue ? 0 : MonthlyPassExpire.Value.Ticks
            };
        }
    }
}
