/*
 * The API result of a second-round HP recovery, carrying the diamond information together with the
 * IApiResultDto error fields. Its shape and token values match UserGvGFirstRoundRecoveryDto.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Quest;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// 2回戦のHP回復申請(ダイヤ消費回数)情報
    /// </summary>
    public class UserGvGSecondRoundRecoveryDto : IApiResultDto
    {
        #region HitPointRecovery

        /// <summary>
        /// 所持ダイヤ情報
        /// </summary>
        public DiamondDto Diamond { get; set; }

        #endregion

        #region BaseApi

        /// <summary>
        /// エラーコード
        /// </summary>
        public BattleApiErrorCode ErrorCode { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 情報を暗号化を行う際にAuthorizationTokenに取り込むパラメーターを記載する
        /// 並び順が異なると署名の検証ができない
        /// </summary>
        public object[] TokenProperties()
        {
            // Diamond is the only token value, so the signed content covers none of the error
            // fields. A null Diamond becomes a null element.
            return new object[] { this.Diamond };
        }
        #endregion
    }
}
