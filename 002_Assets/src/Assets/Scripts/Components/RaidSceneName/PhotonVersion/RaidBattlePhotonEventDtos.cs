/*
 * The data carried by the raid battle's Photon events, and the receiving side that turns an
 * incoming event back into battle and UI updates. Each nested class gives its properties one- to
 * three-letter JsonProperty keys, so sender and receiver must agree on those keys rather than on
 * the C# names. RaidBattlePhotonEventHandler.On casts the byte code back to
 * RaidBattlePhotonEventCode and routes the content to one method per event; skill reports and turn
 * results first resolve the sender from the Photon player list. Each of those methods drops the
 * event when the BattleManager is absent or not ready or the content is null. Otherwise it unpacks
 * the content with PhotonUtil.HandleEvent and hands the values to BattleManager.Turn or
 * UIRootManager. SkillExecution mirrors BattleSkillMasterDto field for field, so a skill can be
 * sent and rebuilt on the other side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using static Assets.Scripts.Core.BattleConst;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Raid;
using Newtonsoft.Json;
using PhotonWrapper;

namespace Assets.Scripts.Components.RaidSceneName.PhotonVersion
{
    /// <summary>
    /// フォトンイベントで送受信するデータ
    /// </summary>
    public class RaidBattlePhotonEventDtos
    {
        #region Stampメッセージ
        /// <summary>
        /// スタンプメッセージ
        /// </summary>
        [Serializable]
        public class StampMessage
        {
            /// <summary>
            /// ユーザーID
            /// </summary>
            [JsonProperty("u")]
            public int UserId { get; set; }
            /// <summary>
            /// 名前
            /// </summary>
            [JsonProperty("n")]
            public string Name { get; set; }
            /// <summary>
            /// カテゴリ
            /// </summary>
            [JsonProperty("c")]
            public int Category { get; set; }
            /// <summary>
            /// 個別ID
            /// </summary>
            [JsonProperty("i")]
            public int Id { get; set; }
        }
        #endregion

        #region スライドインメッセージ
        /// <summary>
        /// スライドインメッセージ
        /// </summary>
        [Serializable]
        public class SliceInMessage
        {
            /// <summary>
            /// トーストに出すメッセージ
            /// </summary>
            [JsonProperty("m")]
            public string Message { get; set; }
            /// <summary>
            /// ポジティブかネガティブか
            /// </summary>
            [JsonProperty("p")]
            public bool IsPositive { get; set; }
        }
        #endregion

        #region 敵のターン結果
        /// <summary>
        /// 敵のターン結果
        /// </summary>
        [Serializable]
        public class TurnResult
        {
            /// <summary>
            /// プレイヤーのターン結果
            /// </summary>
            [JsonProperty("p")]
            public Dictionary<DeckPosition, int> PalyerTurnResult { get; set; }
            /// <summary>
            /// プレーヤーのログリスト
            /// </summary>
            [JsonProperty("l")]
            public List<string> PalyerLogList { get; set; }
            /// <summary>
            /// タイムスタンプ
            /// </summary>
            [JsonProperty("T")]
            public long TimeStamp;
        }
        #endregion

        #region プレイヤー達の貢献度ポイント更新
        /// <summary>
        /// プレイヤー達の貢献度ポイント更新
        /// </summary>
        [Serializable]
        public class AttackPoint
        {
            /// <summary>
            /// ユーザーID
            /// </summary>
            [JsonProperty("u")]
            public int UserId { get; set; }
            /// <summary>
            /// ポイント加算量
            /// </summary>
            [JsonProperty("p")]
            public int Point { get; set; }
        }
        #endregion

        #region スキル実行報告
        /// <summary>
        /// スキル実行報告
        /// </summary>
        [Serializable]
        public class SkillExecution
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public SkillExecution()
            {

            }

            /// <summary>
            /// スキルマスタでセットする
            /// </summary>
            /// <param name="skillMaster">スキルマスタ</param>
            /// <param name="canExecute">実行できるかどうか</param>
            public SkillExecution(BattleSkillMasterDto skillMaster,bool canExecute)
            {
                // The constructor, the property list and ConvertToShared must stay in step: a
                // BattleSkillMasterDto field that is not copied here and back again is lost on the
                // receiving side.
                Id = skillMaster.Id;
                Level = skillMaster.Level;
                Name = skillMaster.Name;
                Description = skillMaster.Description;
                Category = skillMaster.Category;
                DetailCategory = skillMaster.DetailCategory;
                CastTurn = skillMaster.CastTurn;
                TargetType = skillMaster.TargetType;
                IsAllTarget = skillMaster.IsAllTarget;
                EffectValue = skillMaster.EffectValue;
                EffectTurn = skillMaster.EffectTurn;
                ExecutionEffectId = skillMaster.ExecutionEffectId;
                TriggerEffectId = skillMaster.TriggerEffectId;
                CanOverlap = skillMaster.CanOverlap;
                IsAllParty = skillMaster.IsAllParty;
                Percentage = skillMaster.Percentage;
                SoundEffectId = skillMaster.SoundEffectId;
                FirstCastTurn = skillMaster.FirstCastTurn;
                // CanExecute is not part of the skill master; it travels beside it and is read
                // separately when the report is received.
                CanExecute = canExecute;
            }

            /// <summary>
            /// ID
            /// </summary>
            [JsonProperty("id")]
            public int Id { get; set; }

            /// <summary>
            /// レベル
            /// </summary>
            [JsonProperty("l")]
            public int Level { get; set; }

            /// <summary>
            /// 名称
            /// </summary>
            [JsonProperty("n")]
            public string Name { get; set; }

            /// <summary>
            /// 説明文
            /// </summary>
            [JsonProperty("d")]
            public string Description { get; set; }

            /// <summary>
            /// スキルカテゴリ
            /// </summary>
            [JsonProperty("ca")]
            public BattleConstBase.SkillCategory Category { get; set; }

            /// <summary>
            /// バフ／デバフ詳細カテゴリ
            /// </summary>
            [JsonProperty("dc")]
            public int DetailCategory { get; set; }

            /// <summary>
            /// 発動ターン
            /// </summary>
            [JsonProperty("ct")]
            public int CastTurn { get; set; }

            /// <summary>
            /// ターゲットの種別
            /// </summary>
            [JsonProperty("tt")]
            public BattleConstBase.TargetType TargetType { get; set; }

            /// <summary>
            /// 全ターゲットか？（敵味方両方が対象の場合に使用）
            /// </summary>
            [JsonProperty("iat")]
            public bool IsAllTarget { get; set; }

            /// <summary>
            /// 効果量（ダメージや回復量、バフ・デバフの補正値）
            /// </summary>
            [JsonProperty("ev")]
            public int EffectValue { get; set; }

            /// <summary>
            /// 効果ターン数
            /// </summary>
            [JsonProperty("et")]
            public int EffectTurn { get; set; }

            /// <summary>
            /// 効果IDを取得
            /// </summary>
            [JsonProperty("eei")]
            public int ExecutionEffectId { get; set; }

            /// <summary>
            /// 効果IDを取得
            /// </summary>
            [JsonProperty("tei")]
            public int TriggerEffectId { get; set; }

            /// <summary>
            /// 重複可否
            /// </summary>
            [JsonProperty("co")]
            public bool CanOverlap { get; set; }

            /// <summary>
            /// 全体攻撃フラグ
            /// </summary>
            [JsonProperty("iap")]
            public bool IsAllParty { get; set; }

            /// <summary>
            /// 割合値
            /// </summary>
            [JsonProperty("p")]
            public int Percentage { get; set; }

            /// <summary>
            ///  SEリソースID
            /// </summary>
            [JsonProperty("sei")]
            public int SoundEffectId { get; set; }

            /// <summary>
            /// 発動可能ターン
            /// </summary>
            [JsonProperty("fct")]
            public int FirstCastTurn { get; set; }

            /// <summary>
            /// 実行できるかどうか
            /// </summary>
            [JsonProperty("ce")]
            public bool CanExecute { get; set; }

            /// <summary>
            /// スキルマスタに変換する
            /// </summary>
            /// <returns>スキルマスタ</returns>
            public BattleSkillMasterDto ConvertToShared()
            {
                // Rebuilds a skill master from the received values. CanExecute has no counterpart
                // here, so OnExecuteSkill reads it from the DTO itself and passes it alongside.
                var skillMaster = new BattleSkillMasterDto
                {
                    Id = Id,
                    Level = Level,
                    Name = Name,
                    Description = Description,
                    Category = Category,
                    DetailCategory = DetailCategory,
                    CastTurn = CastTurn,
                    TargetType = TargetType,
                    IsAllTarget = IsAllTarget,
                    EffectValue = EffectValue,
                    EffectTurn = EffectTurn,
                    ExecutionEffectId = ExecutionEffectId,
                    TriggerEffectId = TriggerEffectId,
                    CanOverlap = CanOverlap,
                    IsAllParty = IsAllParty,
                    Percentage = Percentage,
                    SoundEffectId = SoundEffectId,
                    FirstCastTurn = FirstCastTurn,
                };
                return skillMaster;
            }
        } 
        #endregion
    }

    /// <summary>
    /// レイドバトルフォトンイベントハンドラ
    /// </summary>
    class RaidBattlePhotonEventHandler
    {
        /// <summary>
        /// イベントを受け取ったときに呼び出されます。
        /// </summary>
        /// <param name="eventCode">イベントコード</param>
        /// <param name="content">内容</param>
        /// <param name="senderId">送信者</param>
        public void On(byte eventCode, object content, int senderId)
        {
            // The cast does no range check, so an unknown byte value reaches the default branch
            // below.
            var photonEvent = (RaidBattlePhotonEventCode)eventCode;

            switch (photonEvent)
            {
                // Stamp and attack-point events need no sender lookup because the user ID travels
                // inside their payloads.
                case RaidBattlePhotonEventCode.Stamp:
                    // スタンプ
                    OnStamp(content);
                    break;

                case RaidBattlePhotonEventCode.ExecuteSkill:
                    // スキル実行報告
                    var skillExecutionPlayer = CreateRoomUser(senderId);
                    // The sender is resolved before OnExecuteSkill runs its battle-state checks,
                    // so the player lookup happens even when the event is then ignored.
                    OnExecuteSkill(skillExecutionPlayer, content);
                    break;

                case RaidBattlePhotonEventCode.EnemyTurnResult:
                    // 敵のターン結果
                    var turnResultPlayer = CreateRoomUser(senderId);
                    // OnPlayerTurnResult needs the sender's LeaderCharacterId and UserName and
                    // drops the event when the resolved sender is null.
                    OnPlayerTurnResult(turnResultPlayer, content);
                    break;

                case RaidBattlePhotonEventCode.AttackPoint:
                    // プレイヤーの貢献度ポイント
                    OnPlayerAttackPoint(content);
                    break;

                default:
                    // Any code without a case throws from inside the event callback, so a
                    // RaidBattlePhotonEventCode value that is raised needs a matching case here.
                    throw new InvalidOperationException("eventCode: " + photonEvent);
            }
        }

        /// <summary>
        /// スタンプ
        /// </summary>
        /// <param name="content">内容</param>
        private static void OnStamp(object content)
        {
            // バトルマネージャが終了していたら無視する。
            if (!SingletonMonoBehaviour<BattleManager>.Exists || !SingletonMonoBehaviour<BattleManager>.Instance.IsReady)
            {
                // Exists is tested first so Instance is read only when a BattleManager is present;
                // events that arrive before it is ready or after it ends are dropped, not queued.
                return;
            }

            // contentがnullだったら無視する。
            if (content == null)
            {
                return;
            }

            // Category was sent as an int and is cast back to StampCategoryType when the stamp is
            // created.
            var message = PhotonUtil.HandleEvent<RaidBattlePhotonEventDtos.StampMessage>(content);

            // UIRootManagerがあったら。
            var uiRootManagerInstance = SingletonMonoBehaviour<UIRootManager>.Instance;
            // The bool test skips stamp creation when no UIRootManager instance is available.
            if (uiRootManagerInstance)
            {
                // スタンプを生成する。
                uiRootManagerInstance.StampView.CreateStampMessage(message.UserId, message.Name, (StampCategoryType)message.Category, message.Id);
            }
        }

        /// <summary>
        /// 敵のターン結果
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="content">内容</param>
        private static void OnPlayerTurnResult(RaidRoomUserDto sender, object content)
        {
            // バトルマネージャが終了していたら無視する。
            if (!SingletonMonoBehaviour<BattleManager>.Exists || !SingletonMonoBehaviour<BattleManager>.Instance.IsReady)
            {
                return;
            }

            // contentがnullだったら無視する。
            if(content == null)
            {
                return;
            }

            // senderがnullだったら無視する
            if (sender == null)
            {
                // Without a sender there is no leader character or user name to pass on, so the
                // turn result is discarded.
                return;
            }

            // The per-DeckPosition values, the log lines and the timestamp are forwarded as
            // received, together with the sender's leader character and name.
            var raidTurn = PhotonUtil.HandleEvent<RaidBattlePhotonEventDtos.TurnResult>(content);

            // バトルマネージャの取得
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;

            // バトルマネージャーがあったら。
            if (battleManager)
            {
                // 敵ターン結果を受け取る。
                battleManager.Turn.ReceiveRaidEnemyTurnResult(sender.LeaderCharacterId,sender.UserName, raidTurn.PalyerTurnResult, raidTurn.PalyerLogList, raidTurn.TimeStamp);
            }
        }

        /// <summary>
        /// プレイヤーの貢献度ポイント
        /// </summary>
        /// <param name="content">内容</param>
        private static void OnPlayerAttackPoint(object content)
        {
            // バトルマネージャが終了していたら無視する。
            if (!SingletonMonoBehaviour<BattleManager>.Exists || !SingletonMonoBehaviour<BattleManager>.Instance.IsReady)
            {
                // The same BattleManager readiness guard as the other handlers, so ranking updates
                // stop once the battle has ended.
                return;
            }

            // contentがnullだったら無視する。
            if (content == null)
            {
                return;
            }

            // Besides the BattleManager, the UIRootManager must also exist and be ready; otherwise
            // the point update is dropped.
            var point = PhotonUtil.HandleEvent<RaidBattlePhotonEventDtos.AttackPoint>(content);

            // UIRootManagerがあったら。
            if (SingletonMonoBehaviour<UIRootManager>.Exists && SingletonMonoBehaviour<UIRootManager>.Instance.IsReady)
            {
                // 順位更新通知
                SingletonMonoBehaviour<UIRootManager>.Instance.OnRaidRankingOrder(point.UserId,point.Point);
            }
        }

        /// <summary>
        /// スキル実行報告
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="content">内容</param>
        public void OnExecuteSkill(RaidRoomUserDto sender, object content)
        {
            // Exists is checked before Instance is read, and the null and IsReady test follows,
            // matching the guard order used by the static handlers.
            if (!SingletonMonoBehaviour<BattleManager>.Exists)
            {
                return;
            }

            // バトルマネージャが終了していたら無視する。
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if(battleManager == null || !battleManager.IsReady)
            {
                return;
            }

            // contentがnullだったら無視する。
            if (content == null)
            {
                return;
            }

            // The DTO is converted back into a skill master, and its CanExecute flag is passed on
            // separately to AddAllPartySkillExecution.
            var skillExecution = PhotonUtil.HandleEvent<RaidBattlePhotonEventDtos.SkillExecution>(content);

            // 土台のスキルを用意する。
            var skillMaster = skillExecution.ConvertToShared();

            // バトルマネージャーがあったら。
            if (battleManager)
            {
                // 全体スキル実行イベントを追加
                battleManager.Turn.AddAllPartySkillExecution(sender, skillMaster, skillExecution.CanExecute);
            }
        }

        /// <summary>
        /// ルームユーザを作る
        /// </summary>
        /// <param name="senderId">送信者ID</param>
        /// <returns>ルームユーザ</returns>
        private static RaidRoomUserDto CreateRoomUser(int senderId)
        {
            // プレイヤーリストから送信者の検索
            var sender = PhotonNetwork.playerList.FirstOrDefault(x => x.ID == senderId);
            // Reads the player's custom property named "RaidRoomUserDto" and deserializes it into
            // the room user handed to the event methods.
            return sender.GetDeserializedProperty<RaidRoomUserDto>("RaidRoomUserDto");
        }
    }
}
