/*
 * Builds the battle log as rich-text lines. Each Create method formats one event with color tags
 * and appends it to a list that AddBattleLogMessage caps at 60 entries: #00BFFF for player names,
 * #FF4500 for enemies and #FFD700 for numbers and highlighted names. The constructor subscribes to
 * battle count, turn count and turn side, so battle separators, turn headers and enemy-turn lines
 * appear without explicit calls. Raid members here are empty hooks, and the CreateRaidLog methods
 * format lines that go into AddRaidMemberLogMessage.
 */
using System;
using System.Collections.Generic;
using Burst.Shared.Dto.Battle.Const;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class UIBattleLog
    {
        /// <summary>
        /// Read from BattleManager.Instance once, so the Battle and Turn observables used below
        /// must already exist when the log is built.
        /// </summary>
        protected readonly BattleManager BattleManager;
        protected readonly UIRootManager UIRootManager;
        /// <summary>
        /// Oldest line first; AddBattleLogMessage removes from the front, so appended lines keep
        /// their order.
        /// </summary>
        protected readonly List<string> BattleLogList = new List<string>();

        /// <summary>
        /// Made once the battle manager is ready: each battle, each player turn and each enemy
        /// turn starts a line of the log.
        /// </summary>
        public UIBattleLog()
        {
            BattleManager = BattleManager.Instance;
            UIRootManager = UIRootManager.Instance;
            // Each battle count becomes a separator line, and each turn count becomes a turn
            // header plus an ally-turn line. Each turn side goes to OnEnemyTurn, which acts only
            // on Enemy.
            BattleManager.Battle.Count.Subscribe(CreateLogBattleChange);
            BattleManager.Turn.Count.Subscribe(CreateLogTurnCount);
            BattleManager.Turn.TurnSide.Subscribe(OnEnemyTurn);
        }

        /// <summary>
        /// フリーメッセージ.
        /// </summary>
        /// <param name="message"></param>
        public void CreateLogFree(string message)
        {
            // Stored as given, with no color tags, so any rich text must already be in message.
            AddBattleLogMessage(message);
        }

        /// <summary>
        /// 防御ログ作成.
        /// </summary>
        /// <param name="charaName">キャラ名</param>
        public void CreateLogGuard(string charaName)
        {
            // Only the name is tagged; the name A gives "<color=#00BFFF>A</color>はガードした！".
            var logMess = string.Format("{0}はガードした！", PlayerColor(charaName));
            AddBattleLogMessage(logMess);
        }

        /// <summary>
        /// 攻撃ログ作成.
        /// </summary>
        /// <param name="charaName">キャラ名</param>
        /// <param name="targetName">対象キャラ名</param>
        /// <param name="damage">ダメージ量</param>
        /// <param name="isPlayer">プレイヤーが攻撃ならtrue 敵が攻撃であれば false</param>
        public void CreateLogAttack(string charaName, string targetName, int damage, bool isPlayer)
        {
            // Zero or negative damage produces no line, while a 1-point hit is still logged.
            if (damage <= 0)
            {
                return;
            }

            // isPlayer picks both the sentence and the colors. A player attacker gets #00BFFF and
            // its target #FF4500; for an enemy attacker the two are swapped.
            var logMess = isPlayer
                ? string.Format("{0}が{1}に{2}のダメージを与えた！", PlayerColor(charaName), EnemyColor(targetName), OtherColor(damage))
                : string.Format("{0}から{1}が{2}のダメージを受けた！", EnemyColor(charaName), PlayerColor(targetName), OtherColor(damage));

            AddBattleLogMessage(logMess);
        }

        /// <summary>
        /// スキルログ作成.
        /// </summary>
        /// <param name="charaName">キャラ名</param>
        /// <param name="skillName">スキル名</param>
        /// <param name="skillDesc">スキル説明</param>
        /// <param name="isPlayer">設定者のプレイヤータイプ</param>
        /// <param name="isAllParty">全体効果か</param>
        public virtual void CreateLogSkill(string charaName, string skillName, string skillDesc, bool isPlayer, bool isAllParty)
        {
            // The caster's name is colored by side and the skill name in #FFD700, while skillDesc
            // is inserted without tags.
            var color = isPlayer ? PlayerColor(charaName) : EnemyColor(charaName);
            var logMess = string.Format("{0}が{1}を発動！【{2}】", color, OtherColor(skillName), skillDesc);
            AddBattleLogMessage(logMess);
        }

        /// <summary>
        /// ドロップログ作成.
        /// </summary>
        /// <param name="enemyName">敵名</param>
        public void CreateLogDrop(string enemyName)
        {
            // Only the enemy name is colored; the rest of the sentence is fixed text.
            var logMess = string.Format("{0}が何かを落とした！クエストクリアで開封可能！", EnemyColor(enemyName));
            AddBattleLogMessage(logMess);
        }

        /// <summary>
        /// 倒されログ作成.
        /// </summary>
        /// <param name="charaName">キャラ名</param>
        /// <param name="isPlayer">プレイヤーのキャラならtrue 敵のキャラであれば false</param>
        public void CreateLogDead(string charaName, bool isPlayer = true)
        {
            // isPlayer true, the default, logs one of our characters becoming unable to act. False
            // logs an enemy as defeated.
            string logMess = isPlayer ?
                string.Format("{0}が行動不能になった！", PlayerColor(charaName))
                : string.Format("{0}を倒した！", EnemyColor(charaName));

            AddBattleLogMessage(logMess);
        }

        /// <summary>
        /// 状態異常ログ作成.
        /// </summary>
        /// <param name="state">状態異常タイプ</param>
        /// <param name="charaName">キャラ名</param>
        /// <param name="isPlayer">プレイヤーのキャラならtrue 敵のキャラであれば false</param>
        public void CreateLogAbnormalState(BattleConstBase.CharacterAbnormalState state, string charaName, bool isPlayer = true)
        {
            // The name is colored by side before CreateAbnormalMessage builds the sentence for the
            // given state.
            var color = isPlayer ? PlayerColor(charaName) : EnemyColor(charaName);
            var logMess = CreateAbnormalMessage(state, color);
            AddBattleLogMessage(logMess);
        }

        public void CreateLogPoisonDamege(string charaName, int damage, bool isPlayer = true)
        {
            var color = isPlayer ? PlayerColor(charaName) : EnemyColor(charaName);
            // The name is colored by side and the damage in #FFD700; isPlayer defaults to true.
            var logMess = string.Format("{0}は毒の効果で{1}ダメージを受けた！", color, OtherColor(damage));
            AddBattleLogMessage(logMess);
        }
        public void CreateLogParalysisSkip(string charaName, bool isPlayer = true)
        {
            // Logged when paralysis skips the character's action; isPlayer defaults to true.
            var color = isPlayer ? PlayerColor(charaName) : EnemyColor(charaName);
            var logMess = string.Format("{0}は麻痺の効果で動けない！", color);
            AddBattleLogMessage(logMess);
        }

        /// <summary>
        /// バーストアタックログ.
        /// </summary>
        /// <param name="isPlayer">プレイヤーの発動ならtrue 敵の発動であれば false</param>
        /// <param name="burstName">バースト名</param>
        /// <param name="damage">ダメージ</param>
        /// <param name="charaName">キャラ名</param>
        public void CreateLogBurstAttack(string charaName, string burstName, int damage, bool isPlayer = true)
        {
            var color = isPlayer ? PlayerColor(charaName) : EnemyColor(charaName);
            // The damage is colored but burstName is inserted without tags.
            var logMess = string.Format("{0}のバーストアタック「{1}」発動！敵全体に平均{2}のダメージを与えた！", color, burstName, OtherColor(damage));
            AddBattleLogMessage(logMess);
        }

        /// <summary>
        /// バーストチェインログ.
        /// </summary>
        /// <param name="chainCount">現在のチェイン数</param>
        /// <param name="hitCount">Hit数</param>
        /// <param name="damage">ダメージ</param>
        public virtual string CreateLogBurstChain(int chainCount, int hitCount, int damage)
        {
            // Returns the same string it stores, so callers can also display it elsewhere. For
            // example, chain 3, 12 hits and 4500 damage give
            // "3バーストチェイン12HIT！敵全体に平均<color=#FFD700>4500</color>のダメージを与えた！".
            var logMess = $"{chainCount}バーストチェイン{hitCount}HIT！敵全体に平均{OtherColor(damage)}のダメージを与えた！";
            AddBattleLogMessage(logMess);

            return logMess;
        }

        /// <summary>
        /// チェイスアクションログ.
        /// </summary>
        /// <param name="enemyName">敵名</param>
        /// <param name="damage">ダメージ</param>
        public virtual string CreateLogChaseAction(string enemyName, int damage)
        {
            var logMess = $"チェイスアクション発動成功。{EnemyColor(enemyName)}に{OtherColor(damage)}のダメージを与えた！";
            AddBattleLogMessage(logMess);
            return logMess;
        }

        /// <summary>
        /// オーラログ.
        /// </summary>
        /// <param name="enemyName">敵名</param>
        /// <param name="auraCategory">オーラカテゴリー</param>
        /// <param name="auraDesc">オーラ説明</param>
        /// <param name="isPlayer">プレイヤーが発動ならtrue 敵が発動であれば false</param>
        public virtual string CreateLogAuraGimmick(string enemyName, BattleConstBase.AuraGimmickCategory auraCategory, string auraDesc, bool isPlayer)
        {
            // Stays empty for any category without a case below, so the line then reads オーラ with
            // no color word after it.
            var category = string.Empty;
            switch (auraCategory)
            {
                case BattleConstBase.AuraGimmickCategory.Blue:
                    category = "ブルー";
                    break;
                case BattleConstBase.AuraGimmickCategory.Green:
                    category = "グリーン";
                    break;
                case BattleConstBase.AuraGimmickCategory.Purple:
                    category = "パープル";
                    break;
                case BattleConstBase.AuraGimmickCategory.Red:
                    category = "レッド";
                    break;
            }

            // enemyName is colored as a player name when isPlayer is true.
            var playerName = isPlayer ? PlayerColor(enemyName) : EnemyColor(enemyName);
            var logMess = $"★{playerName}がオーラ{category}を発動！「{auraDesc}」";
            AddBattleLogMessage(logMess);
            return logMess;
        }

        /// <summary>
        /// ステージギミックログ(発動) .
        /// </summary>
        /// <param name="stageGimmick">ステージギミック文言</param>
        public virtual string CreateLogStageGimmickStart(string stageGimmick)
        {
            // Returns the stored line; the gimmick text is not colored.
            var logMess = $"★ステージギミック「{stageGimmick}」の効果が発動！";
            AddBattleLogMessage(logMess);
            return logMess;
        }

        /// <summary>
        /// ステージギミックログ(消滅) .
        /// </summary>
        /// <param name="stageGimmick">ステージギミック文言</param>
        public virtual string CreateLogStageGimmickEnd(string stageGimmick)
        {
            // Same pattern as the start line, with the ending sentence.
            var logMess = $"★ステージギミック「{stageGimmick}」の効果が消滅した！";
            AddBattleLogMessage(logMess);
            return logMess;
        }

        /// <summary>
        /// ターン数カウントログ.
        /// </summary>
        /// <param name="turnCount">ターンカウント</param>
        public void CreateLogTurnCount(int turnCount)
        {
            // Each turn count therefore adds two lines: the header, which ends with a NewLine, and
            // a separate ally-turn line. In this log a turn always opens on the player side.
            var logMess = $"【TURN {turnCount}】{Environment.NewLine}";
            AddBattleLogMessage(logMess);
            AddBattleLogMessage("【<color=#00BFFF>味方のターン</color>】");
        }

        private void OnEnemyTurn(BattleConstBase.PlayerType x)
        {
            // Only the Enemy side logs here, since the ally-turn line already comes from
            // CreateLogTurnCount.
            if (x != BattleConstBase.PlayerType.Enemy)
            {
                return;
            }
            CreateLogTurnChange();
        }

        /// <summary>
        /// ターン変更ログ.
        /// </summary>
        public void CreateLogTurnChange()
        {
            // Public, so it can also be called directly; each call adds one more enemy-turn line.
            var logMess = $"【<color=#FF4500>敵のターン</color>】{Environment.NewLine}";
            AddBattleLogMessage(logMess);
        }

        /// <summary>
        /// 現在のバトルログを取得する.
        /// </summary>
        /// <returns>バトルログ</returns>
        public List<string> GetLogList()
        {
            // Returns the live list rather than a copy. Callers see later additions, and anything
            // they add directly bypasses the 60-line cap.
            return this.BattleLogList;
        }

        /// <summary>
        /// Empty here, so lines passed in by the CreateRaidLog methods are dropped unless a
        /// subclass overrides this.
        /// </summary>
        public virtual void AddRaidMemberLogMessage(string logMess)
        {
        }

        /// <summary>
        /// レイドメンバーのログ。レイド以外には無い
        /// </summary>
        public virtual List<string> GetRaidMemberLogList()
        {
            // A fresh empty list on every call, so adding to the result changes nothing that is
            // stored.
            return new List<string>();
        }

        /// <summary>
        /// レイドで自分が作ったログ。レイド以外には無い
        /// </summary>
        public virtual List<string> GetRaidLogList()
        {
            // Also a new empty list per call, separate from the one GetRaidMemberLogList returns.
            return new List<string>();
        }

        /// <summary>
        /// Nothing to clear in this class; the base log list is untouched.
        /// </summary>
        public virtual void ClearRaidLogList()
        {
        }

        /// <summary>
        /// バトル開始ログを作成
        /// </summary>
        /// <param name="battleCount">バトル数</param>
        public void CreateLogBattleChange(int battleCount)
        {
            // Battle 1 gets no separator. A count of 2 adds the dashed 【Battle 2】 line followed by
            // a NewLine.
            if (battleCount > 1)
            {
                AddBattleLogMessage($"----------------------【Battle {battleCount}】----------------------{Environment.NewLine}");
            }
        }

        /// <summary>
        /// targetName arrives with its color tags already applied, so each case only wraps it in a
        /// sentence.
        /// </summary>
        private string CreateAbnormalMessage(BattleConstBase.CharacterAbnormalState state, string targetName)
        {
            switch (state)
            {
                case BattleConstBase.CharacterAbnormalState.毒:
                    return $"{targetName}が毒になった！";
                // 麻痺.
                case BattleConstBase.CharacterAbnormalState.麻痺:
                    return $"{targetName}が麻痺になった！";
                // ATKUP効果.
                case BattleConstBase.CharacterAbnormalState.攻撃Up:
                    return $"{targetName}のATKが上昇した！";
                // ATKDOWN効果.
                case BattleConstBase.CharacterAbnormalState.攻撃Down:
                    return $"{targetName}のATKが減少した！";
                // DEFUP効果.
                case BattleConstBase.CharacterAbnormalState.防御Up:
                    return $"{targetName}のDEFが上昇した！";
                // DEFDOWN効果.
                case BattleConstBase.CharacterAbnormalState.防御Down:
                    return $"{targetName}のDEFが減少した！";
                // クリティカル発生確率UP.
                case BattleConstBase.CharacterAbnormalState.クリティカルUp:
                    return $"{targetName}のクリティカル発生確率が上昇した！";
                // バーストアタックの威力UP.
                case BattleConstBase.CharacterAbnormalState.バーストダメージUp:
                    return $"{targetName}のバーストアタックの威力が上昇した！";
                // バーストアタックの威力DOWN.
                case BattleConstBase.CharacterAbnormalState.バーストダメージDown:
                    return $"{targetName}のバーストアタックの威力が減少した！";
                // 完全障壁状態.
                case BattleConstBase.CharacterAbnormalState.絶対防御:
                    return $"{targetName}が全ての攻撃を受け付けなくなった！";
                // 継続回復.
                case BattleConstBase.CharacterAbnormalState.毎ターン回復:
                    return $"{targetName}のHPが毎ターン回復する様になった！";
                // バースト沈黙
                case BattleConstBase.CharacterAbnormalState.バースト封印:
                    return $"{targetName}のバーストアタックが封印された！";
                // アビリティ沈黙.
                case BattleConstBase.CharacterAbnormalState.スキル封印:
                    return $"{targetName}のスキルが封印された！";
                // ダメージ分散防御.
                case BattleConstBase.CharacterAbnormalState.反射:
                    return $"{targetName}が受けたダメージの一部を反射する様になった！";
                // ヘイト集中.
                case BattleConstBase.CharacterAbnormalState.注目:
                    return $"{targetName}が相手の攻撃対象を集中する様になった！";
                // 攻撃対象ランダム変更.
                case BattleConstBase.CharacterAbnormalState.ステルス:
                    return $"{targetName}に攻撃が来ない様になった！";
                // アビリティ攻撃力UP.
                case BattleConstBase.CharacterAbnormalState.攻撃スキルUp:
                    return $"{targetName}の攻撃スキルの威力が上昇した！";
                // アビリティ攻撃力DOWN.
                case BattleConstBase.CharacterAbnormalState.攻撃スキルDown:
                    return $"{targetName}の攻撃スキルの威力が減少した！";
                // アビリティダメージを吸収.
                case BattleConstBase.CharacterAbnormalState.攻撃スキル吸収:
                    return $"{targetName}が攻撃スキルのダメージを一部吸収する様になった！";
                // アビリティダメージを反射.
                case BattleConstBase.CharacterAbnormalState.攻撃スキル反射:
                    return $"{targetName}が攻撃スキルのダメージを一部反射する様になった！";
                // バーストアタック ダメージ吸収.
                case BattleConstBase.CharacterAbnormalState.バーストダメージ吸収:
                    return $"{targetName}がバーストアタックのダメージを一部吸収する様になった！";
                // バーストアタック ダメージ反射.
                case BattleConstBase.CharacterAbnormalState.バーストダメージ反射:
                    return $"{targetName}がバーストアタックのダメージを一部反射する様になった！";
                // 戦闘不能からの復帰
                case BattleConstBase.CharacterAbnormalState.復活:
                    return $"{targetName}が戦闘に復帰した！";
                // 即死沈黙
                case BattleConstBase.CharacterAbnormalState.沈黙:
                    return $"{targetName}が沈黙になった！";
                default:
                    // Any state without its own case falls back to the generic status-change
                    // sentence.
                    return $"{targetName}が状態異常になった！";
            }
        }

        /// <summary>
        /// フリー
        /// </summary>
        /// <param name="userName">参戦者名</param>
        /// <param name="logMess">フリーメッセージ</param>
        public void CreateRaidLogFree(string userName, string logMess)
        {
            // The user name is colored as a player, and logMess follows after a full-width colon
            // without tags.
            string mess = $"{PlayerColor(userName)}：{logMess}";
            this.AddRaidMemberLogMessage(mess);
        }

        /// <summary>
        /// 攻撃ログ
        /// </summary>
        public void CreateRaidLogAttack(string userName, int damage)
        {
            // Only negative damage is skipped here, so a total of 0 is still logged;
            // CreateLogAttack skips 0 as well.
            if (damage < 0)
            {
                return;
            }

            var logMess = $"{PlayerColor(userName)}が敵パーティに合計{OtherColor(damage)}のダメージを与えた！";
            this.AddRaidMemberLogMessage(logMess);
        }

        /// <summary>
        /// スキルログ
        /// </summary>
        public void CreateRaidLogSkill(string userName, string skillName, string skillDesc)
        {
            // The nested interpolated string puts 参加 directly in front of skillDesc inside the 【】.
            var logMess = $"{PlayerColor(userName)}がスキル{OtherColor(skillName)}を発動！【{$"参加{skillDesc}"}】";
            this.AddRaidMemberLogMessage(logMess);
        }
        /// <summary>
        /// 制限のMODEログ .
        /// </summary>
        /// <param name="limitGimmickName">制限ギミック名</param>
        /// <param name="mode">制限ギミックのMODE</param>
        public void CreateLogLimitMode(string limitGimmickName, string mode)
        {
            // Only the mode is colored; limitGimmickName is inserted as given.
            var logMess = $"★「{limitGimmickName}」のModeが{OtherColor(mode)}に移行！";
            AddBattleLogMessage(logMess);
        }

        /// <summary>
        /// 制限の技ログ .
        /// </summary>
        /// <param name="enemyName">敵名</param>
        /// <param name="limitGimmickAttackName">制限の技の名称</param>
        /// <param name="attackType">通常か必殺か</param>
        public void CreateLogLimitAttack(string enemyName, string limitGimmickAttackName, string attackType)
        {
            // attackType goes inside 【】 as given, while the enemy name is colored.
            var logMess = $"★{EnemyColor(enemyName)}が【{attackType}】{limitGimmickAttackName}を発動！";
            AddBattleLogMessage(logMess);
        }

        protected string PlayerColor(string text)
        {
            // Uses Unity rich-text color tags, so the text component showing the log must have
            // rich text enabled for the tags not to appear literally.
            return $"<color=#00BFFF>{text}</color>";
        }

        protected string EnemyColor(string text)
        {
            return $"<color=#FF4500>{text}</color>";
        }

        protected string OtherColor(string text)
        {
            return $"<color=#FFD700>{text}</color>";
        }

        protected string OtherColor(int text)
        {
            // Integer overload, so callers can pass damage directly. Interpolation formats the
            // number with the current culture.
            return $"<color=#FFD700>{text}</color>";
        }

        /// <summary>
        /// Adds one line and drops at most one from the front, so a list filled only through here
        /// never exceeds 60 entries. For example, the 61st line removes the oldest and the count
        /// returns to 60.
        /// </summary>
        public void AddBattleLogMessage(string logMess)
        {
            BattleLogList.Add(logMess);
            if (BattleLogList.Count > 60)
            {
                BattleLogList.RemoveAt(0);
            }
        }
    }
}
