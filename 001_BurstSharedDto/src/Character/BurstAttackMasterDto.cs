using System.Linq;

namespace Burst.Shared.Dto.Character
{
    /// <summary>
    /// バーストアタックマスタ情報
    /// </summary>
    public class BurstAttackMasterDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// 識別子
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// バースト名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 説明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 攻撃回数
        /// </summary>
        public int HitCount { get; set; }

        /// <summary>
        /// ダメージエフェクト
        /// </summary>
        public int DamageEffectId { get; set; }

        /// <summary>
        /// ダメージ割合
        /// </summary>
        public int DamagePercentage { get; set; }

        /// <summary>
        /// 追加バーストゲージ量
        /// </summary>
        public int AdditionalBurstGauge { get; set; }

        /// <summary>
        /// 詠唱ターン
        /// </summary>
        public int CastTurn { get; set; }

        /// <summary>
        /// 全体攻撃かどうか
        /// </summary>
        public bool IsAllTarget { get; set; }

        /// <summary>
        /// オリジナル技かどうか
        /// </summary>
        public bool IsOriginal { get; set; }

        /// <summary>
        /// サウンド演出
        /// </summary>
        public int SoundEffectId { get; set; }

        /// <summary>
        /// バースト時の背景演出
        /// </summary>
        public int BackGroundId { get; set; }

        /// <summary>
        /// Name and Description are not tokenized, so text never enters the token string.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        /// <summary>
        /// The bools format as True or False in the token string.
        /// </summary>
        public object[] TokenProperties()
        {
            return new object[]
            {
                Id,
                HitCount,
                DamageEffectId,
                DamagePercentage,
                AdditionalBurstGauge,
                CastTurn,
                IsAllTarget,
                IsOriginal,
                SoundEffectId,
                BackGroundId
            };
        }
    }
}
