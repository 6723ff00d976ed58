/*
 * Collects client battle constants on top of BattleConstBase. It holds enums for cut-in play,
 * background colour, chase results and stamp categories; numeric limits, rates and effect ids; and
 * static readonly tables of positions, weights and colours. The tables are keyed by DeckPosition
 * Position1 to Position5, PlayerType Player and Enemy, or six ElementType members, so indexing
 * with any other key throws KeyNotFoundException. Consts are compiled into the code that reads
 * them, while the static readonly fields are built once, when the type is first used.
 */
using System.Collections.Generic;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// BattleTurnMaxCount is declared new, so it hides any inherited member of that name; code that
    /// reads it through BattleConstBase does not see 99.
    /// </summary>
    public class BattleConst : BattleConstBase
    {
        /// <summary>
        /// カットイン再生タイプ
        /// </summary>
        public enum AnimationPlayType
        {
            /// <summary>
            /// The values are implicit: 開始 is 0 and 終了 is 1, so default(AnimationPlayType) is 開始.
            /// </summary>
            開始,
            終了,
        }

        /// <summary>
        /// 背景色タイプ
        /// </summary>
        public enum BackGroundColorType
        {
            /// <summary>
            /// Members are numbered 0 to 7 in declaration order, so 黒100 is 6 and ChaseAction is 7.
            /// Inserting a member shifts every later value that is stored as an int.
            /// </summary>
            基本,
            白,
            黒50,
            フェードイン白,
            フェードイン黒,
            白フラッシュ,
            黒100,
            ChaseAction,
        }

        public enum ChaseActionResultType
        {
            /// <summary>
            /// None is 0, so an unset ChaseActionResultType field reads as None.
            /// </summary>
            None,
            Great,
            Good,
            Bad
        }

        public enum StampCategoryType
        {
            /// <summary>
            /// 会話1 and 会話2 are fixed at 1 and 2, and 指示 and 行動 follow as 3 and 4. No member is 0,
            /// so default(StampCategoryType) names no category.
            /// </summary>
            会話1 = 1,
            会話2 = 2,
            指示,
            行動,
        }

        /// <summary>
        /// バフ最大値（200％）
        /// </summary>
        public const double MaxBuff = 2d;

        /// <summary>
        /// バフ最小値（50％）
        /// </summary>
        public const double MinBuff = 0.5;

        /// <summary>
        /// 防御時のバフ値（25％）
        /// </summary>
        public const double GuardBuff = 0.25;
        
        /// <summary>
        /// スキル最大ターン（100ターン）
        /// </summary>
        public const int MaxCastTurn = 100;

        /// <summary>
        /// スキル無制限（100万ターン）
        /// </summary>
        public const int InfinityTurn = 1000000;

        /// <summary>
        /// 最小エフェクトID
        /// </summary>
        public const int MinEffectId = 10000;

        /// <summary>
        /// 瀕死割合
        /// </summary>
        public const double DyingRate = 0.2;
        // ゲージの最小値
        public const float MinBurstGauge = 0;

        // ゲージの最大値
        public const float MaxBurstGauge = 100;

        /// <summary>
        /// 999 is the largest value with three decimal digits, so a count capped here never needs a
        /// fourth digit.
        /// </summary>
        public const int MaxComboNum = 999;

        /// <summary>
        /// The two-argument Vector3 constructor sets z to 0, here and in the side position tables
        /// below.
        /// </summary>
        public static readonly Vector3 SkillPositionOffset = new Vector3(0.6f, 0.0f);

        /// <summary>
        /// Shifts along y only, by 1.8 units.
        /// </summary>
        public static readonly Vector3 DamagePointTotalAdjustedPosition = new Vector3(0f, 1.8f, 0);

        /// <summary>
        /// The Player and Enemy positions mirror each other across x = 0 at the same height of
        /// 1.86. A PlayerType without an entry throws on lookup.
        /// </summary>
        public static readonly Dictionary<PlayerType, Vector3> BurstAttackPosition =
            new Dictionary<PlayerType, Vector3>{
                                                    {PlayerType.Player, new Vector3(3, 1.86f, 0)},
                                                    {PlayerType.Enemy, new Vector3(-3, 1.86f, 0)}
                                                };

        /// <summary>
        /// The player side uses positive x, and EnemySidePositions holds the same points with x
        /// negated. For example, Position4 is (3.10, 1.2) here and (-3.10, 1.2) there, so an edit
        /// must be made on both sides to keep the mirror.
        /// </summary>
        public static readonly Dictionary<DeckPosition, Vector3> PlayerSidePositions =
            new Dictionary<DeckPosition, Vector3>
                {
                    {DeckPosition.Position1, new Vector3(2.6f, 3.1f)},
                    {DeckPosition.Position2, new Vector3(1f, 2.5f)},
                    {DeckPosition.Position3, new Vector3(1.5f, 0.5f)},
                    {DeckPosition.Position4, new Vector3(3.10f, 1.2f)},
                    {DeckPosition.Position5, new Vector3(2.0f, 1.9f)},
                };

        /// <summary>
        /// Slot order is not spatial order: Position3 sits lowest at y 0.5 and Position1 highest at
        /// y 3.1.
        /// </summary>
        public static readonly Dictionary<DeckPosition, Vector3> EnemySidePositions = new Dictionary<DeckPosition, Vector3>
                                                                                        {
                                                                                            {DeckPosition.Position1, new Vector3(-2.6f, 3.1f)},
                                                                                            {DeckPosition.Position2, new Vector3(-1f, 2.5f)},
                                                                                            {DeckPosition.Position3, new Vector3(-1.5f, 0.5f)},
                                                                                            {DeckPosition.Position4, new Vector3(-3.10f, 1.2f)},
                                                                                            {DeckPosition.Position5, new Vector3(-2.0f, 1.9f)},
                                                                                        };

        /// <summary>
        /// The weights sum to 20 + 30 + 20 + 10 + 20 = 100, so each reads as a percentage.
        /// Position2 has the largest weight and Position4 the smallest.
        /// </summary>
        public static readonly Dictionary<DeckPosition, int> EnemyTargetingRate = new Dictionary<DeckPosition, int>
                                                                                    {
                                                                                        {DeckPosition.Position1, 20},
                                                                                        {DeckPosition.Position2, 30},
                                                                                        {DeckPosition.Position3, 20},
                                                                                        {DeckPosition.Position4, 10},
                                                                                        {DeckPosition.Position5, 20},
                                                                                    };
        /// <summary>
        /// Every x offset is negative, ranging from -1.1 to -2.4. Position4 pairs the largest
        /// player x (3.10) with the largest offset (-2.4).
        /// </summary>
        public static readonly Dictionary<DeckPosition, Vector3> MeleeAttackPositionOffset = new Dictionary<DeckPosition, Vector3>
                                                                                            {
                                                                                                {DeckPosition.Position1, new Vector3(-1.85f, -0.4f)},
                                                                                                {DeckPosition.Position2, new Vector3(-1.1f, -0.1f)},
                                                                                                {DeckPosition.Position3, new Vector3(-1.1f, 0.35f)},
                                                                                                {DeckPosition.Position4, new Vector3(-2.4f, 0.40f)},
                                                                                                {DeckPosition.Position5, new Vector3(-1.58f, -0.1f)}
                                                                                            };

        /// <summary>
        /// Color32 takes byte channels from 0 to 255, and every entry has alpha 255; the 00
        /// literals are simply 0. 無 is a dark grey of (60, 60, 60).
        /// </summary>
        public static readonly Dictionary<ElementType, Color32> FullCutInColor = new Dictionary<ElementType, Color32>
        {
                { ElementType.火, new Color32(255, 42, 00, 255) },
                { ElementType.水, new Color32(00, 85, 255, 255) },
                { ElementType.木, new Color32(00, 204, 00, 255) },
                { ElementType.闇, new Color32(135, 0, 204, 255) },
                { ElementType.光, new Color32(255, 200, 00, 255) },
                { ElementType.無, new Color32(60, 60, 60, 255) },
        };

        /// <summary>
        /// This table also sums to 100 (20 + 35 + 20 + 10 + 15), but it differs from
        /// EnemyTargetingRate at Position2 (35 vs 30) and Position5 (15 vs 20).
        /// </summary>
        public static readonly Dictionary<DeckPosition, int> TargetRate = new Dictionary<DeckPosition, int>
                                                                           {
                                                                               {DeckPosition.Position1, 20},
                                                                               {DeckPosition.Position2, 35},
                                                                               {DeckPosition.Position3, 20},
                                                                               {DeckPosition.Position4, 10},
                                                                               {DeckPosition.Position5, 15},
                                                                           };

        /// <summary>
        /// バーストチェイン開始数
        /// </summary>
        public const int MinBurstChainCount = 2;

        /// <summary>
        /// ターン最大数
        /// </summary>
        public new const int BattleTurnMaxCount = 99;

        /// <summary>
        /// 戦闘ログの最大保存数
        /// </summary>
        public const int BattleLogLimit = 60;

        /// <summary>
        /// チャットログの最大保存数
        /// </summary>
        public const int ChatLogLimit = 30;

        /// <summary>
        /// プレイヤーのユーザーネームの長さ（文字数）
        /// </summary>
        public const int MaxLengthUserName = 3;

        /// <summary>
        /// HP回復 ID
        /// </summary>
        public const int SkillHealSoundEffectId = 7;

        /// <summary>
        /// マジックシールドブレイク発動確率
        /// </summary>
        public const int MagicShieldBreakRate = 30;

        /// <summary>
        /// レイドバトルでの最大人数数
        /// </summary>
        public const int RaidMaxPlayerCount = 10;

        /// <summary>
        /// マルチバトルでの最大人数数
        /// </summary>
        public const int MultiMaxPlayerCount = 5;

        public const int MultiPlayTime = 60;

        public const int CriticalRangeFrame = 2;

        /// <summary>
        /// 毒状態のダメージ比率（10％）
        /// </summary>
        public const int PoisonDamageRate = 10;

        /// <summary>
        /// Declared as float, unlike the int MultiPlayTime and CriticalRangeFrame beside it, so a
        /// fractional value such as 4.5f fits without a type change.
        /// </summary>
        public const float ChaseActionChanceTime = 5f;

        /// <summary>
        /// 毒 ターン開始 ぷしゅ
        /// </summary>
        public const int PoisonExecutionEffectId = 200021;

        /// <summary>
        /// 毒 ターン終了 キュピーン
        /// </summary>
        public const int PoisonTriggerEffectId = 210021;

        /// <summary>
        /// 麻痺 ターン開始 グワッシャンBi
        /// </summary>
        public const int ParalysisExecutionEffectId = 200022;

        /// <summary>
        /// 麻痺 ターン終了 キュピーン
        /// </summary>
        public const int ParalysisTriggerEffectId = 210022;

        /// <summary>
        /// 回復 ターン開始 ひゅーん
        /// </summary>
        public const int HealExecutionEffectId = 200031;

        /// <summary>
        /// 回復 ダメージ ブチャー
        /// </summary>
        public const int HealTriggerEffectId = 200032;

        /// <summary>
        /// マジックシールド開放
        /// </summary>
        public const int HealShieldBreakEffectId = 420101;

        /// <summary>
        /// 毒状態
        /// </summary>
        public const int PoisonCharacterEffectId = 220021;

        /// <summary>
        /// 麻痺状態
        /// </summary>
        public const int ParalysisCharacterEffectId = 220022;

        /// <summary>　スタンプ保存最大数　</summary>
        public const int StampCount = 10;

        /// <summary>　リミットブースト発動時のスキルマスターID　</summary>
        public const int LimitBoostStatusUpEffectId = 600001;

        /// <summary>　リミットブースト終了時のスキルマスターID　バフがなくなる際はこちらを使用</summary>
        public const int LimitRestStatusBackEffectId = 600002;

        /// <summary>　リミットブースト発動時のスキルマスターID　</summary>
        public const int LimitBoostBuffEffectId = 600001;

        /// <summary>　リミットゲージにオーブ加算時スキルマスターID　</summary>
        public const int LimitRampOrbEffectId = 600003;

        /// <summary>　リミットブーストのテキスト演出用　</summary>
        public const int LimitAttackTextEffectId = 600004;

        /// <summary>　リミットブーストが使用が可能になったときの演出用　</summary>
        public const int LimitMaxGaugeEffectId = 600005;

        /// <summary>　リミットブーストのテキスト演出用　</summary>
        public const int LimitMaxTextEffectId = 600006;

        /// <summary>　リミットゲージの演出用　</summary>
        public const int LimitGaugeOrbEffectId = 600007;
    }
}
