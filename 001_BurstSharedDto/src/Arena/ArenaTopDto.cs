/*
 * Bundles what the arena top view needs: arena master data, the user's arena state, the arena
 * decks, rank rewards and settings. TokenProperties returns them in a fixed order, with the two
 * arrays collapsed into single strings.
 */
using Burst.Shared.Dto;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.User;
using System.Linq;

namespace Burst.Shared.Dto.Arena
{
    /// <summary>
    /// アリーナのトップを表示するDtoクラス
    /// </summary>
    public class ArenaTopDto : IApiResultDto
    {

        /// <summary>
        /// アリーナマスタを取得
        /// </summary>
        /// <returns>ArenaMasterDto</returns>
        public ArenaMasterDto ArenaMasterDto { get; set; }

        /// <summary>
        /// ユーザのアリーナ情報
        /// </summary>
        public UserArenaDto UserArenaDto { get; set; }

        /// <summary>
        /// ユーザのアリーナ用デッキ一覧
        /// </summary>
        public UserDeckDetailDto[] UserArenaDeckDetailDtos { get; set; }

        /// <summary>
        /// アリーナランク報酬
        /// </summary>
        public ArenaRankRewardMasterDto[] ArenaRankRewardMasterDtos { get; set; }

        /// <summary>
        /// アリーナ設定
        /// </summary>
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        /// <summary>
        /// Get Token Properties.
        /// </summary>
        /// <returns>Token Properties</returns>
        public object[] TokenProperties()
        {
            // Decks are sorted by DeckPositionId and rewards by ArenaRank before their ToString
            // results are joined with spaces, so the strings do not depend on the order the arrays
            // arrive in. A null array and an empty one both become an empty string.
            var userArenaDeckDetailDtosToken = UserArenaDeckDetailDtos == null ? string.Empty : string.Join(" ", UserArenaDeckDetailDtos.OrderBy(x => x.DeckPositionId).Select(x => x.ToString()).ToArray());
            var arenaRankRewardMasterDtosToken = ArenaRankRewardMasterDtos == null ? string.Empty : string.Join(" ", ArenaRankRewardMasterDtos.OrderBy(x => x.ArenaRank).Select(x => x.ToString()).ToArray());

            // The three single objects are passed through unchanged.
            return new object[]
                {
                    ArenaMasterDto,UserArenaDto,
                    userArenaDeckDetailDtosToken,
                    arenaRankRewardMasterDtosToken,
                    FlexibleAppSettingsItem
                };
        }
    }
}
