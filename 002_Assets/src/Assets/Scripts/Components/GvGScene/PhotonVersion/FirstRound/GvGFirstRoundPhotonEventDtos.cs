/*
 * Defines the payload objects the first round sends as Photon events, and the handler that turns
 * received events back into them and passes them to the battle and UI singletons. The Send methods
 * of GvGFirstRoundPhotonEvents build these objects and raise them under a
 * GvGFirstRoundPhotonEventCode. GvGFirstRoundPhotonEventHandler.On, which that component
 * subscribes to PhotonNetwork.OnEventCall, switches on the same code and converts the content with
 * HandleEvent. Each handler returns early on null content and skips forwarding when the target
 * singleton is absent.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Newtonsoft.Json;
using PhotonWrapper;
using UnityEngine;

namespace Assets.Scripts.Components.GvGScene.PhotonVersion.FirstRound
{
    /// <summary>
    /// Holds no state of its own. StampMessage, TurnResult, AttackPoint and SkillExecution are the
    /// bodies of the Stamp, EnemyTurnResult, AttackPoint and ExecuteSkill codes.
    /// </summary>
    public class GvGFirstRoundPhotonEventDtos
    {
        [System.Serializable]
        public class StampMessage
        {
            /// <summary>
            /// The one- and two-letter JsonProperty names, not the property names, are the keys in
            /// the serialized message, so sender and receiver must agree on them. A key only has to
            /// be unique within its class, which is why "u" and "p" repeat across classes.
            /// </summary>
            [JsonProperty("u")]
            public int UserId { get; set; }
            [JsonProperty("n")]
            public string Name { get; set; }
            /// <summary>
            /// Carries BattleConst.StampCategoryType as its int value, and OnStamp casts it back,
            /// so the enum's numbering must be the same on both ends.
            /// </summary>
            [JsonProperty("c")]
            public int Category { get; set; }
            [JsonProperty("i")]
            public int Id { get; set; }
        }

        [System.Serializable]
        public class SliceInMessage
        {
            [JsonProperty("m")]
            public string Message { get; set; }
            [JsonProperty("p")]
            public bool IsPositive { get; set; }
        }

        [System.Serializable]
        public class TurnResult
        {
            /// <summary>
            /// Keyed by DeckPosition and handed unchanged to ReceiveRaidEnemyTurnResult, together
            /// with the log lines and the timestamp.
            /// </summary>
            [JsonProperty("p")]
            public Dictionary<DeckPosition, int> PalyerTurnResult { get; set; }

            [JsonProperty("l")]
            public List<string> PalyerLogList { get; set; }

            /// <summary>
            /// A public field rather than a property; JsonProperty still maps it, under the
            /// uppercase key "T".
            /// </summary>
            [JsonProperty("T")]
            public long TimeStamp;
        }

        [System.Serializable]
        public class AttackPoint
        {
            [JsonProperty("u")]
            public int UserId { get; set; }
            [JsonProperty("p")]
            public int Point { get; set; }
        }

        [System.Serializable]
        public class SkillExecution
        {
            /// <summary>
            /// Lets a deserializer create an empty instance and set the properties afterwards,
            /// since the other constructor requires a BattleSkillMasterDto.
            /// </summary>
            public SkillExecution()
            {
            }

            /// <summary>
            /// Copies the eighteen skill-master values one by one and adds CanExecute, which the
            /// master does not have. A new BattleSkillMasterDto field travels only if it is added
            /// here, as a JsonProperty, and in ConvertToShared.
            /// </summary>
            public SkillExecution(BattleSkillMasterDto skillMaster, bool canExecute)
            {
                this.Id = skillMaster.Id;
                this.Level = skillMaster.Level;
                this.Name = skillMaster.Name;
                this.Description = skillMaster.Description;
                this.Category = skillMaster.Category;
                this.DetailCategory = skillMaster.DetailCategory;
                this.CastTurn = skillMaster.CastTurn;
                this.TargetType = skillMaster.TargetType;
                this.IsAllTarget = skillMaster.IsAllTarget;
                this.EffectValue = skillMaster.EffectValue;
                this.EffectTurn = skillMaster.EffectTurn;
                this.ExecutionEffectId = skillMaster.ExecutionEffectId;
                this.TriggerEffectId = skillMaster.TriggerEffectId;
                this.CanOverlap = skillMaster.CanOverlap;
                this.IsAllParty = skillMaster.IsAllParty;
                this.Percentage = skillMaster.Percentage;
                this.SoundEffectId = skillMaster.SoundEffectId;
                this.FirstCastTurn = skillMaster.FirstCastTurn;
                this.CanExecute = canExecute;
            }

            [JsonProperty("id")]
            public int Id { get; set; }

            [JsonProperty("l")]
            public int Level { get; set; }

            [JsonProperty("n")]
            public string Name { get; set; }

            [JsonProperty("d")]
            public string Description { get; set; }

            [JsonProperty("ca")]
            public BattleConstBase.SkillCategory Category { get; set; }

            [JsonProperty("dc")]
            public int DetailCategory { get; set; }

            [JsonProperty("ct")]
            public int CastTurn { get; set; }

            [JsonProperty("tt")]
            public BattleConstBase.TargetType TargetType { get; set; }

            [JsonProperty("iat")]
            public bool IsAllTarget { get; set; }

            [JsonProperty("ev")]
            public int EffectValue { get; set; }

            [JsonProperty("et")]
            public int EffectTurn { get; set; }

            [JsonProperty("eei")]
            public int ExecutionEffectId { get; set; }

            [JsonProperty("tei")]
            public int TriggerEffectId { get; set; }

            [JsonProperty("co")]
            public bool CanOverlap { get; set; }

            [JsonProperty("iap")]
            public bool IsAllParty { get; set; }

            [JsonProperty("p")]
            public int Percentage { get; set; }

            [JsonProperty("sei")]
            public int SoundEffectId { get; set; }

            [JsonProperty("fct")]
            public int FirstCastTurn { get; set; }

            /// <summary>
            /// Sent beside the skill data rather than inside it; OnExecuteSkill passes it to
            /// AddAllPartySkillExecution as a separate argument.
            /// </summary>
            [JsonProperty("ce")]
            public bool CanExecute { get; set; }

            /// <summary>
            /// Rebuilds a master from the same eighteen values the constructor copied. CanExecute
            /// is left out because the master has no place for it.
            /// </summary>
            public BattleSkillMasterDto ConvertToShared()
            {
                var sharedMaster = new BattleSkillMasterDto();
                sharedMaster.Id = this.Id;
                sharedMaster.Level = this.Level;
                sharedMaster.Name = this.Name;
                sharedMaster.Description = this.Description;
                sharedMaster.Category = this.Category;
                sharedMaster.DetailCategory = this.DetailCategory;
                sharedMaster.CastTurn = this.CastTurn;
                sharedMaster.TargetType = this.TargetType;
                sharedMaster.IsAllTarget = this.IsAllTarget;
                sharedMaster.EffectValue = this.EffectValue;
                sharedMaster.EffectTurn = this.EffectTurn;
                sharedMaster.ExecutionEffectId = this.ExecutionEffectId;
                sharedMaster.TriggerEffectId = this.TriggerEffectId;
                sharedMaster.CanOverlap = this.CanOverlap;
                sharedMaster.IsAllParty = this.IsAllParty;
                sharedMaster.Percentage = this.Percentage;
                sharedMaster.SoundEffectId = this.SoundEffectId;
                sharedMaster.FirstCastTurn = this.FirstCastTurn;
                return sharedMaster;
            }
        }
    }

    class GvGFirstRoundPhotonEventHandler
    {
        /// <summary>
        /// Its signature matches PhotonNetwork.OnEventCall, so the method group can be added to and
        /// removed from that event. Only ExecuteSkill and EnemyTurnResult look up the sender,
        /// because stamp and attack-point payloads carry their own UserId. A byte matching none of
        /// the four cases throws InvalidOperationException naming the code.
        /// </summary>
        public void On(byte eventCode, object content, int senderId)
        {
            var code = ((GvGFirstRoundPhotonEventCode) eventCode);
            switch (code)
            {
                case GvGFirstRoundPhotonEventCode.Stamp:
                    OnStamp(content);
                    break;
                case GvGFirstRoundPhotonEventCode.ExecuteSkill:
                    var skillSender = CreateRoomUser(senderId);
                    OnExecuteSkill(skillSender, content);
                    break;
                case GvGFirstRoundPhotonEventCode.EnemyTurnResult:
                    var battleSender = CreateRoomUser(senderId);
                    OnPlayerTurnResult(battleSender, content);
                    break;
                case GvGFirstRoundPhotonEventCode.AttackPoint:
                    OnPlayerAttackPoint(content);
                    break;
                default:
                    throw new System.InvalidOperationException("eventCode: " + code);
            }
        }

        static void OnStamp(object content)
        {
            if (content == null)
            {
                return;
            }

            // The shown identity comes from UserId and Name in the payload, so the stamp displays
            // whatever the sending client put there.
            var result = content.HandleEvent<GvGFirstRoundPhotonEventDtos.StampMessage>();
            // This Unity object test is false when no UIRootManager exists, and the stamp is then
            // dropped rather than kept for later.
            if (SingletonMonoBehaviour<UIRootManager>.Instance)
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.StampView.CreateStampMessage(result.UserId, result.Name, (BattleConst.StampCategoryType)result.Category, result.Id);
            }
        }

        /// <summary>
        /// Needs both payload and sender, because LeaderCharacterId and UserName come from the
        /// sender's room-user DTO and not from the turn result.
        /// </summary>
        static void OnPlayerTurnResult(Burst.Shared.Dto.GvG.GvGFirstRoundRoomUserDto sender, object content)
        {
            if (content == null)
            {
                return;
            }

            if (sender == null)
            {
                return;
            }

            var result = content.HandleEvent<GvGFirstRoundPhotonEventDtos.TurnResult>();
            var battleSceneManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleSceneManager)
            {
                battleSceneManager.Turn.ReceiveRaidEnemyTurnResult(sender.LeaderCharacterId, sender.UserName, result.PalyerTurnResult, result.PalyerLogList, result.TimeStamp);
            }
        }

        static void OnPlayerAttackPoint(object content)
        {
            if (content == null)
            {
                return;
            }

            // Passes the user id and points straight to OnRaidRankingOrder; SendPlayerAttackPoint
            // only raises points above zero.
            var result = content.HandleEvent<GvGFirstRoundPhotonEventDtos.AttackPoint>();
            if (SingletonMonoBehaviour<UIRootManager>.Instance)
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.OnRaidRankingOrder(result.UserId, result.Point);
            }
        }

        /// <summary>
        /// The payload is converted before BattleManager is checked, so the conversion runs even
        /// when no battle will receive it.
        /// </summary>
        public void OnExecuteSkill(Burst.Shared.Dto.GvG.GvGFirstRoundRoomUserDto sender, object content)
        {
            if (content == null)
            {
                return;
            }
            var result = content.HandleEvent<GvGFirstRoundPhotonEventDtos.SkillExecution>();
            var skillMaster = result.ConvertToShared();

            var battleSceneManager = SingletonMonoBehaviour<BattleManager>.Instance;
            if (battleSceneManager)
            {
                battleSceneManager.Turn.AddAllPartySkillExecution(sender, skillMaster, result.CanExecute);
            }
        }

        /// <summary>
        /// Finds the Photon player whose ID equals the event's sender id. It then reads the
        /// room-user DTO stored in that player's properties under the key
        /// "GvGFirstRoundRoomUserDto", which must be the key that player set.
        /// </summary>
        static Burst.Shared.Dto.GvG.GvGFirstRoundRoomUserDto CreateRoomUser(int senderId)
        {
            var senderPlayer = PhotonNetwork.playerList.FirstOrDefault(x => x.ID == senderId);
            return senderPlayer.GetDeserializedProperty<Burst.Shared.Dto.GvG.GvGFirstRoundRoomUserDto>("GvGFirstRoundRoomUserDto");
        }
    }
}
