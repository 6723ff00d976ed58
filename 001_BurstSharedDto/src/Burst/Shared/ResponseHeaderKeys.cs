/*
 * Names the HTTP response headers for a forced update and its URL, account transfer, user
 * restriction and a response token.
 */
namespace Burst.Shared
{
    /// <summary>
    /// These keys are upper case and the request keys are mixed case; HTTP header names compare
    /// case-insensitively.
    /// </summary>
    public class ResponseHeaderKeys
    {
        /// <summary>ヘッダのキー(Unityアプリが強制アップデートされる)</summary>
        public const string ForcedUpdate = "X-FORCEDUPDATE";
        /// <summary>ヘッダのキー(アカウント移行が発生した)</summary>
        public const string UserDataTransferred = "X-USERDATATRANSFERRED";
        /// <summary>ヘッダのキー(Unityアプリが強制アップデート時の書き換え後URL)</summary>
        public const string ForcedUpdateUrl = "X-FORCEDUPDATEURL";
        /// <summary>ユーザー制限</summary>
        public const string DisallowUser = "X-DISALLOWUSER";
        /// <summary>ヘッダのキー(トークン)</summary>
        public const string ResponseToken = "X-RESPONSETOKEN";
    }
}
