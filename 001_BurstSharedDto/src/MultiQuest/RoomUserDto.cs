using Burst.Shared.Dto.Character;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.MultiQuest
{
    /// <summary>
    /// ルームに参加するユーザーのDTO
    /// </summary>
    public class RoomUserDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// ConnectionId
        /// </summary>
        public string ConnectionId { get; set; }

        /// <summary>
        /// ルームID
        /// </summary>
        public string RoomId { get; set; }

        /// <summary>
        /// OrderNumber
        /// </summary>
        public int OrderNumber { get; set; }

        /// <summary>
        /// ホストプレイヤーか？
        /// </summary>
        public bool IsHost { get { return RoomId == Uid.ToString(); } }

        /// <summary>
        /// シーンの状態 誰がどのシーンを表示しているか
        /// </summary>
        public string SceneState { get; set; }

        /// <summary>
        /// リザルト画面を読み込める状態か
        /// </summary>
        public bool CanLoadBattleResult { get; set; }

        /// <summary>
        /// 戦闘パラメーターを受領したか
        /// </summary>
        public bool IsReceivedBattleParameter { get; set; }

        /// <summary>
        /// ユーザーId
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// ユーザー名
        /// </summary>
        public string UserName { get; set; }
        
        /// <summary>
        /// ユーザーランク
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// アリーナランク(称号)名
        /// </summary>
        public string ArenaRankName { get; set; }

        /// <summary>
        /// 編成位置
        /// プレイヤーのリーダー位置-1
        /// </summary>
        public int DeckPosition { get; set; }

        /// <summary>
        /// ユーザー装備キャラクターDto
        /// </summary>
        /// <remarks>ユーザー装備キャラクターIDだけでは正しい画像IDを
        /// 取得できないことがあるので、そのためのパラメータ
        /// 現在はリーダーキャラクター用のみ</remarks>
        public UserEquipCharacterDto UserCharacterDto { get; set; }

        /// <summary>
        /// ユーザー編成キャラクター情報
        /// </summary>
        /// <remarks>
        /// 編成1番目のキャラクターのみ。
        /// リーダーキャラクターと同一でユーザー装備キャラクターDtoのみ取得する。
        /// </remarks>
        public Burst.Shared.Dto.User.UserDeckDto UserDeck { get; set; }

        /// <summary>
        /// AccessTokenに使用するプロパティを格納した配列
        /// </summary>
        public object[] TokenProperties()
        {
            // The order of these values is the token layout, so reordering, adding or removing one
            // changes every token built from this object. IsHost is derived rather than stored: it
            // is true only when RoomId equals Uid as text, e.g. Uid 123 and RoomId "123".
            // SceneState, UserName, Rank and ArenaRankName are not part of the token.
            var properties = new List<object>()
            {
                ConnectionId,
                RoomId,
                OrderNumber,
                IsHost,
                CanLoadBattleResult,
                IsReceivedBattleParameter,
                Uid,
                DeckPosition,
            };
            // Nested values are appended only when the object is present, so a null
            // UserCharacterDto makes the array shorter instead of leaving a placeholder.
            if (UserCharacterDto != null)
                properties.AddRange(UserCharacterDto.TokenProperties());
            // UserDeck values always come after the character values when both are set.
            if (UserDeck != null)
                properties.AddRange(UserDeck.TokenProperties());
            return properties.ToArray();
        }
    }
}
