/*
 * Describes one battle: background, battle number and name, enemy deck type and status, the enemy
 * characters, two stage gimmick slots and a raid limit gimmick. ToString produces a one-line
 * diagnostic dump that embeds each enemy's own BattleCharacterBase dump, and each gimmick's dump
 * through its ToString.
 */
using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Raid;

namespace Burst.Shared.Dto.Battle.Core
{
    public class BattleMasterBase
    {
        public int BackGroundId { get; set; }

        public int BattleCount { get; set; }

        public string BattleName { get; set; }

        public BattleConstBase.EnemyDeckType EnemyDeckType { get; set; }

        public BattleConstBase.BattleStatus BattleStatus { get; set; }

        public BattleCharacterBase[] Enemies { get; set; }

        public StageGimmickMasterDto StageGimmickMaster01 { get; set; }

        public StageGimmickMasterDto StageGimmickMaster02 { get; set; }

        public RaidLimitGimmickMasterDto LimitGimmickMaster { get; set; }

        public override string ToString()
        {

            // Enemies print sorted by DeckPosition, so the dump does not depend on the order of
            // the array; a null array prints nothing.
            var enemiesString = Enemies == null ? string.Empty : string.Join(" ", Enemies.OrderBy(x => x.DeckPosition).Select(x => "[Enemies] " + x.ToString()).ToArray());
            return string.Join(" ", new[]
            {
                "########### BattleMasterBase Start ###########",
                string.Format("BackGroundId:{0}", this.BackGroundId),
                string.Format("BattleCount:{0}", this.BattleCount),
                string.Format("EnemyDeckType:{0}", (int)this.EnemyDeckType),
                string.Format("BattleStatus:{0}", (int)this.BattleStatus),
                string.Format("Enemies:{0}", " " + enemiesString),
                string.Format("StageGimmickMaster01:{0}", this.StageGimmickMaster01),
                string.Format("StageGimmickMaster02:{0}", this.StageGimmickMaster02),
                string.Format("LimitGimmickMaster:{0}", this.LimitGimmickMaster),
                "########### BattleMasterBase End ###########"
            });
        }
    }
}
