/*
 * Names the HTTP request headers through which the client sends its access token, platform and app
 * version.
 */
namespace Burst.Shared
{
    public class RequestHeaderKeys
    {
        /// <summary>ヘッダのキー(アクセストークン)</summary>
        public const string AccessToken = "X-AccessToken";
        /// <summary>ヘッダのキー(プラットフォーム)</summary>
        public const string Platform = "X-Platform";
        /// <summary>ヘッダのキー(アプリバージョン)</summary>
        public const string AppVersion = "X-AppVersion";
    }
}
