/*
 * Each factory returns a new Api that holds one relative endpoint path. The parameter and result
 * types exist only as type arguments and are not stored, so Path is the only runtime data.
 */
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Quest;

namespace Assets.Scripts.Core.Utility
{
    /// <summary>
    /// バトルのAPIアクセスパス。送るパラメータと受け取る結果の型を持つ
    /// </summary>
    public static class ApiUrl
    {
        /// <summary>
        /// The type arguments are used only as compile-time tags for the request and response
        /// types.
        /// </summary>
        public sealed class Api<TParameter, TResult>
        {
            public Api(string path)
            {
                Path = path;
            }

            public string Path { get; private set; }
        }

        public static Api<UseApOrTicketParameter, UseApOrTicketResultDto> UseApOrTicket()
        {
            return new Api<UseApOrTicketParameter, UseApOrTicketResultDto>("api/QuestApi/UseApOrTicket");
        }

        public static Api<QuestResultParameter, QuestResultDto> QuestResult()
        {
            return new Api<QuestResultParameter, QuestResultDto>("api/QuestApi/QuestResult");
        }

        public static Api<ContinueBattleParameter, ContinueBattleResultDto> ContinueBattle()
        {
            return new Api<ContinueBattleParameter, ContinueBattleResultDto>("api/BattleApi/ContinueBattle");
        }
    }
}
