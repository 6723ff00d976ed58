/*
 * Extends the shared attack-motion data with burst-only values: extra burst gauge, name and
 * description, an original flag, a background id, and the turn rules for first use and repeat
 * interval. BattleArithmetic reads its hit count, ranged flag, damage effect and sound when an
 * attack is a burst. ToString adds a one-line dump.
 */
using System.Linq;

namespace Burst.Shared.Dto.Battle.Core
{
    public class BurstAttackMotionBase : AbstractAttackMotion
    {
        /// <summary>
        /// 追加バーストゲージ数
        /// </summary>
        public int AdditionalBurstGauge { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 説明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// オリジナルフラグ
        /// </summary>
        public bool IsOriginal { get; set; }

        /// <summary>
        /// 背景ID
        /// </summary>
        public int BackGroundId { get; set; }

        /// <summary>
        /// 何ターン目から使用可能かの条件
        /// </summary>
        public int FirstCastTurn { get; set; }

        /// <summary>
        /// ターン使用間隔（1は毎ターン、2は1ターンおきに、3は2ターンおきに）
        /// </summary>
        public int CastTurn { get; set; }

        /// <summary>
        /// Dumps the inherited motion values, including IsAllTarget and GuardBreakAddonRate,
        /// together with AdditionalBurstGauge, IsOriginal and BackGroundId. They are joined by
        /// spaces into one line between Start and End markers.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", new[]
            {
                "########### BurstAttackMotionBase Start ###########",
                string.Format("Id:{0}", this.Id),
                string.Format("AttackCount:{0}", this.AttackCount),
                string.Format("HitCount:{0}", this.HitCount),
                string.Format("DamagePercentage:{0}", this.DamagePercentage),
                string.Format("ShotSpeed:{0}", this.ShotSpeed),
                string.Format("ShotEffectId:{0}", this.ShotEffectId),
                string.Format("DamageEffectId:{0}", this.DamageEffectId),
                string.Format("IsRanged:{0}", this.IsRanged),
                string.Format("GuardBreakAddonRate:{0}", this.GuardBreakAddonRate),
                string.Format("MotionTime:{0}", this.MotionTime),
                string.Format("SoundEffectId:{0}", this.SoundEffectId),
                string.Format("AdditionalBurstGauge:{0}", this.AdditionalBurstGauge),
                string.Format("IsAllTarget:{0}", this.IsAllTarget),
                string.Format("IsOriginal:{0}", this.IsOriginal),
                string.Format("BackGroundId:{0}", this.BackGroundId),
                "########### BurstAttackMotionBase End ###########"
            });
        }
    }
}
