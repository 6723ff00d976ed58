/*
 * Describes a character offered in the tutorial, with its master data, star counts for HP, attack,
 * defense and hit rate, and a description, and lists them as text.
 */
using Burst.Shared.Dto.Character;
using System;
using System.Linq;

namespace Burst.Shared.Dto.Top
{
    /// <summary>
    /// チュートリアル用キャラクターDTOクラス
    /// </summary>
    public class TutorialCharacterDto
    {
        /// <summary>
        /// キャラクターマスタ
        /// </summary>
        public CharacterMasterDto CharacterMaster { get; set; }
        /// <summary>
        /// Hp星数
        /// </summary>
        public int HpStar { get; set; }
        /// <summary>
        /// 攻撃力星数
        /// </summary>
        public int AttackStar { get; set; }
        /// <summary>
        /// 防御力星数
        /// </summary>
        public int DefenseStar { get; set; }
        /// <summary>
        /// 命中率星数
        /// </summary>
        public int HitStar { get; set; }
        /// <summary>
        /// 説明文
        /// </summary>
        public string Description { get; set; }

        public override string ToString()
        {
            // Eight lines joined with Environment.NewLine: start banner, six property lines and
            // end banner; CharacterMaster prints through its own ToString, and a null master or
            // description leaves its label with nothing after it.
            return string.Join(
                Environment.NewLine,
                "########### TutorialCharacterDto Start ###########",
                $"CharacterMaster:{CharacterMaster}",
                $"HpStar:{HpStar}",
                $"AttackStar:{AttackStar}",
                $"DefenseStar:{DefenseStar}",
                $"HitStar:{HitStar}",
                $"Description:{Description}",
                "########### TutorialCharacterDto End ###########"
                );
        }
    }
}
