/*
 * Defines the transfer objects for share-bingo (challenge quest) play. These are the per-cell
 * results and achievement records returned from the API, the quest view with its team members,
 * rewards, detail cells and per-user progress, and the parameter that names a quest and a detail.
 * Most types override ToString to build labelled dumps framed by start and end marker lines, and
 * each parent nests its children's own dumps inside its output. The result, open-result and
 * parameter types also expose TokenProperties, an ordered array of values used for the
 * AccessToken. The order of that array is part of what feeds the token, so adding, removing or
 * reordering entries changes the token for the same data.
 */
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Common;

namespace Burst.Shared.Dto.ShareBingo
{
    /// <summary>
    /// ユーザー挑戦クエスト進捗データ転送オブジェクト
    /// </summary>
    public class ShareBingoResult : IApiResultDto
    {
        /// <summary>
        /// 挑戦クエスト詳細ID
        /// </summary>
        public int ShareBingoDetailId { get; set; }

        /// <summary>
        /// 挑戦クエスト詳細の説明文
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// ミッション達成結果
        /// </summary>
        public ExecuteMissionMissType Result { get; set; }

        /// <summary>
        /// クリア時の報酬アイテム
        /// </summary>
        public ItemDto ClearReward { get; set; }

        /// <summary>
        /// ビンゴ時の報酬アイテム
        /// </summary>
        /// <remarks>達成していない場合はnullで返却する</remarks>
        public ItemDto BingoReward { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public override string ToString()
        {
            // Joins with spaces, so the result dumps on a single line. The two rewards are
            // formatted through string.Format, which calls each reward object's ToString and
            // prints an empty value when the reward is null, as BingoReward is when no bingo was
            // reached.
            return string.Join(" ", new[]
            {
                "########### ShareBingoResultDtos Start ###########",
                string.Format("ShareBingoDetailId:{0}", ShareBingoDetailId),
                string.Format("Description:{0}", Description),
                string.Format("Result:{0}", Result),
                string.Format("ClearReward:{0}", ClearReward),
                string.Format("BingoReward:{0}", BingoReward),
                "########### ShareBingoResultDtos End ###########",
            });
        }

        /// <summary>
        /// AccessTokenに使用するプロパティを格納
        /// </summary>
        public object[] TokenProperties()
        {
            // The token starts with the detail ID and then the result as its integer code, so the
            // enum's numeric value, not its name, is what enters the token.
            var properties = new System.Collections.Generic.List<object>()
            {
                ShareBingoDetailId,
                (int)Result,
            };
            // Each reward adds its own token values only when it is present, and a missing reward
            // adds nothing, not a placeholder. For example, a result with only a clear reward
            // yields the detail ID, the result code, and then that reward's values.
            if (ClearReward != null)
                properties.AddRange(ClearReward.TokenProperties());
            // Bingo reward values always follow the clear reward values, which keeps the order
            // stable when both rewards exist.
            if (BingoReward != null)
                properties.AddRange(BingoReward.TokenProperties());
            // Returns a new array each call; when both rewards are null it holds just the two base
            // values.
            return properties.ToArray();
        }
    }

    /// <summary>
    /// ユーザー挑戦クエスト達成結果データ転送オブジェクト
    /// </summary>
    public class ShareBingoOpenResult : IApiResultDto
    {
        /// <summary>
        /// 達成したユーザーUid
        /// </summary>
        public int OpenedUid { get; set; }

        /// <summary>
        /// 達成したユーザーのニックネーム
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// 達成日付
        /// </summary>
        public System.DateTime OpenedDate { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public override string ToString()
        {
            // Single-line dump of who achieved the cell and when. OpenedDate prints in the current
            // culture's default DateTime format.
            return string.Join(" ", new[]
            {
                "########### ShareBingoOpenResult Start ###########",
                string.Format("OpenedUid:{0}", OpenedUid),
                string.Format("Nickname:{0}", Nickname),
                string.Format("OpenedDate:{0}", OpenedDate),
                "########### ShareBingoOpenResult End ###########",
            });
        }

        /// <summary>
        /// AccessTokenに使用するプロパティを格納
        /// </summary>
        public object[] TokenProperties()
        {
            // Uses OpenedDate.Ticks so that the date enters the token as a long that does not
            // depend on culture. Nickname is not part of the token.
            return new object[]
            {
                OpenedUid,
                OpenedDate.Ticks,
            };
        }
    }

    /// <summary>
    /// ユーザー挑戦クエストデータ転送オブジェクト
    /// </summary>
    public class ShareBingoDto
    {
        /// <summary>
        /// ユーザーチームメンバー
        /// </summary>
        public ShareBingoQuestMemberDto[] TeamMembers { get; set; }

        #region その他
        /// <summary>
        /// ユーザー挑戦クエストマスター
        /// </summary>
        public ShareBingoQuestDto ShareBingoQuest { get; set; }

        /// <summary>
        /// ユーザー挑戦クエスト終了日
        /// </summary>
        public System.DateTime EndDate { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public override string ToString()
        {
            // Each member's dump is preceded by a [TeamMember] line, and members are separated by
            // a blank line. For two members this gives "[TeamMember]", dump1, an empty line,
            // "[TeamMember]", dump2. A null array gives an empty section.
            var teamMembers = this.TeamMembers == null
                ? string.Empty
                : string.Join(System.Environment.NewLine + System.Environment.NewLine, this.TeamMembers.Select(x =>
                    "[TeamMember]" + System.Environment.NewLine + x.ToString()).ToArray());

            // A newline is always added after the [TeamMembers] label, so even an empty member
            // list leaves a blank line after it. ShareBingoQuest is embedded through its own
            // multi-line ToString, and a null quest prints empty.
            return string.Join(System.Environment.NewLine, new[]
                {
                    "########### ShareBingoDto Start ###########",
                    string.Format("[TeamMembers]{0}", System.Environment.NewLine + teamMembers),
                    string.Format("ShareBingoQuest:{0}", ShareBingoQuest),
                    string.Format("EndDate:{0}", EndDate),
                    "########### ShareBingoDto End ###########",
                });
        }
        #endregion
    }

    /// <summary>
    /// 挑戦クエストマスターデータ転送オブジェクト
    /// </summary>
    public class ShareBingoQuestDto
    {
        /// <summary>
        /// 挑戦クエストID
        /// </summary>
        public int ShareBingoId { get; set; }

        /// <summary>
        /// 挑戦クエスト報酬マスター
        /// </summary>
        public ShareBingoRewardDto[] ShareBingoRewards { get; set; }

        /// <summary>
        /// ユーザー挑戦クエスト未達成情報
        /// </summary>
        public ShareBingoQuestDetailDto[] ShareBingoQuestDetails { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public override string ToString()
        {
            // Rewards are dumped the same way as team members: a [ShareBingoReward] label line
            // before each entry, a blank line between entries, and an empty string when the array
            // is null.
            var shareBingoRewards =
                this.ShareBingoRewards == null
                    ? string.Empty
                    : string.Join(
                        System.Environment.NewLine + System.Environment.NewLine,
                        this.ShareBingoRewards.Select(x =>
                            "[ShareBingoReward]" + System.Environment.NewLine + x.ToString()).ToArray());

            // Detail cells follow the same layout, each with a [ShareBingoQuestDetail] label line,
            // and each cell brings its own nested progress section.
            var shareBingoQuestDetails =
                this.ShareBingoQuestDetails == null
                    ? string.Empty
                    : string.Join(
                        System.Environment.NewLine + System.Environment.NewLine,
                        this.ShareBingoQuestDetails.Select(x =>
                            "[ShareBingoQuestDetail]" + System.Environment.NewLine +
                            x.ToString()).ToArray());

            // Each section label is followed by a newline and then its entries, matching the
            // layout of ShareBingoDto.
            return string.Join(System.Environment.NewLine, new[]
            {
                "########### ShareBingoQuestDto Start ###########",
                string.Format("ShareBingoId:{0}", ShareBingoId),
                string.Format("[ShareBingoRewards]{0}", System.Environment.NewLine + shareBingoRewards),
                string.Format("[ShareBingoQuestDetails]{0}", System.Environment.NewLine + shareBingoQuestDetails),
                "########### ShareBingoQuestDto End ###########",
            });
        }
    }

    /// <summary>
    /// 挑戦クエスト詳細マスターデータ転送オブジェクト
    /// </summary>
    public class ShareBingoQuestDetailDto
    {
        /// <summary>
        /// 挑戦クエスト詳細ID
        /// </summary>
        public int ShareBingoDetailId { get; set; }

        /// <summary>
        /// 挑戦クエスト説明文
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 挑戦クエスト目標数
        /// </summary>
        public int TargetCount { get; set; }

        /// <summary>
        /// 挑戦クエスト単位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 挑戦クエストクリア報酬
        /// </summary>
        public ItemDto Reward { get; set; }

        /// <summary>
        /// 挑戦クエストステータス
        /// </summary>
        public ShareBingoQuestStatus ShareBingoQuestStatus { get; set; }

        /// <summary>
        /// 達成プレイヤーID
        /// </summary>
        public int? OpenedUid { get; set; }

        /// <summary>
        /// 達成プレイヤーニックネーム
        /// </summary>
        /// <remarks>達成されていない場合はnullで返却する</remarks>
        public string OpenedNickname { get; set; }

        /// <summary>
        /// 達成日時
        /// </summary>
        /// <remarks>達成されていない場合はnullで返却する</remarks>
        public System.DateTime? OpenedDate { get; set; }

        /// <summary>
        /// 進捗情報
        /// </summary>
        public ShareBingoQuestProgressDto[] Progresses { get; set; }

        /// <summary>
        /// クリアフラグ
        /// </summary>
        public bool IsClear { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public override string ToString()
        {
            // Progress entries get a [Progress] label line each and are separated by a blank line;
            // a null array gives an empty section.
            var progresses =
                this.Progresses == null
                    ? string.Empty
                    : string.Join(
                        System.Environment.NewLine + System.Environment.NewLine,
                        this.Progresses.Select(x =>
                            "[Progress]" + System.Environment.NewLine + x.ToString()).ToArray());

            // TargetCount and Unit are not part of the dump. OpenedUid, OpenedNickname and
            // OpenedDate print as empty values while the cell has not been achieved, because they
            // are null then.
            return string.Join(System.Environment.NewLine, new[]
            {
                "########### ShareBingoQuestDetailDto Start ###########",
                string.Format("ShareBingoDetailId:{0}", ShareBingoDetailId),
                string.Format("Description:{0}", Description),
                string.Format("Reward:{0}", Reward),
                string.Format("ShareBingoQuestStatus:{0}", ShareBingoQuestStatus),
                string.Format("OpenedUid:{0}", OpenedUid),
                string.Format("OpenedNickname:{0}", OpenedNickname),
                string.Format("OpenedDate:{0}", OpenedDate),
                string.Format("[Progresses]{0}", System.Environment.NewLine + progresses),
                string.Format("IsClear:{0}", IsClear),
                "########### ShareBingoQuestDetailDto End ###########",
            });
        }
    }

    /// <summary>
    /// ユーザー挑戦クエスト進捗状況データ転送オブジェクト
    /// </summary>
    public class ShareBingoQuestProgressDto
    {
        /// <summary>
        /// ユーザーUid
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// 進捗数
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public override string ToString()
        {
            // Two-field dump of one user's progress count on a cell, framed by marker lines.
            return string.Join(System.Environment.NewLine, new[]
            {
                "########### ShareBingoQuestProgressDto Start ###########",
                string.Format("Uid:{0}", Uid),
                string.Format("Progress:{0}", Progress),
                "########### ShareBingoQuestProgressDto End ###########",
            });
        }
    }

    /// <summary>
    /// 挑戦クエストユーザーチームデータ転送オブジェクト
    /// </summary>
    public class ShareBingoQuestMemberDto : Team.TeamMemberDto
    {
        /// <summary>
        /// 達成者かどうか
        /// </summary>
        public bool IsOpened { get; set; }
    }

    /// <summary>
    /// 挑戦クエスト報酬マスターデータ転送オブジェクト
    /// </summary>
    public class ShareBingoRewardDto
    {
        /// <summary>
        /// ビンゴ数
        /// </summary>
        public int BingoCount { get; set; }

        /// <summary>
        /// 報酬
        /// </summary>
        public ItemDto Reward { get; set; }

        /// <summary>
        /// クリアフラグ
        /// </summary>
        public bool IsClear { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public override string ToString()
        {
            // Dumps the bingo count, its reward and the clear flag, each on its own line. The
            // reward goes through its own ToString and prints empty when it is null.
            return string.Join(System.Environment.NewLine, new[]
            {
                "########### ShareBingoRewardDto Start ###########",
                string.Format("BingoCount:{0}", BingoCount),
                string.Format("Reward:{0}", Reward),
                string.Format("IsClear:{0}", IsClear),
                "########### ShareBingoRewardDto End ###########",
            });
        }
    }

    /// <summary>
    /// 挑戦クエストパラメータデータ転送オブジェクト
    /// </summary>
    public class ShareBingoParameter : IPostParameter
    {
        /// <summary>
        /// 挑戦クエストID
        /// </summary>
        public int ShareBingoId { get; set; }

        /// <summary>
        /// 挑戦クエスト詳細ID
        /// </summary>
        public int ShareBingoDetailId { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public override string ToString()
        {
            // Single-line dump of the two IDs, separated by spaces.
            return string.Join(" ", new[]
            {
                "########### ShareBingoParameter Start ###########",
                string.Format("ShareBingoId:{0}", ShareBingoId),
                string.Format("ShareBingoDetailId:{0}", ShareBingoDetailId),
                "########### ShareBingoParameter End ###########",
            });
        }

        /// <summary>
        /// AccessTokenに使用するプロパティを格納した配列
        /// </summary>
        public object[] TokenProperties()
        {
            // The token order is quest ID then detail ID, so swapping them would produce a
            // different token for the same request.
            return new object[]
            {
                ShareBingoId,
                ShareBingoDetailId
            };
        }
    }
}
