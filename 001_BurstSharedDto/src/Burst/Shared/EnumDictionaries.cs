/*
 * Holds a static lookup table from AppCode.EquipCategory values to strings, shared by all callers.
 */
using System.Collections.Generic;
using Burst.Shared.Common;

namespace Burst.Shared
{
    public static class EnumDictionaries
    {
        /// <summary>
        /// 装備カテゴリ
        /// </summary>
        public static readonly Dictionary<AppCode.EquipCategory, string> EquipCategories = new Dictionary<AppCode.EquipCategory, string>()
        {
        };
    }
}
