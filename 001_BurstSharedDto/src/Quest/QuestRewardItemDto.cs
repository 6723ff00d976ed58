/*
 * Describes one reward item from a quest: uid, equipment category, item id, name, count, rare and
 * new flags, an optional character detail and the reward category.
 */
namespace Burst.Shared.Dto.Quest
{
    using static Burst.Shared.Common.AppCode;
    using Burst.Shared.Dto.Battle.Const;
    using Burst.Shared.Dto.Character;

    public class QuestRewardItemDto
    {
        public int            Uid           { get; set; }
        public EquipCategory  EquipCategory { get; set; }
        public int            ItemId        { get; set; }
        public string         Name          { get; set; }
        public int            ItemNum       { get; set; }
        public bool           IsRare        { get; set; }
        public bool           IsNew         { get; set; }
        public UserEquipCharacterDto DetailCharacterDto { get; set; }
        public BattleConstBase.RaidQuestRewardCategory RewardCategory { get; set; }

        /// <summary>
        /// EquipCategory and RewardCategory are written as ints, and the booleans as True or False.
        /// A null DetailCharacterDto prints as empty; otherwise its own ToString is nested in this
        /// line. Uid 1, item 20 and count 3 give ...Uid:1 ... ItemId:20 ItemNum:3....
        /// </summary>
        public override string ToString()
        {
            var list = new[] {"########### QuestRewardItemDto Start ###########",
                              string.Format("Uid:{0}", this.Uid),
                              string.Format("EquipCategory:{0}", (int) this.EquipCategory),
                              string.Format("ItemId:{0}", this.ItemId), string.Format("ItemNum:{0}", this.ItemNum),
                              string.Format("IsRare:{0}", this.IsRare), string.Format("IsNew:{0}", this.IsNew),
                              string.Format("DetailCharacterDto:{0}", this.DetailCharacterDto),
                              string.Format("RewardCategory:{0}", (int) this.RewardCategory),
                              "########### QuestRewardItemDto End ###########"};

            return string.Join(" ", list);
        }
    }
}
