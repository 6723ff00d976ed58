/*
 * Holds the result of one GvG second-round turn: identifiers, timestamps, per-deck-position
 * dictionaries for each side, two dictionaries keyed by player type, and both sides' character
 * arrays. TokenProperties only reads these properties and flattens them into a fixed-order object
 * array. Scalar values go in unchanged. Each dictionary becomes one space-separated string of
 * "key-value" pairs sorted by key. Each character array becomes one string of its members'
 * ToString output sorted by deck position. A null collection and an empty one both reduce to
 * string.Empty, so the token cannot tell them apart.
 */
namespace Burst.Shared.Dto.GvG
{
    using System.Collections.Generic;
    using System.Linq;

    using static Burst.Shared.Common.AppCode;
    using Burst.Shared.Dto.Battle;
    using Burst.Shared.Dto.Battle.Const;
    using Burst.Shared.Dto.Battle.Core;

    /// <summary>
    /// GvG二回戦ターン演算結果パラメーター
    /// </summary>
    public class GvGSecondRoundBattleTurnResultParameter
        : IPostParameter
    {
        /// <summary>
        /// GvG開催ID
        /// </summary>
        public int GvGId { get; set; }

        /// <summary>
        /// 対象ユーザーUID 
        /// </summary>
        public int TargetUid { get; set; }

        /// <summary>
        /// ターン数 
        /// </summary>
        public int TurnCount { get; set; }
        
        /// <summary>
        /// ターン演算経過時間タイムスタンプ（秒） 
        /// </summary>
        public long TimeStamp { get; set; }

        /// <summary>
        /// 最終攻撃経過時間タイムスタンプ（秒） 
        /// </summary>
        public long LastAttackTimeStatmp { get; set; }

        /// <summary>
        /// 開始前の連敗回数
        /// </summary>
        public Dictionary<BattleConstBase.PlayerType, int> LoseCountsBeforeBattleStart { get; set; }
        
        /// <summary>
        /// プレイヤーの追加ヒットポイント 
        /// </summary>
        public Dictionary<DeckPosition, int> PlayerAddHitPoints { get; set; }
        
        /// <summary>
        /// CPUの追加ヒットポイント
        /// </summary>
        public Dictionary<DeckPosition, int> EnemyAddHitPoints { get; set; }
        
        /// <summary>
        /// プレイヤーの復活 
        /// </summary>
        public Dictionary<DeckPosition, bool> PlayerRevives { get; set; }
        
        /// <summary>
        /// CPUの復活 
        /// </summary>
        public Dictionary<DeckPosition, bool> EnemyRevives { get; set; }

        /// <summary>
        /// プレイヤーのバースト発動可能ターン数加算
        /// </summary>
        public Dictionary<DeckPosition, int> PlayerAddBurstCastTurns { get; set; }
        
        /// <summary>
        /// CPUのバースト発動可能ターン数加算
        /// </summary>
        public Dictionary<DeckPosition, int> EnemyAddBurstCastTurns { get; set; }
        
        /// <summary>
        /// プレイヤーのスキル発動可能ターン数加算
        /// </summary>
        public Dictionary<DeckPosition, int> PlayerAddSkillCastTurns { get; set; }
        
        /// <summary>
        /// CPUのスキル発動可能ターン数加算
        /// </summary>
        public Dictionary<DeckPosition, int> EnemyAddSkillCastTurns { get; set; }
        
        
        /// <summary>
        /// ターン中のプレイヤーとCPUへの加算ダメージ
        /// </summary>
        public Dictionary<BattleConstBase.PlayerType, int> AddDamagesForTurn { get; set; }


        // 以下データ整合性確認用

        /// <summary>
        /// プレイヤー
        /// </summary>
        public BattleCharacterBase[] Players { get; set; }

        /// <summary>
        /// 敵
        /// </summary>
        public BattleCharacterBase[] Enemies { get; set; }

        #region Public Method(TokenProperties)

        /// <summary>
        /// トークンの取得
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // Each dictionary is serialised the same way: sort by the enum key, cast the key to
            // int, emit "key-value", and join the pairs with single spaces. Sorting makes the
            // string independent of the dictionary's enumeration order. For example, {position 2:
            // 150, position 0: 300} becomes "0-300 2-150". A negative value keeps its sign after
            // the dash, so position 1 with -50 gives "1--50".
            var playerAddhps = this.PlayerAddHitPoints == null || !this.PlayerAddHitPoints.Any()
                                   ? string.Empty
                                   : string.Join(
                                       " ",
                                       this.PlayerAddHitPoints.OrderBy(x => x.Key).Select(
                                           x => ((int)x.Key).ToString() + "-" + x.Value.ToString()).ToArray());
            // Serialised with the same rule as the player side and kept as a separate string, so
            // player and enemy entries for the same deck position never merge.
            var enemyAddhps = this.EnemyAddHitPoints == null || !this.EnemyAddHitPoints.Any()
                                  ? string.Empty
                                  : string.Join(
                                      " ",
                                      this.EnemyAddHitPoints.OrderBy(x => x.Key).Select(
                                          x => ((int)x.Key).ToString() + "-" + x.Value.ToString()).ToArray());
            // The values are bool, so bool.ToString yields "True" or "False". For example,
            // {position 0: true, position 3: false} becomes "0-True 3-False".
            var playerReviver = this.PlayerRevives == null || !this.PlayerRevives.Any()
                                    ? string.Empty
                                    : string.Join(
                                        " ",
                                        this.PlayerRevives.OrderBy(x => x.Key).Select(
                                            x => ((int)x.Key).ToString() + "-" + x.Value.ToString()).ToArray());
            // Same layout as the player revive string, with "True"/"False" values.
            var enemyReviver = this.EnemyRevives == null || !this.EnemyRevives.Any()
                                   ? string.Empty
                                   : string.Join(
                                       " ",
                                       this.EnemyRevives.OrderBy(x => x.Key).Select(
                                           x => ((int)x.Key).ToString() + "-" + x.Value.ToString()).ToArray());
            // The int added to the burst cast turn count for each deck position, in "key-value"
            // form sorted by key.
            var playerBurstLongers = this.PlayerAddBurstCastTurns == null || !this.PlayerAddBurstCastTurns.Any()
                                         ? string.Empty
                                         : string.Join(
                                             " ",
                                             this.PlayerAddBurstCastTurns.OrderBy(x => x.Key).Select(
                                                 x => ((int)x.Key).ToString() + "-" + x.Value.ToString()).ToArray());
            // The enemy-side counterpart of the burst string, serialised the same way.
            var enemyBurstLongers = this.EnemyAddBurstCastTurns == null || !this.EnemyAddBurstCastTurns.Any()
                                        ? string.Empty
                                        : string.Join(
                                            " ",
                                            this.EnemyAddBurstCastTurns.OrderBy(x => x.Key).Select(
                                                x => ((int)x.Key).ToString() + "-" + x.Value.ToString()).ToArray());
            // The skill cast turn additions per player deck position, sorted by key.
            var playerSkillLongers = this.PlayerAddSkillCastTurns == null || !this.PlayerAddSkillCastTurns.Any()
                                         ? string.Empty
                                         : string.Join(
                                             " ",
                                             this.PlayerAddSkillCastTurns.OrderBy(x => x.Key).Select(
                                                 x => ((int)x.Key).ToString() + "-" + x.Value.ToString()).ToArray());
            // The enemy-side counterpart of the skill string.
            var enemySkillLongers = this.EnemyAddSkillCastTurns == null || !this.EnemyAddSkillCastTurns.Any()
                                        ? string.Empty
                                        : string.Join(
                                            " ",
                                            this.EnemyAddSkillCastTurns.OrderBy(x => x.Key).Select(
                                                x => ((int)x.Key).ToString() + "-" + x.Value.ToString()).ToArray());
            // The key is BattleConstBase.PlayerType rather than a deck position, so the int before
            // the dash is the player type's underlying value. Entries are still ordered by that
            // value.
            var loseCountsBeforeBattleStarts = this.LoseCountsBeforeBattleStart == null || !this.LoseCountsBeforeBattleStart.Any()
                                   ? string.Empty
                                   : string.Join(
                                       " ",
                                       this.LoseCountsBeforeBattleStart.OrderBy(x => x.Key).Select(
                                           x => ((int)x.Key).ToString() + "-" + x.Value.ToString()).ToArray());
            // The added damage for the turn, keyed by player type and serialised the same way.
            var addDamageForTurns = this.AddDamagesForTurn == null || !this.AddDamagesForTurn.Any()
                                   ? string.Empty
                                   : string.Join(
                                       " ",
                                       this.AddDamagesForTurn.OrderBy(x => x.Key).Select(
                                           x => ((int)x.Key).ToString() + "-" + x.Value.ToString()).ToArray());

            // 以下データ整合性確認用
            var players = this.Players == null || !this.Players.Any()
                                   ? string.Empty
                                   : string.Join(
                                       " ",
                                       this.Players.OrderBy(x => x.DeckPosition).Select(
                                           x => x.ToString()).ToArray());
            // Enemies are ordered by DeckPosition before joining, so array order does not affect
            // the string. The text for each character comes entirely from
            // BattleCharacterBase.ToString.
            var enemies = this.Enemies == null || !this.Enemies.Any()
                                  ? string.Empty
                                  : string.Join(
                                      " ",
                                      this.Enemies.OrderBy(x => x.DeckPosition).Select(
                                          x => x.ToString()).ToArray());
            // There are 17 entries, and consumers can only identify each one by its index. The
            // lose counts come sixth, ahead of the hit-point strings, even though they are
            // declared after the timestamps in a different position. Inserting or reordering
            // entries shifts every later index.
            return new object[]
                {
                    this.GvGId,
                    this.TargetUid,
                    this.TurnCount,
                    this.TimeStamp,
                    this.LastAttackTimeStatmp,
                    loseCountsBeforeBattleStarts,
                    playerAddhps,
                    enemyAddhps,
                    playerReviver,
                    enemyReviver,
                    playerBurstLongers,
                    enemyBurstLongers,
                    playerSkillLongers,
                    enemySkillLongers,
                    addDamageForTurns,
                    players,
                    enemies
                };
        }

        #endregion
    }
}
