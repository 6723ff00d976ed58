/*
 * Level and experience snapshot in which NeedTotalExp is computed on each read rather than stored,
 * so it always equals Exp plus NeedExp and follows any later change to either. ToString writes
 * every field, including the computed one, between start and end marker strings for logging.
 */
namespace Burst.Shared.Dto.Common
{
    /// <summary>
    /// 経験値情報
    /// オブジェクト作成時にNeedExpとNeedTotalExp以外値設定してください
    /// </summary>
    public class ExpDto
    {
        /// <summary>
        /// レベル
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 肩書き
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 経験値
        /// </summary>
        public int Exp { get; set; }

        /// <summary>
        /// 最大レベルまで必要な経験値
        /// </summary>
        public int NeedExp { get; set; }

        /// <summary>
        /// （現在の経験値＋必要経験値）
        /// </summary>
        public int NeedTotalExp { get { return Exp + NeedExp; } }

        /// <summary>
        /// 最大レベルかどうか
        /// </summary>
        public bool IsMaxLevel { get; set; }

        /// <summary>
        /// Example: Exp 300 and NeedExp 200 log NeedTotalExp:500. The pieces are joined with
        /// spaces, not newlines.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", new[]{
                "########### ExpDto Start ###########",
                string.Format("Level:{0}", Level), 
                string.Format("Name:{0}", Name), 
                string.Format("Exp:{0}", Exp), 
                string.Format("NeedExp:{0}", NeedExp), 
                string.Format("NeedTotalExp:{0}", NeedTotalExp), 
                string.Format("IsMaxLevel:{0}", IsMaxLevel), 
                "########### ExpDto End ###########"
            });
        }
    }
}
