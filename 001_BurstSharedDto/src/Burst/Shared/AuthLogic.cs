/*
 * Builds SHA-256 hex tokens that tie a device GUID and a URL to a list of values, for request
 * parameters (IPostParameter) and response DTOs (IApiResultDto). Each token hashes the per-device
 * salt, then the URL, then the non-null values joined by "-", with DateTime values first turned
 * into Unix seconds. The salt is itself a hash of SaltSecret followed by the GUID, so the same URL
 * and values give different tokens on different devices.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Burst.Shared.Dto;

namespace Burst.Shared
{
    public static class AuthLogic
    {
        private static readonly DateTime UnixEpochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private const string SaltSecret = "YOUR_SALT_SECRET";

        public static string CreatePostToken(string deviceGuid, string url, IPostParameter param = null)
        {
            // A null GUID or URL is treated as empty, so neither the salt nor the concatenation
            // sees null.
            deviceGuid = deviceGuid ?? "";
            url = url ?? "";
            var salt = Salt(deviceGuid);
            var header = string.Empty;
            using (var algorithm = SHA256.Create())
            {
                if (param == null)
                {
                    return Hash(header + salt + url, algorithm);
                }
                else
                {
                    // Null entries are dropped before joining, so values {5, null, 7} join as
                    // "5-7", the same as {5, 7}.
                    var values = param.TokenProperties()
                        .Where(x => x != null)
                        .Select(x =>
                        {
                            var dt = x as DateTime?;
                            // A boxed DateTime unboxes into DateTime? and becomes Unix seconds;
                            // anything else uses its own ToString, so an enum contributes its
                            // member name.
                            return dt.HasValue ? ToUnixTime(dt.Value).ToString() : x.ToString();
                        })
                        .ToArray();

                    return Hash(header + salt + url + string.Join("-", values), algorithm);
                }
            }
        }

        /// <summary>
        /// Builds the same string shape as CreatePostToken but reads the values from a response
        /// DTO; with dto null only the salt and URL are hashed.
        /// </summary>
        public static string CreateResponseToken(string deviceGuid, string url, IApiResultDto dto = null)
        {
            deviceGuid = deviceGuid ?? "";
            url = url ?? "";
            var salt = Salt(deviceGuid);
            var header = string.Empty;
            using (var algorithm = SHA256.Create())
            {
                if (dto == null)
                {
                    return Hash(header + salt + url, algorithm);
                }
                else
                {
                    var values = dto.TokenProperties()
                        .Where(x => x != null)
                        .Select(x =>
                        {
                            var dt = x as DateTime?;
                            return dt.HasValue ? ToUnixTime(dt.Value).ToString() : x.ToString();
                        })
                        .ToArray();

                    return Hash(header + salt + url + string.Join("-", values), algorithm);
                }
            }
        }

        private static string Salt(string str)
        {
            return Hash(SaltSecret + str);
        }

        private static string Hash(string str, HashAlgorithm algorithm)
        {
            var hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(str));
            // BitConverter gives "AB-01-..."; lowercasing and removing the dashes leaves 64
            // lowercase hex characters for a SHA-256 digest.
            return BitConverter.ToString(hash).ToLower().Replace("-", string.Empty);
        }

        private static string Hash(string str)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(str));
                return BitConverter.ToString(hash).ToLower().Replace("-", string.Empty);
            }
        }

        private static long ToUnixTime(this DateTime datetime)
        {
            // The value is converted to UTC before subtracting the epoch, and the long cast drops
            // the fraction, so 00:01:30.9 UTC on 1970-01-01 gives 90.
            return (long)datetime.ToUniversalTime().Subtract(UnixEpochDateTime).TotalSeconds;
        }
    }
}
