namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    /// <summary>
    /// 自動戦闘
    /// </summary>
    public class RaidAutoCommand : AutoCommand
    {
        /// <summary>
        /// 実行可能かどうか
        /// </summary>
        public override bool CanExecute => false;
    }
}
