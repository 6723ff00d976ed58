/*
 * Collects fixed battle numbers and the enums that battle models and other files use, reached as
 * BattleConstBase.X or through using static. Enums marked as synced with the WebApp or client must
 * keep the same numbers on both sides. Existing values therefore stay fixed, and new members take
 * unused numbers. Several enums skip numbers, so casting an arbitrary int can produce a value with
 * no name. CharacterAbnormalState and StatusType are [Flags] and combine with bitwise OR, while
 * every other enum here holds one value at a time.
 */
using System;

namespace Burst.Shared.Dto.Battle.Const
{
    /// <summary>
    /// バトル定数クラス
    /// </summary>
    public class BattleConstBase
    {
        /// <summary>
        /// 固定値
        /// </summary>
        public static readonly string BattleDebugApiKey = "YOUR_BATTLE_DEBUG_API_KEY";

        /// <summary>
        /// オーラギミック発動までの現在のターン数
        /// </summary>
        public const int AuraGimmickCastTurn = 3;

        /// <summary>
        /// 初期バフ量(1.0 = 初期バフ量)
        /// </summary>
        public const double DefaultBuff = 1.0;

        /// <summary>
        /// 初期バフ量における±補正量(0でデフォルト)
        /// </summary>
        public const double DefaultUpDownBuff = 0;

        /// <summary>
        /// 初期の必要バーストゲージ減少・上昇量に対する加減量(1でデフォルト)
        /// </summary>
        public const double DefaultAddOnRate = 1.0;

        /// <summary>
        /// チュートリアルステージID
        /// </summary>
        public const int TutorialStageId = 1;

        /// <summary>
        /// チュートリアルエリアID
        /// </summary>
        public const int TutorialAreaId = 1;

        /// <summary>
        /// リミットゲージ開始HP閾値(%)
        /// </summary>
        public const int LimitGaugeBorderPercentage = 20;

        /// <summary>
        /// リミットゲージ効果対象キャラクターの効果ターン数
        /// </summary>
        public const int LimitGaugeCastTurn = 4;

        /// <summary>
        /// 属性有利時のダメージ計算における属性係数
        /// </summary>
        public const double AdvantageElementDamageRate = 0.5;

        /// <summary>
        /// 属性不利時のダメージ計算における属性係数
        /// </summary>
        public const double DisadvantageElementDamageRate = -0.5;

        #region キャラクター関連

        /// <summary>
        /// キャラクターアタック種類
        /// </summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum CharacterAttackType
        {
            /// <summary>
            /// Zero is the default, so an attack type that was never set reads as その他. The named
            /// kinds run from 1 to 8 without gaps.
            /// </summary>
            その他 = 0,              // デフォルト状態
            通常攻撃 = 1,            // 通常攻撃
            バーストアタック = 2,    // バーストアタック
            バーストチェイン = 3,    // バーストチェイン
            攻撃スキル = 4,          // 攻撃スキル
            チェイスアクション = 5,  // チェイスアクション
            状態異常 = 6,            // 状態異常
            リミットアタック = 7,     // リミットアタック (リミットゲージを貯めて致命的なアタック)
            /// <summary>
            /// Full-power limit attacks get this separate value instead of 7. Because this is not a
            /// flags enum, each attack carries exactly one of the two.
            /// </summary>
            リミットアタックmax = 8  // リミットアタックで最大火力を出した場合のアタック
        }

        /// <summary>
        /// キャラクター状態種類
        /// </summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum CharacterState
        {
            /// <summary>通常</summary>
            通常,
            /// <summary>死亡</summary>
            死
        }

        /// <summary>
        /// キャラクター異常状態種類
        /// </summary>
        /// <remarks>WebApp側と同期</remarks>
        [Flags]
        public enum CharacterAbnormalState:long
        {
            /// <summary>
            /// Zero sets no bit and means no abnormal state. Under [Flags], HasFlag(通常) returns
            /// true for every value, so test for "no state" with == 0 instead.
            /// </summary>
            通常 = 0,
            /// <summary>
            /// From here on each member is a distinct power of two, one bit per state, so states
            /// stack. For example, 毒 | 攻撃Down is 1 | 8 = 9, and (state &amp; 毒) != 0 tests for
            /// poison.
            /// </summary>
            毒 = 1,
            麻痺 = 2,
            /// <summary>
            /// The Up and Down variants of a stat are separate bits, so nothing in the enum stops
            /// both from being set at the same time.
            /// </summary>
            攻撃Up = 4,
            攻撃Down = 8,
            防御Up = 16,
            防御Down = 32,
            クリティカルUp = 64,
            バーストダメージUp = 128,
            バーストダメージDown = 256,
            絶対防御 = 512,
            /// <summary>
            /// 毎ターン回復 is a single bit like the others, so a per-turn heal can sit in the same value
            /// as any debuff.
            /// </summary>
            毎ターン回復 = 1024,
            バースト封印 = 2048,
            スキル封印 = 4096,
            反射 = 8192,
            注目 = 16384,
            ステルス = 32768,
            /// <summary>
            /// Attack-skill and burst-damage effects each have their own up, down, absorb and
            /// reflect bits, from 65536 through 2097152, so several can be active at once.
            /// </summary>
            攻撃スキルUp = 65536,
            攻撃スキルDown = 131072,
            攻撃スキル吸収 = 262144,
            攻撃スキル反射 = 524288,
            バーストダメージ吸収 = 1048576,
            バーストダメージ反射 = 2097152,
            復活 = 4194304,
            沈黙 = 8388608,
            /// <summary>
            /// 属性バリア and バリア are the adjacent bits 2^24 and 2^25 and are set and cleared
            /// independently.
            /// </summary>
            属性バリア = 16777216,
            /// <summary>
            /// The highest bit used is 2^25, and the next free value is 67108864 (2^26). The long
            /// underlying type leaves room for states well beyond 32 bits.
            /// </summary>
            バリア = 33554432,
        }

        #endregion キャラクター関連

        #region クエスト関連

        /// <summary>
        /// クエストバフ種別
        /// </summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum QuestBonusRateCategory
        {
            /// <summary>
            /// Zero means no quest bonus, and the bonus kinds run from 1 to 8 without gaps.
            /// </summary>
            なし = 0,
            基本報酬x倍 = 1,
            経験値x倍 = 2,
            ゴルドx倍 = 3,
            証x倍 = 4,
            消費Apx倍 = 5,
            消費証x倍 = 6,
            レイドトークンx倍 = 7,
            運プラスx = 8,
        }

        /// <summary>
        /// クエストミッションタイプ
        /// </summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum QuestMissionType
        {
            /// <summary>
            /// Numbering starts at 1 and skips 2, so a stored 2 matches no member and
            /// Enum.IsDefined returns false for it. Battle conditions use 1 and 3 through 18.
            /// </summary>
            ターン = 1,
            フレンドキャラ属性 = 3,
            キャラ属性 = 4,
            マルチプレイ = 5,
            コンボ = 6,
            バーストアタック最大連続回数 = 7,
            バーストチェイン最大連打数 = 8,
            スキル = 9,
            戦闘不能 = 10,
            コンティニュー = 11,
            残HitPoint = 12,
            ボス撃破 = 13,
            ボス撃破FinishType = 14,
            ボス撃破状態異常 = 15,
            ボス撃破OverKill = 16,
            オーラ = 17,
            チェイスアクション発動回数 = 18,
            /// <summary>
            /// Conditions from 1001 upward form a separate block apart from the low range. Their
            /// names parallel the host, max and last record rewards 51 to 53 in
            /// RaidQuestRewardCategory.
            /// </summary>
            自分がホスト = 1001,
            ラストアタック = 1002,
            マックスアタック = 1003,
            /// <summary>
            /// This is the last member of the 1001 block, so the next free number there is 1005.
            /// </summary>
            上位にランクイン = 1004,
        }

        #endregion クエスト関連

        #region パッシブ関連

        /// <summary>
        /// パッシブスキルタイプきそ
        /// </summary>
        /// <remarks>
        /// ステージギミックも扱ってます
        /// WebApp側と同期
        /// </remarks>
        public enum PassiveSkillType
        {
            /// <summary>
            /// Zero means no passive, and 1 to 17 follow without gaps.
            /// </summary>
            なし = 0,
            アンチ状態異常 = 1,
            属性キラー = 2,
            属性耐性 = 3,
            バーストゲージアップ = 4,
            クリティカルアップ = 5,
            盾ブレイカー = 6,
            リンク破壊 = 7,
            サークル無効 = 8,
            オーラギミック = 9,
            クリティカル状態異常付与 = 10,
            ゴルドアップ = 11,
            経験値アップ = 12,
            スフィア無効 = 13,
            カウントダウン停止 = 14,
            バースト防御 = 15,
            遠距離無効 = 16,
            防御貫通 = 17,
        }

        #endregion パッシブ関連

        /// <summary>バトルスタータス</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum BattleStatus
        {
            /// <summary>バトル前</summary>
            バトル前 = 0,

            /// <summary>バトル中</summary>
            バトル中 = 1,

            /// <summary>勝利</summary>
            勝利 = 2,

            /// <summary>敗北</summary>
            敗北 = 3,
        }

        /// <summary>バトルティップスの種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum BattleTipsType
        {
            /// <summary>ゲーム進行に伴うストーリー ※ベテラン召喚士など</summary>
            Story = 1,

            /// <summary>ゲームTips</summary>
            Tips = 2,
        }

        /// <summary>
        /// プレイヤータイプ
        /// </summary>
        /// <remarks>
        /// クライアント側と同期
        /// </remarks>
        public enum PlayerType
        {
            /// <summary>
            /// Player is zero, so default(PlayerType), and an attacker type left unset on a new
            /// object, both count as Player.
            /// </summary>
            Player = 0,
            /// <summary>
            /// Only 0 and 1 are named, so any other number cast to PlayerType matches neither side.
            /// </summary>
            Enemy = 1
        }

        /// <summary>
        /// 属性の相性関係
        /// </summary>
        public enum ElementAffinityType
        {
            /// <summary>
            /// 普通: 相性的内容なし
            /// </summary>
            普通 = 0,

            /// <summary>
            /// 有利: 有利側が高いダメージ量を与える事ができる
            /// </summary>
            有利 = 1,

            /// <summary>
            /// 不利: 不利側が低いダメージ量を会える事ができる
            /// </summary>
            不利 = 2,
        }

        /// <summary>オーラギミック</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum AuraGimmickCategory
        {
            /// <summary>青</summary>
            Blue = 1,

            /// <summary>緑</summary>
            Green = 2,

            /// <summary>紫</summary>
            Purple = 3,

            /// <summary>赤</summary>
            Red = 4,
        }

        /// <summary>オーラギミック効果種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum AuraGimmickType
        {
            /// <summary>オーラ状態異常</summary>
            AuraAbnormalState = 1,

            /// <summary>オーラバーストゲージ</summary>
            AuraBurstGauge = 2,

            /// <summary>オーラバーストリキャスト</summary>
            AuraBurstRecast = 3,

            /// <summary>オーラ防御バフ</summary>
            AuraDefenseBuff = 4,

            /// <summary>オーラ諸刃バフ</summary>
            AuraDoubleEdgedSword = 5,

            /// <summary>オーラドロップゴールド</summary>
            AuraDropGold = 6,

            /// <summary>オーラドロップハート</summary>
            AuraDropHeart = 7,

            /// <summary>オーラシールドブレイク</summary>
            AuraShieldBreak = 8,

            /// <summary>オーラシールドブレイク確率</summary>
            AuraShieldBreakRate = 9,

            /// <summary>オーラ被状態異常回復</summary>
            AuraHealAbnormalState = 10,

            /// <summary>オーラシールドブレイク回復</summary>
            AuraHealShieldBreak = 11,

            /// <summary>オーラHitPoint回復</summary>
            AuraHealHitPoint = 12,

            /// <summary>オーラスキルリキャスト</summary>
            AuraSkillRecast = 13,

            /// <summary>オーラクリティカル確率</summary>
            AuraCriticalRate = 14,
        }

        /// <summary>スキルカテゴリ種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum SkillCategory
        {
            /// <summary>蘇生</summary>
            蘇生 = 1,

            /// <summary>状態異常</summary>
            状態異常 = 2,

            /// <summary>Burstキャストターン</summary>
            Burstキャストターン = 3,

            /// <summary>Skillキャストターン</summary>
            Skillキャストターン = 4,

            /// <summary>BurstGauge</summary>
            BurstGauge = 5,

            /// <summary>属性攻撃</summary>
            属性攻撃 = 6,

            /// <summary>ブレイク回復</summary>
            ブレイク回復 = 7,

            /// <summary>即死</summary>
            即死 = 8,

            /// <summary>強力攻撃</summary>
            強力攻撃 = 9,

            /// <summary>諸刃バフ</summary>
            諸刃バフ = 11,

            /// <summary>死亡攻撃</summary>
            死亡攻撃 = 12,

            /// <summary>オーラトラップ</summary>
            オーラトラップ = 13,

            /// <summary>犠牲</summary>
            犠牲 = 14,
        }

        /// <summary>ステータス種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        [Flags]
        public enum StatusType
        {
            /// <summary>HP</summary>
            HitPoint = 2,

            /// <summary>AP</summary>
            AttackPower = 4,

            /// <summary>DF</summary>
            Defense = 8,

            /// <summary>BurstDamage</summary>
            BurstAttack = 16,

            /// <summary>回復</summary>
            HealPoint = 32,

            /// <summary>被ダメージ</summary>
            Damage = 64,
        }

        /// <summary>スキルターゲット種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum TargetType
        {
            /// <summary>味方</summary>
            Ally = 1,

            /// <summary>敵</summary>
            Enemy = 2,
        }

        /// <summary>ステージギミック種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum StageGimmickCategory
        {
            /// <summary>エネミーリンク</summary>
            エネミーリンク = 1,
            /// <summary>カウントダウン</summary>
            カウントダウン = 2,
            /// <summary>インビジブル</summary>
            インビジブル = 3,
            /// <summary>フェーズチェンジ</summary>
            フェーズチェンジ = 4,
            /// <summary>マーキング</summary>
            マーキング = 5,
            /// <summary>エリアエフェクト</summary>
            エリアエフェクト = 6,
            /// <summary>シール</summary>
            シール = 7,
            /// <summary>バリア</summary>
            バリア = 9,
            /// <summary>スフィア</summary>
            スフィア = 10,
            /// <summary>フルオーラ</summary>
            フルオーラ = 11,
            /// <summary>Read by the raid client, which runs it with the area effect</summary>
            PositionHpEffect = 12,
        }

        /// <summary>ステージギミック適用メンバー</summary>
        public enum StageGimmickMemberType
        {
            /// <summary>適用しない</summary>
            None = 0,
            /// <summary>ステークホルダー</summary>
            Stakeholder = 1,
            /// <summary>マスター</summary>
            Master = 2,
        }

        /// <summary>ステージギミック効果種別</summary>
        public enum StageGimmickEffectType
        {
            /// <summary>ダメージ無し</summary>
            ダメージ無し = 1,
            /// <summary>攻撃力バフ</summary>
            Attackバフ = 2,
            /// <summary>防御力バフ</summary>
            Defenseバフ = 3,
            /// <summary>全ステータスバフ</summary>
            AttackDefenseバフ = 4,
            /// <summary>必殺攻撃バフ</summary>
            BurstAttackバフ = 5,
            /// <summary>ガードブレイク回復</summary>
            ガードブレイク回復 = 6,
            /// <summary>ガードブレイク</summary>
            ガードブレイク = 7,
            /// <summary>毒状態</summary>
            毒 = 8,
            /// <summary>麻痺状態</summary>
            麻痺 = 9,
            /// <summary>HitPoint回復</summary>
            HitPoint回復 = 10,
            /// <summary>スキルリキャスト</summary>
            スキルリキャスト = 11,
            /// <summary>操作不能</summary>
            操作不能 = 12,
            /// <summary>必殺攻撃リキャスト</summary>
            バーストリキャスト = 13,
            /// <summary>即死攻撃</summary>
            即死 = 14,
            /// <summary>死亡からの復活</summary>
            復活 = 15,
            /// <summary>被ダメージコピー</summary>
            ステータスコピー = 16,
            /// <summary>被ダメージ1</summary>
            被ダメージ01 = 17,
            /// <summary>火属性攻撃カット</summary>
            火属性攻撃カット = 18,
            /// <summary>水属性攻撃カット</summary>
            水属性攻撃カット = 19,
            /// <summary>木属性攻撃カット</summary>
            木属性攻撃カット = 20,
            /// <summary>光属性攻撃カット</summary>
            光属性攻撃カット = 21,
            /// <summary>闇属性攻撃カット</summary>
            闇属性攻撃カット = 22,
            /// <summary>攻撃力ダウン</summary>
            Attackデバフ = 23,
            /// <summary>防御力ダウン</summary>
            Defenseデバフ = 24,
            /// <summary>強力攻撃</summary>
            強力攻撃 = 25,
            /// <summary>HitPoint減少</summary>
            HitPoint減少 = 26,
            /// <summary>スキル封印</summary>
            スキル封印 = 27,
            /// <summary>必殺攻撃封印</summary>
            バースト封印 = 28,
            /// <summary>沈黙状態</summary>
            沈黙 = 29,
            /// <summary>火属性攻撃</summary>
            火属性攻撃 = 30,
            /// <summary>水属性攻撃</summary>
            水属性攻撃 = 31,
            /// <summary>木属性攻撃</summary>
            木属性攻撃 = 32,
            /// <summary>光属性攻撃</summary>
            光属性攻撃 = 33,
            /// <summary>闇属性攻撃</summary>
            闇属性攻撃 = 34,
            /// <summary>無属性攻撃</summary>
            無属性攻撃 = 35,
            /// <summary>被ダメージ2</summary>
            被ダメージ02 = 36,
            /// <summary>ダメージ軽減1</summary>
            ダメージ軽減01 = 37,
            /// <summary>ダメージ軽減2</summary>
            ダメージ軽減02 = 38,
            /// <summary>オーラ基礎発動</summary>
            オーラ01 = 39,
        }

        #region Raid

        /// <summary>敵デッキ種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum EnemyDeckType
        {
            /// <summary>メインA</summary>
            メインA = 1,

            /// <summary>メインB</summary>
            メインB = 2,

            /// <summary>強敵A</summary>
            強敵A = 3,

            /// <summary>強敵B</summary>
            強敵B = 4,

            /// <summary>希少</summary>
            希少 = 5,
        }

        /// <summary>レイドリミットギミック種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum RaidLimitGimmickCategory
        {
            /// <summary>属性攻撃</summary>
            属性攻撃 = 1,
            /// <summary>ステータス減算</summary>
            ステータス減算 = 2,
            /// <summary>状態異常</summary>
            状態異常 = 3,
        }

        /// <summary>レイドリミットギミック属性種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum RaidLimitGimmickEffectType
        {
            /// <summary>火</summary>
            火属性 = 1,
            /// <summary>水</summary>
            水属性 = 2,
            /// <summary>木</summary>
            木属性 = 3,
            /// <summary>闇</summary>
            闇属性 = 4,
            /// <summary>光</summary>
            光属性 = 5,
            /// <summary>無</summary>
            無属性 = 6,
            /// <summary>HitPoint</summary>
            HitPoint = 7,
            /// <summary>毒</summary>
            毒 = 8,
            /// <summary>属性バリア</summary>
            属性バリア = 9,
        }

        /// <summary>制限モードタイプ</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum LimitGimmickModeType
        {
            /// <summary>
            /// 通常
            /// </summary>
            Normal = 0,

            /// <summary>
            /// 難しい
            /// </summary>
            Boost = 1,

            /// <summary>
            /// とても易しい
            /// </summary>
            Rest = 2,
        }

        /// <summary>レイドのクエストのエリア種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum RaidQuestAreas
        {
            /// <summary>
            /// Areas are numbered 1 to 4 from 初級 to 超級. There is no zero member, so
            /// default(RaidQuestAreas) is an unnamed 0.
            /// </summary>
            初級 = 1,
            中級 = 2,
            上級 = 3,
            超級 = 4
        }

        /// <summary>レイドのクエストのメンバー数</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum RaidQuestMemberCount
        {
            /// <summary>
            /// These are the same member names as RaidQuestAreas, but each value here is a member
            /// count. For example, 上級 is 3 as an area and 8 as a count. The counts grow by two per
            /// tier: 4, 6, 8, 10.
            /// </summary>
            初級 = 4,
            中級 = 6,
            上級 = 8,
            /// <summary>
            /// Casting an area number straight to this enum does not convert it.
            /// (RaidQuestMemberCount)3 is an unnamed value, not the 8 that belongs to 上級.
            /// </summary>
            超級 = 10
        }

        /// <summary>レイドクエスト報酬の種別</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum RaidQuestRewardCategory
        {
            /// <summary>
            /// Zero means no reward. The other values are grouped by range: 1 and 2 are base
            /// rewards, 10 is luck, 20 to 40 are drops and kills, 51 to 53 are records, and 100 is
            /// lottery.
            /// </summary>
            なし = 0,
            基本報酬ノーマル = 1,
            基本報酬レア = 2,

            ラック報酬 = 10,

            /// <summary>
            /// The drop and kill rewards each take a whole ten: 20, 30 and 40.
            /// </summary>
            ドロップソウル報酬 = 20,
            ドロップ宝箱報酬 = 30,
            キル報酬 = 40,

            /// <summary>
            /// The record rewards share the fifties and are numbered 51 to 53, with no member at
            /// 50.
            /// </summary>
            ホストレコード報酬 = 51,
            マックスレコード報酬 = 52,
            ラストレコード報酬 = 53,

            /// <summary>
            /// The lottery reward stands alone at 100, well past the other groups.
            /// </summary>
            抽選報酬 = 100,
        }

        /// <summary>レイドルーム公開型</summary>
        /// <remarks>WebApp側と同期</remarks>
        public enum RaidRoomSharedType
        {
            /// <summary>全ユーザーに公開</summary>
            全公開 = 0,

            /// <summary>フレンドかチーム所属プレイヤーに公開</summary>
            フレンド＿チームのみ = 1,

            /// <summary>ロビーにルームを公開しない</summary>
            公開しない = 2,
        }

        #endregion Raid
    }
}
