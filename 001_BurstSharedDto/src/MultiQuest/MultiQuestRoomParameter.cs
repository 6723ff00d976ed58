using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Quest;

namespace Burst.Shared.Dto.MultiQuest
{
    /// <summary>
    /// マルチクエストルームパラメータ
    /// </summary>
    public class MultiQuestRoomParameter
    {
        /// <summary>
        /// SignalRサーバーURL
        /// </summary>
        public string SocketServerUrl { get; set; }

        /// <summary>
        /// ホストプレイヤーUID
        /// </summary>
        public int HostUid { get; set; }

        /// <summary>
        /// チームID
        /// </summary>
        public long TeamId { get; set; }

        /// <summary>
        /// ホスト名
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// パスコード
        /// </summary>
        public string PassCode { get; set; }

        /// <summary>
        /// 重複防止用のユニークなID
        /// </summary>
        public long UniqueId { get; set; }

        /// <summary>
        /// プレイヤーのデッキポジション
        /// </summary>
        /// <remarks>プレイヤーのリーダー位置-1</remarks>
        public int DeckPosition { get; set; }

        /// <summary>
        /// 緯度
        /// </summary>
        public float Latitude { get; set; }

        /// <summary>
        /// 経度
        /// </summary>
        public float Longitude { get; set; }

        /// <summary>
        /// 現在指定している表示ページ
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// リーダーキャラクター
        /// </summary>
        public UserEquipCharacterDto LeaderCharacter { get; set; }

        /// <summary>
        /// 選択しているクエスト
        /// </summary>
        public QuestMasterDto QuestMaster { get; set; }

        /// <summary>
        /// ステージ名称
        /// </summary>
        /// <remarks>ログイン時は必ずLoadAllにて環境マスタを読み込むのでここで作る</remarks>
        public string StageName { get; set; }

        /// <summary>
        /// サンクチュアリタイプ
        /// </summary>
        public GvGSanctuaryType SanctuaryType { get; set; }
    }
}
