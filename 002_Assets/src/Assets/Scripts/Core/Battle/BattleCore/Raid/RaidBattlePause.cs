using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    /// <summary>
    /// レイドバトル・ポーズ機能
    /// </summary>
    public class RaidBattlePause : BattlePause
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="controller"></param>
        public RaidBattlePause(UIPauseController controller) : base(controller)
        {
        }

        /// <summary>
        /// 実行可能かどうか
        /// </summary>
        public override bool CaneExecute => false;

        /// <summary>初期化</summary>
        public override void Initialize()
        {
            //---------------------------------------------------------------
            // ポーズは今回実装しない
            //---------------------------------------------------------------
        }
    }
}
