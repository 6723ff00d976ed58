/*
 * Builds raid battle log lines and keeps two extra histories beside the base log. The overrides
 * for chain, chase, aura and stage-gimmick logs let the base class format the line, record the
 * same string in the raid list, and return it. Raid member messages go to a separate list that
 * keeps only the newest 60. Skill logs are formatted here and go only to the base log. The getters
 * return the internal lists themselves, so callers see later additions and can change them.
 */
using System.Collections.Generic;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public class RaidUIBattleLog : UIBattleLog
    {
        /// <summary>
        /// Grows with every recorded line until ClearRaidLogList empties it.
        /// </summary>
        private readonly List<string> _raidLogList = new List<string>();
        /// <summary>
        /// Holds at most 60 entries, oldest first.
        /// </summary>
        private readonly List<string> _raidMemberLogList = new List<string>();

        public override void CreateLogSkill(string charaName, string skillName, string skillDesc, bool isPlayer, bool isAllParty)
        {
            // Colors the name with the player or enemy color, depending on which side used the
            // skill.
            var characterColor = isPlayer ? PlayerColor(charaName) : EnemyColor(charaName);
            // ログを作成して追加する
            var battleLogMess = isAllParty
                ? $"{characterColor}が{OtherColor(skillName)}を発動！【{"参加" + skillDesc}】"
                : $"{characterColor}が{OtherColor(skillName)}を発動！【{skillDesc}】";
            // Written only to the base log, not to _raidLogList.
            AddBattleLogMessage(battleLogMess);
        }

        public override string CreateLogBurstChain(int chainCount, int hitCount, int damage)
        {
            var battleLog = base.CreateLogBurstChain(chainCount, hitCount, damage);

            _raidLogList.Add(battleLog);

            return battleLog;
        }

        public override string CreateLogChaseAction(string enemyName, int damage)
        {
            var battleLog = base.CreateLogChaseAction(enemyName, damage);

            _raidLogList.Add(battleLog);

            return battleLog;
        }

        public override string CreateLogAuraGimmick(string enemyName, BattleConstBase.AuraGimmickCategory auraCategory, string auraDesc, bool isPlayer)
        {
            var battleLog = base.CreateLogAuraGimmick(enemyName, auraCategory, auraDesc, isPlayer);

            _raidLogList.Add(battleLog);

            return battleLog;
        }

        public override string CreateLogStageGimmickStart(string stageGimmick)
        {
            var battleLog = base.CreateLogStageGimmickStart(stageGimmick);

            _raidLogList.Add(battleLog);

            return battleLog;
        }

        public override string CreateLogStageGimmickEnd(string stageGimmick)
        {
            var battleLog = base.CreateLogStageGimmickEnd(stageGimmick);

            _raidLogList.Add(battleLog);

            return battleLog;
        }

        public override void AddRaidMemberLogMessage(string logMess)
        {
            _raidMemberLogList.Add(logMess);
            // On the 61st add, index 0 is dropped, leaving the newest 60. RemoveAt(0) shifts every
            // remaining element.
            if (_raidMemberLogList.Count > 60)
            {
                _raidMemberLogList.RemoveAt(0);
            }
        }

        public override List<string> GetRaidLogList()
        {
            return _raidLogList;
        }

        public override List<string> GetRaidMemberLogList()
        {
            return _raidMemberLogList;
        }

        public override void ClearRaidLogList()
        {
            // Leaves the raid member list untouched.
            _raidLogList.Clear();
        }
    }
}
