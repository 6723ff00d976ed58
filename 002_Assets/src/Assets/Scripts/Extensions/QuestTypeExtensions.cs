/*
 * Turns a QuestType into text: either its enum member name, or its integer value passed to an int
 * BurstToString extension.
 */
using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Extensions
{
    public static class QuestTypeExtensions
    {
        /// <summary>
        /// クエスト種別の名前
        /// </summary>
        public static string GetQuestTypeName(this QuestType source)
        {
            // Undefined values print as their number.
            return source.ToString();
        }

        /// <summary>
        /// クエスト種別の番号の文字列
        /// </summary>
        public static string BurstToString(this QuestType source)
        {
            return ((int)source).BurstToString();
        }
    }
}
