/*
 * An abstract base holds the settable fields of one attack motion: counts, damage percentage, shot
 * and damage effects, targeting and ranged flags, the guard-break bonus, timing and sound. A
 * concrete subclass adds only a ToString dump. Values enter only through the property setters, and
 * nothing here checks or derives them.
 */
namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// Every property is a plain auto-property, so an unset int is 0, a float is 0 and a bool is
    /// false.
    /// </summary>
    public abstract class AbstractAttackMotion
    {
        public int Id { get; set; }
        public int AttackCount { get; set; }
        public int HitCount { get; set; }
        public int DamagePercentage { get; set; }
        public float ShotSpeed { get; set; }
        public int ShotEffectId { get; set; }
        public int DamageEffectId { get; set; }
        public bool IsAllTarget { get; set; }
        public bool IsRanged { get; set; }
        public int GuardBreakAddonRate { get; set; }
        public float MotionTime { get; set; }
        public int SoundEffectId { get; set; }
    }

    public class AttackMotionBase : AbstractAttackMotion
    {
        /// <summary>
        /// The fields are joined by single spaces between a start banner and an end banner, so the
        /// whole dump is one line. ShotSpeed and MotionTime go through string.Format without a
        /// provider, so they use the current culture's decimal separator.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", new[]
            {
                "########### AttackMotionBase Start ###########",
                string.Format("Id:{0}", Id),
                string.Format("AttackCount:{0}", AttackCount),
                string.Format("HitCount:{0}", HitCount),
                string.Format("DamagePercentage:{0}", DamagePercentage),
                string.Format("ShotSpeed:{0}", ShotSpeed),
                string.Format("ShotEffectId:{0}", ShotEffectId),
                string.Format("DamageEffectId:{0}", DamageEffectId),
                string.Format("IsAllTarget:{0}", IsAllTarget),
                string.Format("IsRanged:{0}", IsRanged),
                string.Format("GuardBreakAddonRate:{0}", GuardBreakAddonRate),
                string.Format("MotionTime:{0}", MotionTime),
                string.Format("SoundEffectId:{0}", SoundEffectId),
                "########### AttackMotionBase End ###########",
            });
        }
    }
}
