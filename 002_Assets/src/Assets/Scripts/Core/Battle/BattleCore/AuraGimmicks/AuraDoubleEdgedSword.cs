using System;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
    /// <summary>
    /// 与えたダメージを返すオーラ
    /// </summary>
    class AuraDoubleEdgedSword : AbstractAuraGimmick
    {
        /// <summary>
        /// ダメージ蓄積データ
        /// </summary>
        private readonly Dictionary<DeckPosition, Dictionary<int, int>> _damagePoints =
            new Dictionary<DeckPosition, Dictionary<int, int>>()
            {
                {DeckPosition.First, new Dictionary<int, int>()},
                {DeckPosition.Second, new Dictionary<int, int>()},
                {DeckPosition.Third, new Dictionary<int, int>()},
                {DeckPosition.Fourth, new Dictionary<int, int>()},
                {DeckPosition.Fifth, new Dictionary<int, int>()}
            };

        public AuraDoubleEdgedSword(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
            : base(auraGimmickMaster, targetCharacterController)
        {

        }

        #region IAuraGimmick

        /// <summary>
        /// This aura acts only through attack results. Calculation, defeat and burst-point calls
        /// throw, so callers must check these flags before calling.
        /// </summary>
        public override bool IsAttackCalculateEffectType
        {
            get { return false; }
        }

        public override bool IsAttackResultEffectType
        {
            get { return true; }
        }

        public override bool IsDefeatEffectType
        {
            get { return false; }
        }

        public override bool IsAddBurstPoint
        {
            get { return false; }
        }

        public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
        {
            throw new NotImplementedException();
        }

        public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
        {
            throw new NotImplementedException();
        }

        public override float AddBurstPoint(float burstPoint)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
