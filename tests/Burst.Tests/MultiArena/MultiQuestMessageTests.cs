/*
 * Checks that co-op battle messages survive a JSON round trip through their network wrappers. Each
 * test wraps a shared value (AttackCalculation, LoadBattleSceneParameter) and passes the wrapper
 * through Newtonsoft.Json both ways. It then turns the result back into the shared type with
 * ConvertToShared and compares it with what was sent. The attack test compares the whole
 * serialized form, while the battle test checks chosen fields.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.MultiQuest;
using Newtonsoft.Json;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.MultiArena
{
    /// <summary>What the co-op battle sends over Photon comes back as the same shared values.</summary>
    public class MultiQuestMessageTests
    {
        /// <summary>
        /// Serializes and deserializes with default settings. Only members that Json.NET writes and
        /// can set again keep their values; the rest come back at their defaults.
        /// </summary>
        private static T OverTheWire<T>(T message)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(message));
        }

        [Fact]
        public void AttackResult_KeepsEveryValueAcrossTheWire()
        {
            // Values such as 17, 1234 and the two skill ids are set so that a member lost in
            // transit would show as a changed value.
            var sent = new AttackResultDto(DeckPosition.Position2, BattleConstBase.PlayerType.Player, 3, 2)
            {
                DamageEffectId = 17,
                EffectPoint = 1234,
                TargetDeckPosition = DeckPosition.Position4,
                Exp = 50,
                Gold = 70,
                DropHeartCount = 1,
                DropGoldCount = 2,
                ComboCount = 9,
                ShieldBreakRate = 25,
                IsCritical = true,
                IsOverKill = true,
                AttackFrameCount = 12,
                WonPassiveSkillIds = new[] { 5, 8 },
                IsBurstAttack = true,
            };

            var received = OverTheWire(new AttackCalculation(sent)).ConvertToShared();

            // Comparing the JSON of both sides checks every serialized member at once, including
            // the WonPassiveSkillIds array, which Assert.Equal on the objects would compare by
            // reference unless the type defines its own equality.
            Assert.Equal(JsonConvert.SerializeObject(sent), JsonConvert.SerializeObject(received));
        }

        [Fact]
        public void BattleParameter_ArrivesAsACoOpBattleWithTheRoomUsers()
        {
            var sent = new CreateBattleParameter
            {
                BattleId = 99,
                QuestType = QuestType.イベント,
                StageId = 3,
                AreaId = 4,
                EventNo = 5,
                DeckId = 7,
                RoomUsers = new Dictionary<DeckPosition, RoomUserDto>
                {
                    { DeckPosition.Position1, new RoomUserDto { Uid = 10, UserName = "host", OrderNumber = 1 } },
                    { DeckPosition.Position2, new RoomUserDto { Uid = 20, UserName = "guest", OrderNumber = 2 } },
                },
            };

            var received = OverTheWire(new LoadBattleSceneParameter(sent)).ConvertToShared();

            Assert.True(received.IsMultiQuest);
            Assert.Equal((99L, QuestType.イベント, 3, 4, 5), (received.BattleId, received.QuestType, received.StageId, received.AreaId, received.EventNo));
            // DeckId 7 was sent, but the received parameter is expected to carry 0, so the wrapper
            // does not pass the deck id on.
            Assert.Equal(0, received.DeckId);
            // Each uid is read under the position it was put in, so a swapped or lost room user
            // fails here.
            Assert.Equal(new[] { 10, 20 }, new[] { received.RoomUsers[DeckPosition.Position1].Uid, received.RoomUsers[DeckPosition.Position2].Uid });
            Assert.Equal("guest", received.RoomUsers[DeckPosition.Position2].UserName);
        }
    }
}
