using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.Battle.Core;

namespace Burst.Shared.Dto.Character
{
    /// <summary>
    /// キャラクターマスタ情報
    /// </summary>
    public class CharacterMasterDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// 識別子
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// キャラクター名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 世界観ID
        /// </summary>
        public int SeriesId { get; set; }

        /// <summary>
        /// 国ID
        /// </summary>
        public int CountryId { get; set; }

        /// <summary>
        /// 武器タイプ
        /// </summary>
        public int WeaponType { get; set; }

        /// <summary>
        /// 希少度
        /// </summary>
        public int Rarity { get; set; }

        /// <summary>
        /// 属性
        /// </summary>
        public ElementType Element { get; set; }

        /// <summary>
        /// 消費コスト
        /// </summary>
        public int Cost { get; set; }

        /// <summary>
        /// スキル
        /// </summary>
        public int SkillId { get; set; }

        /// <summary>
        /// パッシブスキル
        /// </summary>
        public int[] PassiveSkillIds { get; set; }

        /// <summary>
        /// バーストアタック
        /// </summary>
        public int BurstAttackId { get; set; }

        /// <summary>
        /// 体力（最小）
        /// </summary>
        public int MinHp { get; set; }

        /// <summary>
        /// 体力（最大）
        /// </summary>
        public int MaxHp { get; set; }

        /// <summary>
        /// 体力プラス値（最大）
        /// </summary>
        public int MaxPlusHp { get; set; }

        /// <summary>
        /// 攻撃力（最小）
        /// </summary>
        public int MinAttack { get; set; }

        /// <summary>
        /// 攻撃力（最大）
        /// </summary>
        public int MaxAttack { get; set; }

        /// <summary>
        /// 攻撃力プラス値（最大）
        /// </summary>
        public int MaxPlusAttack { get; set; }

        /// <summary>
        /// 防御値（最小）
        /// </summary>
        public int MinDefense { get; set; }

        /// <summary>
        /// 防御値（最大）
        /// </summary>
        public int MaxDefense { get; set; }

        /// <summary>
        /// 防御値プラス値（最大）
        /// </summary>
        public int MaxPlusDefense { get; set; }

        /// <summary>
        /// 盾破壊率
        /// </summary>
        public int ShieldBreakRate { get; set; }

        /// <summary>
        /// 攻撃回数
        /// </summary>
        public int AttackCount { get; set; }

        /// <summary>
        /// キャラクター使用タイプ（仕様書参照）
        /// </summary>
        public CharacterUseType CharacterUseType { get; set; }

        /// <summary>
        /// スキルマスタ
        /// </summary>
        public SkillMasterDto SkillMasterDto { get; set; }

        /// <summary>
        /// パッシブスキルマスタ
        /// </summary>
        public PassiveSkillMasterDto[] PassiveSkillMasters { get; set; }

        /// <summary>
        /// バーストアタックマスタ
        /// </summary>
        public BurstAttackMasterDto BurstAttackMasterDto { get; set; }

        /// <summary>
        /// アタックタイミングマスタ
        /// </summary>
        public AttackMotionMasterDto[] AttackMotionMasters { get; set; }

        public override string ToString()
        {
            return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        /// <summary>
        /// The order is fixed; optional sections follow in the order skill, passive ids, passive
        /// masters, burst attack, and absent ones are skipped, so the token count varies.
        /// </summary>
        public object[] TokenProperties()
        {
            var tokens = new List<object>
            {
                Id,
                SeriesId,
                CountryId,
                WeaponType,
                Rarity,
                (int)Element,
                Cost,
                SkillId,
                BurstAttackId,
                MinHp,
                MaxHp,
                MaxPlusHp,
                MinAttack,
                MaxAttack,
                MaxPlusAttack,
                MinDefense,
                MaxDefense,
                MaxPlusDefense,
                ShieldBreakRate,
                AttackCount,
                CharacterUseType
            };
            if (SkillMasterDto != null)
            {
                tokens.AddRange(SkillMasterDto.TokenProperties());
            }
            if (PassiveSkillIds != null)
            {
                // Ids are added as strings, one token each.
                tokens.AddRange(PassiveSkillIds.Select(x => x.ToString()).ToArray());
            }
            if (PassiveSkillMasters != null)
            {
                // Each passive skill's values are added one token each, as the skill master's are.
                tokens.AddRange(PassiveSkillMasters.SelectMany(x => x.TokenProperties()).ToArray());
            }
            if (BurstAttackMasterDto != null)
            {
                tokens.AddRange(BurstAttackMasterDto.TokenProperties());
            }
            return tokens.ToArray();
        }
    }
}
