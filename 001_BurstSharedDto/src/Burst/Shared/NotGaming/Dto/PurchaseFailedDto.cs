/*
 * Carries the device, app and error details of a failed purchase and renders them as text in two
 * layouts. ToString writes one "Key:value" line per field in a fixed order, while ToMailString
 * leads with the message and stack trace and puts a blank line between entries.
 */
using System;
using System.Linq;

namespace Burst.Shared.NotGaming.Dto
{
    /// <summary>
    /// 購入失敗時に送信するDTO
    /// </summary>
    public class PurchaseFailedDto
    {
        public string DeviceModel { get; set; }
        public string OperatingSystem { get; set; }
        public string AppVersion { get; set; }
        public string AppEnvironment { get; set; }
        public string Platform { get; set; }
        /// <summary>
        /// Uid is nullable; when it is null, string.Format writes nothing after "Uid:".
        /// </summary>
        public int? Uid { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }

        public override string ToString()
        {
            // Environment.NewLine depends on the platform, so the separator is CRLF on Windows and
            // LF elsewhere.
            return string.Join(Environment.NewLine, new[]
            {
                string.Format("DeviceModel:{0}", DeviceModel),
                string.Format("OperatingSystem:{0}", OperatingSystem),
                string.Format("AppVersion:{0}", AppVersion),
                string.Format("AppEnvironment:{0}", AppEnvironment),
                string.Format("Platform:{0}", Platform),
                string.Format("Uid:{0}", Uid),
                string.Format("Message:{0}", Message),
                string.Format("StackTrace:{0}", StackTrace)
            });
        }

        /// <summary>
        /// Message and StackTrace go in raw, without labels, and string.Join turns a null one into
        /// an empty line.
        /// </summary>
        public string ToMailString()
        {
            var crlf = Environment.NewLine;
            return string.Join(crlf, new[]
            {
                Message,
                "",
                StackTrace,
                "",
                string.Format("DeviceModel:{0}", DeviceModel),
                "",
                string.Format("OperatingSystem:{0}", OperatingSystem),
                "",
                string.Format("AppVersion:{0}", AppVersion),
                "",
                string.Format("AppEnvironment:{0}", AppEnvironment),
                "",
                string.Format("Platform:{0}", Platform),
                "",
                string.Format("Uid:{0}", Uid)
            });
        }
    }
}
