/*
 * Holds a battle tip for a quest area: its stage, type and area ids, the tip type, a title and
 * content text.
 */
namespace Burst.Shared.Dto.Quest
{
    using System.Linq;
    using Burst.Shared.Dto.Battle.Const;

    public class QuestTipsMasterDto
    {
        public int StageId { get; set; }
        public int TypeId { get; set; }
        public int AreaId { get; set; }
        public BattleConstBase.BattleTipsType TipsType { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }

        /// <summary>
        /// Writes the three ids and TipsType as an int between markers named TipsMasterDto, joined
        /// by single spaces. For example, ids 1, 2, 3 with tip type 0 give StageId:1 TypeId:2
        /// AreaId:3 TipsType:0.
        /// </summary>
        public override string ToString()
        {
            var list = new[] {"########### TipsMasterDto Start ###########",
                              string.Format("StageId:{0}", this.StageId), string.Format("TypeId:{0}", this.TypeId),
                              string.Format("AreaId:{0}", this.AreaId),
                              string.Format("TipsType:{0}", (int) this.TipsType),
                              "########### TipsMasterDto End ###########"};

            return string.Join(" ", list);
        }
    }
}
