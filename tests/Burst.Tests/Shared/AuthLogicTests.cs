/*
 * Checks AuthLogic's post and response tokens against a token rebuilt here with SHA-256. Expected
 * computes the hash chain described in its comment, and Sha gives lowercase hex. The tests pass
 * real parameter DTOs or the Values helper to cover no parameter, null text, dates and null
 * values.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Burst.Shared;
using Burst.Shared.Dto;
using Burst.Shared.Dto.PresentBox;
using Xunit;

namespace Burst.Tests.Shared
{
    public class AuthLogicTests
    {
        private const string Url = "http://127.0.0.1/api/Trade/Select";

        private static string Sha(string s) =>
            string.Concat(SHA256.HashData(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));

        // token = sha256(sha256(secret + device) + url + values joined by "-"), lowercase hex
        private static string Expected(string device, string url, string values) =>
            Sha(Sha("YOUR_SALT_SECRET" + device) + url + values);

        /// <summary>
        /// Implements both interfaces so one helper can be passed to both the post and response
        /// methods. It returns its constructor arguments, in order, as the token properties.
        /// </summary>
        private sealed class Values : IPostParameter, IApiResultDto
        {
            private readonly object[] _values;
            public Values(params object[] values) { _values = values; }
            public object[] TokenProperties() => _values;
        }

        [Fact]
        public void PostToken_HashesSaltUrlAndParameterValues()
        {
            var token = AuthLogic.CreatePostToken("device-1", Url, new TradeEvolutionItemDto { Id = 3, ItemCount = 7 });

            Assert.Equal(Expected("device-1", Url, "3-7"), token);
            Assert.Matches("^[0-9a-f]{64}$", token);
        }

        [Fact]
        public void PostToken_Branches()
        {
            // no parameter: salt + url only
            Assert.Equal(Expected("d", Url, ""), AuthLogic.CreatePostToken("d", Url));
            // null device and url count as empty text
            Assert.Equal(Expected("", "", ""), AuthLogic.CreatePostToken(null, null));
            // dates go in as whole unix seconds
            var date = new DateTime(1970, 1, 1, 0, 1, 40, 900, DateTimeKind.Utc);
            // The date is 100.9 seconds after the Unix epoch and counts as 100, because the
            // fraction is dropped.
            Assert.Equal(Expected("d", Url, "True-100-x"), AuthLogic.CreatePostToken("d", Url, new Values(true, date, "x")));
            // null values are dropped (the id here is null)
            Assert.Equal(Expected("d", Url, "True"),
                AuthLogic.CreatePostToken("d", Url, new PresentListParameter { IsReceived = true, MinDisplayedId = null }));
        }

        [Fact]
        public void ResponseToken_IsBuiltLikeThePostToken()
        {
            var date = new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc);
            // One day after the epoch is 86400 seconds, and the null in the middle is dropped,
            // leaving 5-86400.
            Assert.Equal(Expected("d", Url, "5-86400"), AuthLogic.CreateResponseToken("d", Url, new Values(5, null, date)));
            // A null device counts as empty text, as it does for the post token.
            Assert.Equal(Expected("", Url, ""), AuthLogic.CreateResponseToken(null, Url));
        }
    }
}
