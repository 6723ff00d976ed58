/*
 * Carries an API call's outcome, error details and payload, and signs the response by handing the
 * payload to AuthLogic.CreateResponseToken together with the device GUID and path.
 */
using System;
using Burst.Shared.Dto;

namespace Burst.Shared
{
    public class ApiActionResult
    {
        public int ApiErrorCode;

        /// <summary>
        /// エラーか？
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// データ
        /// </summary>
        public Object Data { get; set; }

        /// <summary>
        /// Responseヘッダーに付与する署名を作成して返します
        /// </summary>
        public string GetToken(string deviceGuid, string path)
        {
            // If Data does not implement IApiResultDto, the as-cast yields null and the token
            // covers only the salt and the path.
            return AuthLogic.CreateResponseToken(deviceGuid, path, Data as IApiResultDto);
        }
    }
}
