/*
 * API payload for a battle: error state, battle-kind flags, quest data, the player characters,
 * amounts shown at termination, combo and burst statistics, aura counts, and GvG sub-objects.
 * ToString renders it as one banner-framed line, and TokenProperties returns the same values,
 * without labels, as an object array. Both flatten Players, AuraEffectCounts and
 * UserQuestMissionDtos into sorted, space-joined strings, so the output does not depend on array
 * or dictionary order. Neither method includes ErrorCode, ErrorMessage, QuestTipsMaster,
 * RaidAllPartySkillEffectIds, IsArena, IsGvGFirst or IsGvGSecond.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;

namespace Burst.Shared.Dto.Battle.Core
{
    public class BattleApiModel : IApiResultDto
    {
        public BattleApiErrorCode ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public QuestTipsMasterDto QuestTipsMaster { get; set; }

        public int[] RaidAllPartySkillEffectIds { get; set; }

        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        public long BattleId { get; set; }

        public bool IsReStartBattle { get; set; }

        public bool IsMultiQuest { get; set; }

        public bool IsRaidBattle { get; set; }

        public bool IsArena { get; set; }

        public bool IsGvGFirst { get; set; }

        public bool IsGvGSecond { get; set; }

        public bool IsTutorial { get; set; }

        public bool IsTimeUp { get; set; }

        /// <summary>
        /// ToString prints this with the default DateTime format, but TokenProperties passes its
        /// Ticks value, a culture-independent long.
        /// </summary>
        public DateTime RaidEndDateTime { get; set; }

        public int TurnCount { get; set; }

        public QuestMasterBase QuestMaster { get; set; }

        public BattleCharacterBase[] Players { get; set; }

        public UserQuestMissionDto[] UserQuestMissionDtos { get; set; }

        /// <summary>
        /// Battle terminate時に表示するゴールド量
        /// </summary>
        public int DisplayGold { get; set; }

        /// <summary>
        /// Battle terminate時に表示するをソウル量
        /// </summary>
        public int DisplaySoul { get; set; }

        /// <summary>
        /// Battle terminate時に表示するをトレジャー量
        /// </summary>
        public int DisplayTreasure { get; set; }

        public int AuraGimmickCurrentCastTurn { get; set; }

        public RaidLimitGaugeDto LimitGauge { get; set; }

        /// <summary>
        /// 1Battle中の最大ComboCount
        /// </summary>
        public int MaxComboCount { get; set; }

        /// <summary>
        /// バースト継続数の最大値
        /// </summary>
        public int MaxBurstAttackContinueCount { get; set; }

        /// <summary>
        /// 1 Battle中のバースト連鎖数
        /// 1回目 => 1
        /// 2回目 => 2
        /// 3回目 => 3
        /// </summary>
        public int MaxBurstChainRollCount { get; set; }

        /// <summary>
        /// 1 Battle中のバースト連鎖総数
        /// </summary>
        public int TotalBurstChainCount { get; set; }

        /// <summary>
        /// 1 Battle中のFullバースト連鎖総数
        /// </summary>
        public int TotalFullBurstChainCount { get; set; }

        /// <summary>
        /// 1 Battle中のGF連鎖数
        /// </summary>
        public int TotalPerfectChaseActionCount { get; set; }

        /// <summary>
        /// オーラ効果を発動した回数
        ///
        /// 状態異常効果は特殊なので最大でも１
        /// </summary>
        public Dictionary<BattleConstBase.AuraGimmickCategory, int> AuraEffectCounts { get; set; }

        public long RaidTimeStamp { get; set; }

        public GvGFirstApiModel GvGFirstApiModel { get; set; }

        public GvGSecondApiModel GvGSecondApiModel { get; set; }

        public DiamondDto Diamond { get; set; }

        /// <summary>
        /// A null collection becomes an empty string instead of throwing, and an empty collection
        /// also yields an empty string. Nested objects use their own ToString, and a null one
        /// prints nothing after its label.
        /// </summary>
        public override string ToString()
        {
            // Players are sorted by DeckPosition before joining, so characters at positions 3, 1
            // and 2 always print in the order 1, 2, 3. The Players entry below adds one extra
            // leading space.
            string playersString = Players == null
                    ? string.Empty
                    : string.Join(" ", Players.OrderBy(x => x.DeckPosition).Select(x => x.ToString()).ToArray());

            // Each entry becomes "category-count" with the category as its integer value, sorted
            // by key; for example, category 2 with count 1 gives "2-1".
            string auraEffectCountsString = AuraEffectCounts == null
                    ? string.Empty
                    : string.Join(" ", AuraEffectCounts.OrderBy(x => x.Key).Select(x => string.Format("{0}-{1}", (int)x.Key, x.Value.ToString())).ToArray());

            // Missions are ordered by MissionId, so the text stays stable whatever order the array
            // arrives in.
            string userQuestMissionDtosString = UserQuestMissionDtos == null
                    ? string.Empty
                    : string.Join(" ", UserQuestMissionDtos.OrderBy(x => x.MissionId).Select(x => x.ToString()).ToArray());

            return string.Join(" ", new[]
            {
                "########### BattleApiModel Start ###########",
                string.Format("FlexibleAppSettingsItem:{0}", FlexibleAppSettingsItem),
                string.Format("BattleId:{0}", BattleId),
                string.Format("IsReStartBattle:{0}", IsReStartBattle),
                string.Format("IsMultiQuest:{0}", IsMultiQuest),
                string.Format("IsRaidBattle:{0}", IsRaidBattle),
                string.Format("IsTutorial:{0}", IsTutorial),
                string.Format("IsTimeUp:{0}", IsTimeUp),
                string.Format("RaidEndDateTime:{0}", RaidEndDateTime),
                string.Format("TurnCount:{0}", TurnCount),
                string.Format("QuestMaster:{0}", QuestMaster),
                string.Format("Players:{0}", " " + playersString),
                string.Format("DisplayGold:{0}", DisplayGold),
                string.Format("DisplaySoul:{0}", DisplaySoul),
                string.Format("DisplayTreasure:{0}", DisplayTreasure),
                string.Format("AuraGimmickCurrentCastTurn:{0}", AuraGimmickCurrentCastTurn),
                string.Format("LimitGauge:{0}", LimitGauge),
                string.Format("MaxComboCount:{0}", MaxComboCount),
                string.Format("MaxBurstAttackContinueCount:{0}", MaxBurstAttackContinueCount),
                string.Format("MaxBurstChainRollCount:{0}", MaxBurstChainRollCount),
                string.Format("TotalBurstChainCount:{0}", TotalBurstChainCount),
                string.Format("TotalFullBurstChainCount:{0}", TotalFullBurstChainCount),
                string.Format("TotalPerfectChaseActionCount:{0}", TotalPerfectChaseActionCount),
                string.Format("AuraEffectCounts:{0}", auraEffectCountsString),
                string.Format("RaidTimeStamp:{0}", RaidTimeStamp),
                string.Format("Diamond:{0}", Diamond),
                string.Format("GvGFirstApiModel:{0}", GvGFirstApiModel),
                string.Format("GvGSecondApiModel:{0}", GvGSecondApiModel),
                string.Format("UserQuestMissionDtos:{0}", userQuestMissionDtosString),
                "########### BattleApiModel End ###########"
            });
        }

        /// <summary>
        /// Returns the values in the same order as the ToString entries, without labels or banners.
        /// Player and aura ordering here uses the int values explicitly, and the three collections
        /// are flattened exactly as in ToString.
        /// </summary>
        public object[] TokenProperties()
        {
            string playersString = Players == null
                    ? string.Empty
                    : string.Join(" ", Players.OrderBy(x => (int)x.DeckPosition).Select(x => x.ToString()).ToArray());

            string auraEffectCountsString = AuraEffectCounts == null
                    ? string.Empty
                    : string.Join(" ", AuraEffectCounts.OrderBy(x => (int)x.Key).Select(x => string.Format("{0}-{1}", (int)x.Key, x.Value.ToString())).ToArray());

            string userQuestMissionDtosString = UserQuestMissionDtos == null
                    ? string.Empty
                    : string.Join(" ", UserQuestMissionDtos.OrderBy(x => x.MissionId).Select(x => x.ToString()).ToArray());

            // Ints, longs and bools are boxed. QuestMaster, LimitGauge, Diamond and the two GvG
            // objects are returned as objects, not strings, and may be null.
            return new object[]
            {
                FlexibleAppSettingsItem,
                BattleId,
                IsReStartBattle,
                IsMultiQuest,
                IsRaidBattle,
                IsTutorial,
                IsTimeUp,
                RaidEndDateTime.Ticks,
                TurnCount,
                QuestMaster,
                playersString,
                DisplayGold,
                DisplaySoul,
                DisplayTreasure,
                AuraGimmickCurrentCastTurn,
                LimitGauge,
                MaxComboCount,
                MaxBurstAttackContinueCount,
                MaxBurstChainRollCount,
                TotalBurstChainCount,
                TotalFullBurstChainCount,
                TotalPerfectChaseActionCount,
                auraEffectCountsString,
                RaidTimeStamp,
                Diamond,
                GvGFirstApiModel,
                GvGSecondApiModel,
                userQuestMissionDtosString
            };
        }
    }

    /// <summary>
    /// Holds three integer settings; ToString frames them with banners on one line.
    /// </summary>
    public class GvGFirstApiModel
    {
        public int LimitHitCount { get; set; }
        public int SuperLimitHitCount { get; set; }
        public int LimitAttackSoundEffectId { get; set; }

        public override string ToString()
        {
            return string.Join(" ", new[]
            {
                "########### GvGFirstApiModel Start ###########",
                string.Format("LimitHitCount:{0}", LimitHitCount),
                string.Format("SuperLimitHitCount:{0}", SuperLimitHitCount),
                string.Format("LimitAttackSoundEffectId:{0}", LimitAttackSoundEffectId),
                "########### GvGFirstApiModel End ###########"
            });
        }
    }

    /// <summary>
    /// ToString prints GvGId, TargetUid, the loss counts and LastAttackTimeStatmp; AttackTurnCount
    /// is not included.
    /// </summary>
    public class GvGSecondApiModel
    {
        public int GvGId { get; set; }
        public int TargetUid { get; set; }

        public GvGAttackTurnCountType AttackTurnCount { get; set; }

        /// <summary>
        /// ToString renders these as "side-count" pairs sorted by side; side 1 with 3 losses gives
        /// "1-3".
        /// </summary>
        public Dictionary<BattleConstBase.PlayerType, int> LoseCountsBeforeBattleStart { get; set; }

        public long LastAttackTimeStatmp { get; set; }

        public override string ToString()
        {
            // 取れない場合には""が来るので・・・
            string gvGCompetitionsString = LoseCountsBeforeBattleStart == null
                    ? string.Empty
                    : string.Join(" ", LoseCountsBeforeBattleStart.OrderBy(x => x.Key).Select(x => string.Format("{0}-{1}", (int)x.Key, x.Value.ToString())).ToArray());

            return string.Join(" ", new[]
            {
                "########### GvGSecondApiModel Start ###########",
                string.Format("GvGId:{0}", GvGId),
                string.Format("TargetUid:{0}", TargetUid),
                string.Format("LoseCountsBeforeBattleStart:{0}", gvGCompetitionsString),
                string.Format("LastAttackTimeStatmp:{0}", LastAttackTimeStatmp),
                "########### GvGSecondApiModel End ###########"
            });
        }
    }
}
