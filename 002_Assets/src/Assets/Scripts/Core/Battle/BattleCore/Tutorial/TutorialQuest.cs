/*
 * Quest used for the tutorial that spends no AP or ticket. Both consumption flags, at load start
 * and at battle judgement, are fixed at false.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialQuest : Quest
    {
        public TutorialQuest()
        {
        }

        /// <summary>
        /// クエスト開始でAPを消費 .
        /// </summary>
        public override bool ShouldUseApOrTicketByStartLoading { get; } = false;

        /// <summary>
        /// クエスト終了でAPを消費 .
        /// </summary>
        public override bool ShouldUseApOrTicketByJudgedBattle { get; } = false;
    }
}
