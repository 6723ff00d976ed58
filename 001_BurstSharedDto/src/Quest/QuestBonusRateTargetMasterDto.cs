/*
 * Defines a time-limited quest bonus rate, with a category and a description. A separate record
 * links an id to a stage, type and area. The rate record can also write itself as one spaced line
 * of Name:value pairs.
 */
namespace Burst.Shared.Dto.Quest
{
    using Burst.Shared.Dto.Battle.Const;

    public class QuestBonusRateMasterDto
    {
        public int Id { get; set; }

        public BattleConstBase.QuestBonusRateCategory Category { get; set; }

        public System.DateTime StartDate { get; set; }
        public System.DateTime EndDate { get; set; }

        public double BonusRate { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Category is written as its int value and both dates as Ticks. BonusRate and Description
        /// use their default text, and a null Description prints as empty.
        /// </summary>
        public override string ToString()
        {
            var list = new[] {"########### QuestBonusRateMasterDto Start ###########",
                              string.Format("Id:{0}", this.Id), string.Format("Category:{0}", (int) this.Category),
                              string.Format("StartDate:{0}", this.StartDate.Ticks),
                              string.Format("EndDate:{0}", this.EndDate.Ticks),
                              string.Format("BonusRate:{0}", this.BonusRate),
                              string.Format("Description:{0}", this.Description),
                              "########### QuestBonusRateMasterDto End ###########"};

            return string.Join(" ", list);
        }
    }

    /// <summary>
    /// This record holds only ids. StageId, TypeId and AreaId are the same three keys that the
    /// other quest types here use to name a quest.
    /// </summary>
    public class QuestBonusRateTargetMasterDto
    {
        public int Id { get; set; }
        public int StageId { get; set; }
        public int TypeId { get; set; }
        public int AreaId { get; set; }
    }
}
