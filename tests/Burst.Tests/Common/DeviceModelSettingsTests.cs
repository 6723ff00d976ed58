/*
 * Checks that the settings DeviceModelSettingsFactory builds for a model string set both the
 * app-wide background loading priority at start-up and a WWW request's thread priority. Only the
 * exact string "SHARP 305SH" gives Low; the same name in lowercase gives Normal, so the match is
 * case-sensitive.
 */
using Burst.Tests.Start;
using Core.DeviceModelSettings;
using UnityEngine;
using Xunit;

namespace Burst.Tests.Common
{
    public class DeviceModelSettingsTests
    {
        /// <summary>
        /// Only the model named exactly gets low loading priority at start-up and on each request.
        /// </summary>
        [Theory]
        [InlineData("SHARP 305SH", ThreadPriority.Low)]
        [InlineData("sharp 305sh", ThreadPriority.Normal)]
        public void OnlyTheNamedModelLowersTheLoadingPriority(string model, ThreadPriority expected)
        {
            // Starts from Normal, so Low can only come from the settings.
            Application.backgroundLoadingPriority = ThreadPriority.Normal;
            // The WWW only serves as an object whose priority WwwSetting can change.
            using (var www = new WWW(StartHost.Server.BaseUrl + "api/none"))
            {
                var settings = DeviceModelSettingsFactory.Create(model);
                settings.StartUpSetting();
                settings.WwwSetting(www);

                Assert.Equal(expected, Application.backgroundLoadingPriority);
                Assert.Equal(expected, www.threadPriority);
            }
            // The priority is app-wide, so it is put back for later tests.
            Application.backgroundLoadingPriority = ThreadPriority.Normal;
        }
    }
}
