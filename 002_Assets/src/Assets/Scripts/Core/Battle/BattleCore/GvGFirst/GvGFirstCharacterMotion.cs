/*
 * Moves a part enemy's effect anchors from its own transform to its parent's position, so bullets,
 * shields, guard hits and the guard-break text land on the center of the boss instead of above it.
 * Part status uses the same split as the animation class: any enemy other than
 * EntityBossController. Melee attacks stay at BasePosition, hearts always drop at the boss, and
 * the boss uses its own dead particle.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstCharacterMotion : CharacterMotion
    {
        private readonly bool _isPart;
        private readonly bool _isEntityBoss;

        private readonly Vector3 _chaseParticleOffset;

        public GvGFirstCharacterMotion(AbstractCharacterController characterController, CharacterAnimation characterAnimation)
            : base(characterController, characterAnimation)
        {
            // Same split as GvGFirstCharacterAnimation: any enemy other than the entity boss is a part.
            _isEntityBoss = characterController.Equals(BattleManager.Battle.EntityBossController);
            _isPart = characterController.PlayerType == BattleConstBase.PlayerType.Enemy && !_isEntityBoss;
        }

        protected override Vector3 DamagePointTotalPosition
        {
            get
            {
                // 弾の位置が君臨者上部を指すので、中心へ撃ちこむため
                return _isPart ? CharacterController.transform.parent.position : base.DamagePointTotalPosition;
            }
        }

        protected override Vector3 DamagePointEachPosition
        {
            get
            {
                // 弾の位置が君臨者上部を指すので、中心へ撃ちこむため
                if (!_isPart) return base.DamagePointEachPosition;
                // Scatters each hit point around the parent center by up to 0.6 on x and 0.3 on y,
                // with z unchanged; a parent at (2, 1, 0) gives points with x in 1.4..2.6 and y in
                // 0.7..1.3.
                var x = UnityEngine.Random.Range(-0.6f, 0.6f);
                var y = UnityEngine.Random.Range(-0.3f, 0.3f);
                return CharacterController.transform.parent.position + new Vector3(x, y, 0f);
            }
        }

        protected override Vector3 ShieldPosition
        {
            get
            {
                // シールドが君臨者上部に出現するので
                return _isPart ? CharacterController.transform.parent.position : base.ShieldPosition;
            }
        }

        protected override Vector3 ShiledBreakPosition
        {
            get
            {
                // シールドヒット・ブレイクエフェクトが君臨者上部に出現するので
                return _isPart ? CharacterController.transform.parent.position : base.ShiledBreakPosition;
            }
        }

        protected override Vector3 GuardAttackPosition
        {
            get
            {
                // ガード時の被ダメージが君臨者上部に出現するので
                return _isPart ? CharacterController.transform.parent.position : base.GuardAttackPosition;
            }
        }

        /// <summary>
        /// Unlike the other anchors this uses BasePosition rather than the parent position.
        /// </summary>
        protected override Vector3 GuardBreakTextPosition
        {
            get
            {
                // ガードブレイクテキストが君臨者上部に出現するので
                return _isPart ? CharacterController.BasePosition : base.GuardBreakTextPosition;
            }
        }

        protected override bool IsSkillPosition
        {
            // Every non-player answers true; players defer to the base rule.
            get { return Character.PlayerType != BattleConstBase.PlayerType.Player || base.IsSkillPosition; }
        }

        protected override Vector3 ChaseParticlePosition
        {
            // Applies to every character, not only parts.
            get { return CharacterController.transform.parent.position + _chaseParticleOffset; }
        }

        public override Vector3 PlayerAttackPosition
        {
            // Ranged attacks keep the base position; melee attacks resolve to the character's
            // BasePosition.
            get { return CharacterController.Attack.Motion.IsRanged ? base.PlayerAttackPosition : CharacterController.BasePosition; }
        }
        public override Vector3 EnemyAttackPosition
        {
            get { return CharacterController.Attack.Motion.IsRanged ? base.EnemyAttackPosition : CharacterController.BasePosition; }
        }

        public override void DropHeart(int heartCount)
        {
            for (var i = 0; i < heartCount; i++)
            {
                // CanDrop is checked again for every heart, so a count of 3 can spawn anywhere
                // from zero to three hearts.
                if (!SingletonMonoBehaviour<BattleManager>.Instance.Heart.CanDrop) continue;
                // Hearts always spawn at the boss's BasePosition, whichever part dropped them.
                SingletonMonoBehaviour<ItemSpawnerController>.Instance.SpawnHeart(BattleManager.Battle.EntityBossController, BattleManager.Battle.EntityBossController.BasePosition);
            }
        }

        public override void SpawnDeadParticle()
        {
            // The boss gets DragonDeadParticle; parts and every other character get the regular
            // DeadParticle.
            SingletonMonoBehaviour<DamageEffectSpawner>.Instance.SpawnDeadParticle(CharacterController,
                _isEntityBoss ? SingletonMonoBehaviour<BattleResourceManager>.Instance.DragonDeadParticle : SingletonMonoBehaviour<BattleResourceManager>.Instance.DeadParticle);
        }
    }
}
