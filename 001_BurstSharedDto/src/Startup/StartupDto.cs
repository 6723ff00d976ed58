/*
 * Startup payload that carries the flexible app settings item, a debug date, and a flag saying
 * whether that debug date is in use.
 */
using System;
using Burst.Shared.Dto.Configuration;

namespace Burst.Shared.Dto.Startup
{
    public class StartupDto
    {
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }  //アプリファイル版フレキシブル設定
        public DateTime DebugDate { get; set; }  //デバッグ用日時
        public bool IsDebugDate { get; set; }  //デバッグ用日時
    }
}
