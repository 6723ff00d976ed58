/*
 * Carries an exception reported from the Unity client, with device, app and scene details, and
 * renders it as text in two layouts. ToString lists "Key:value" lines with Condition in fourth
 * place. ToMailString starts with the raw Condition and Trace, then gives the labelled fields,
 * each followed by a blank line.
 */
using System;
using System.Linq;

namespace Burst.Shared.NotGaming.Dto
{
    /// <summary>
    /// Unity側の例外をサーバへ送信するDTO
    /// </summary>
    public class UnityUnhandledExceptionDto
    {
        /// <summary>
        /// Count is nullable, and both text forms print it through Count ?? 0, so a missing count
        /// shows as "ErrorCount:0"; a null Uid prints as an empty value instead.
        /// </summary>
        public int? Count { get; set; }
        public string DeviceModel { get; set; }
        public string OperatingSystem { get; set; }
        public string AppVersion { get; set; }
        public string AppEnvironment { get; set; }
        public string Platform { get; set; }
        public int? Uid { get; set; }
        public string Condition { get; set; }
        public string Trace { get; set; }
        public string SceneName { get; set; }

        public override string ToString()
        {
            var crlf = Environment.NewLine;
            return string.Join(crlf,  new[]
            {
                string.Format("ErrorCount:{0}", (Count ?? 0)),
                string.Format("DeviceModel:{0}", DeviceModel),
                string.Format("OperatingSystem:{0}", OperatingSystem),
                string.Format("Condition:{0}", Condition),
                string.Format("AppVersion:{0}", AppVersion),
                string.Format("AppEnvironment:{0}", AppEnvironment),
                string.Format("Platform:{0}", Platform),
                string.Format("Uid:{0}", Uid),
                string.Format("Trace:{0}", Trace),
                string.Format("SceneName:{0}", SceneName)
            });
        }

        /// <summary>
        /// The joined array has 19 entries, alternating content and empty strings, so the fields
        /// are separated by blank lines; a null Condition or Trace becomes an empty line.
        /// </summary>
        public string ToMailString()
        {
            var crlf = Environment.NewLine;
            return string.Join(crlf, new[]
            {
                Condition,
                "",
                Trace,
                "",
                string.Format("ErrorCount:{0}", (Count ?? 0)),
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
                string.Format("Uid:{0}", Uid),
                "",
                string.Format("SceneName:{0}", SceneName)
            });
        }
    }
}
