/*
 * Wraps the shared BattleMasterBase for client use. The constructor copies its scalar and gimmick
 * fields and turns each shared enemy into a Character through the current BattleManager's
 * BattleActivator, so that singleton and its activator must already exist. ConvertToShared
 * reverses this into a new BattleMasterBase.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class BattleMaster : BattleMasterBase
    {
        public BattleMaster(BattleMasterBase baseClass)
        {
            BackGroundId = baseClass.BackGroundId;
            BattleCount = baseClass.BattleCount;
            BattleName = baseClass.BattleName;
            BattleStatus = baseClass.BattleStatus;
            EnemyDeckType = baseClass.EnemyDeckType;
            StageGimmickMaster01 = baseClass.StageGimmickMaster01;
			StageGimmickMaster02 = baseClass.StageGimmickMaster02;

            // Every enemy is built with PlayerType.Enemy, and the activator's tutorial flag
            // decides the concrete class. The result is cast to Character.
            Enemies = baseClass.Enemies
				.Select(x => (Character)SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator.CreateInstance(BattleActivator.InstanceType.Character, x, BattleConstBase.PlayerType.Enemy))
                    .ToArray();

            LimitGimmickMaster = baseClass.LimitGimmickMaster;
        }

        public Character[] Enemies { get; set; }
        public BattleMasterBase ConvertToShared()
        {
            // Each enemy is converted through its own ConvertToShared into a new array. If Enemies
            // is null, Select throws ArgumentNullException.
            var enemies = Enemies.Select(x => x.ConvertToShared()).ToArray();
            var battleMasterBase = new BattleMasterBase
            {
                BackGroundId = BackGroundId,
                BattleCount = BattleCount,
                BattleName = BattleName,
                BattleStatus = BattleStatus,
                EnemyDeckType = EnemyDeckType,
                StageGimmickMaster01 = StageGimmickMaster01,
				StageGimmickMaster02 = StageGimmickMaster02,
                Enemies = enemies,
                LimitGimmickMaster = LimitGimmickMaster
            };

            return battleMasterBase;
        }
    }
}
