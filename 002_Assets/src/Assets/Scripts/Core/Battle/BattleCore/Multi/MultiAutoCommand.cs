/*
 * Multiplayer version of the automatic command that reports execution as not allowed through
 * CanExecute.
 */
using Burst.Shared.Common;
using Burst.Shared.Dto.Battle;
using UnityEngine;
using static Burst.Shared.Common.AppCode;
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    /// <summary>
    /// 自動コマンドクラス
    /// </summary>
    public class MultiAutoCommand : AutoCommand
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public MultiAutoCommand()
            : base()
        {
        }

        /// <summary>
        /// コマンドを実行のチャレンジを許可するか
        /// </summary>
        public override bool CanExecute
        {
            get
            {
                // The value is a constant and does not depend on battle state.
                return false;
            }
        }
    }
}
