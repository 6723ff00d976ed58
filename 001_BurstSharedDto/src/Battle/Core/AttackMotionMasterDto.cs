/*
 * Master-data form of an attack motion. It holds a subset of the AbstractAttackMotion fields, with
 * MotionTime as a double instead of a float, and it has no shot, all-target or sound fields.
 */
namespace Burst.Shared.Dto.Battle.Core
{
    public class AttackMotionMasterDto
    {
        public int Id { get; set; }
        public int AttackCount { get; set; }
        public int HitCount { get; set; }
        public int DamagePercentage { get; set; }
        public int DamageEffectId { get; set; }
        public bool IsRanged { get; set; }
        public int GuardBreakAddonRate { get; set; }
        public double MotionTime { get; set; }


        /// <summary>
        /// Joins the eight fields with spaces and no banners. MotionTime is formatted with the
        /// current culture, so 1.5 may print as "1,5" under some cultures.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", new[]
                    {
                        string.Format("Id:{0}", Id),
                        string.Format("AttackCount:{0}", AttackCount),
                        string.Format("HitCount:{0}", HitCount),
                        string.Format("DamagePercentage:{0}", DamagePercentage),
                        string.Format("DamageEffectId:{0}", DamageEffectId),
                        string.Format("IsRanged:{0}", IsRanged),
                        string.Format("GuardBreakAddonRate:{0}", GuardBreakAddonRate),
                        string.Format("MotionTime:{0}", MotionTime),
                    });
        }
    }
}
