using System.Linq;
using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Character
{
    /// <summary>
    /// パッシブスキルマスタ情報
    /// </summary>
    public class PassiveSkillMasterDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// 識別子
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// スキル名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 説明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// カテゴリー
        /// </summary>
        public BattleConstBase.PassiveSkillType Category { get; set; }

        /// <summary>
        /// 詳細カテゴリー
        /// </summary>
        public long DetailCategory { get; set; }

        /// <summary>
        /// 効果値１
        /// </summary>
        public float EffectValue1 { get; set; }

        /// <summary>
        /// 効果値２
        /// </summary>
        public float EffectValue2 { get; set; }

        /// <summary>
        /// 飾り文字表示インデックス
        /// </summary>
        public int DispOrder { get; set; }

        /// <summary>
        /// Name and Description are excluded from the tokens.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            // DetailCategory is a long here, unlike the int in SkillMasterDto.
            return new object[] { Id, (int)Category, DetailCategory, EffectValue1, EffectValue2, DispOrder };
        }
    }
}
