/*
 * Extension methods on FlexibleAppSettingsItem that build official-site URLs by joining
 * ClientConst.OfficialSiteBaseUrl, through UrlCombine, with a relative path taken from the
 * settings. Every method returns the bare base URL when the settings are null. GetSctlUrl and
 * GetTermsOfUseUrl choose their path by Application.platform, while GetFdmlUrl and
 * GetPrivacyPolicyUrl use one path on every platform.
 */
#pragma warning disable 618
#pragma warning disable 612
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Configuration;
using UnityEngine;

namespace Assets.Scripts.Core.Utility
{
    public static class OfficialSiteUtil
    {
        public static string GetFdmlUrl(this FlexibleAppSettingsItem settings) {
            if (settings == null) {
                return ClientConst.OfficialSiteBaseUrl;
            }

            return ClientConst.OfficialSiteBaseUrl.UrlCombine(settings.FdmlUrl);
        }

        public static string GetSctlUrl(this FlexibleAppSettingsItem settings)
        {
            if (settings == null) {
                return ClientConst.OfficialSiteBaseUrl;
            }

            // Android and iPhone each get their own path; every other platform, including the two
            // listed, gets only the base URL.
            switch (Application.platform) {
                case RuntimePlatform.Android:
                    return ClientConst.OfficialSiteBaseUrl.UrlCombine(settings.AndroidSctlUrl);
                case RuntimePlatform.IPhonePlayer:
                    return ClientConst.OfficialSiteBaseUrl.UrlCombine(settings.IosSctlUrl);
                case RuntimePlatform.PS3:
                case RuntimePlatform.XBOX360:
                default:
                    return ClientConst.OfficialSiteBaseUrl;
            }
        }

        public static string GetTermsOfUseUrl(this FlexibleAppSettingsItem settings) {
            if (settings == null) {
                return ClientConst.OfficialSiteBaseUrl;
            }

            // Unlike GetSctlUrl, platforms other than Android and iPhone fall back to the iOS
            // terms path rather than the bare base URL.
            switch (Application.platform) {
                case RuntimePlatform.Android:
                    return ClientConst.OfficialSiteBaseUrl.UrlCombine( settings.AndroidTermsOfUseUrl);
                case RuntimePlatform.IPhonePlayer:
                    return ClientConst.OfficialSiteBaseUrl.UrlCombine(settings.IosTermsOfUseUrl);
                case RuntimePlatform.PS3:
                case RuntimePlatform.XBOX360:
                default:
                    return ClientConst.OfficialSiteBaseUrl.UrlCombine(settings.IosTermsOfUseUrl);
            }
        }

        public static string GetPrivacyPolicyUrl(this FlexibleAppSettingsItem settings) {
            if (settings == null) {
                return ClientConst.OfficialSiteBaseUrl;
            }

            return ClientConst.OfficialSiteBaseUrl.UrlCombine(settings.PrivacyPolicyUrl);
        }
    }
}
