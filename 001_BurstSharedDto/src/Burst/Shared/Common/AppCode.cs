/*
 * Gathers the game's shared codes: nested enums whose integers name categories, states and result
 * kinds, plus constants for limits, costs and intervals, and two tables keyed by Rarity. Many of
 * the enums carry DebugNamingEnum, which attaches a label for a debug menu. The integer behind a
 * member is what gets cast, compared or hashed (TradeCharacterDto puts (int)ElementType into its
 * token values), so renumbering a member changes behaviour elsewhere.
 * ActionPointHealIntervalTimeSpan is built from the const ActionPointHealIntervalSeconds, which is
 * substituted at compile time, so its later declaration is harmless: 180 seconds gives three
 * minutes. Caps such as MaxGold at 99,999,999 stay below int.MaxValue.
 */
using System;
using System.Collections.Generic;
using Burst.Shared.ForDebug;

namespace Burst.Shared.Common
{
    /// <summary>
    /// Declared as an ordinary class but used as a container: members are reached as AppCode.X, and
    /// everything inside is a nested type, a constant or a static table, with no instance state.
    /// </summary>
    public class AppCode
    {
        /// <summary>
        /// 進化アイテムのカテゴリ
        /// </summary>
        [DebugNamingEnum("進化アイテム種別")]
        public enum EvolutionItemCategory
        {
            /// <summary>
            /// Values start at 1, so default(EvolutionItemCategory), which is 0, names no member.
            /// </summary>
            進化アイテム = 1,
            聖域アイテム = 2,
        }

        /// <summary>
        /// 属性
        /// </summary>
        [DebugNamingEnum("属性")]
        public enum ElementType
        {
            /// <summary>
            /// なし (0) is the default and 無 (6) is a separate member; TradeCharacterDto hashes
            /// (int)ElementType, so these numbers enter exchange tokens.
            /// </summary>
            なし = 0,
            火 = 1,
            水 = 2,
            木 = 3,
            闇 = 4,
            光 = 5,
            無 = 6
        }

        /// <summary>
        /// 武器種
        /// </summary>
        [DebugNamingEnum("武器種")]
        public enum WeaponType : int
        {
            /// <summary>
            /// Weapon kinds run from 1 to 26 without gaps, and no member is 0.
            /// </summary>
            片手剣 = 1,
            短剣 = 2,
            両手剣 = 3,
            斧 = 4,
            双剣 = 5,
            大槌 = 6,
            槍 = 7,
            拳 = 8,
            足 = 9,
            爪 = 10,
            鈍器 = 11,
            弓 = 12,
            ボウガン = 13,
            杖 = 14,
            オーブ = 15,
            魔法書 = 16,
            ハンドガン = 17,
            ライフル = 18,
            ガトリング = 19,
            レーザー = 20,
            ミサイル = 21,
            鞭 = 22,
            チャクラム = 23,
            暗器 = 24,
            バズーカ = 25,
            刀 = 26,
            // Item attacks, which the battle client reads and no weapon above stands for.
            Item = 27,
            /// <summary>
            /// AssignedItem and SpecialItem continue after Item as 28 and 29.
            /// </summary>
            AssignedItem = 28,
            SpecialItem = 29,
        }

        /// <summary>
        /// 国ID
        /// </summary>
        [DebugNamingEnum("国ID")]
        public enum CountryType
        {
            /// <summary>
            /// Countries run from 1 to 7; the constant PigCountryId is 8, one above the last member
            /// here.
            /// </summary>
            騎士の国フランベルク = 1,
            魔法の国ロモスガーデン = 2,
            野生の国アフライン = 3,
            華の国チャーリン = 4,
            和の国ジャピニオン = 5,
            機械の国アーメルバレー = 6,
            竜の都ドラゴニオン = 7
        }

        /// <summary>
        /// キャラクタータイプ
        /// </summary>
        [DebugNamingEnum("キャラクタータイプ")]
        public enum CharacterStatusType
        {
            /// <summary>
            /// Numbering starts at 0, so an unset CharacterStatusType is バランス.
            /// </summary>
            バランス = 0,
            アタック = 1,
            ディフェンス = 2,
            フィジカル = 3
        }

        /// <summary>
        /// パーティ位置
        /// </summary>
        [DebugNamingEnum("パーティ位置")]
        public enum DeckPosition : int
        {
            /// <summary>
            /// Each value equals its slot number from 1 to 5, counting from 1 like
            /// DefaultMainDeckId; casting 0 gives a value with no name.
            /// </summary>
            Position1 = 1,
            Position2 = 2,
            Position3 = 3,
            Position4 = 4,
            Position5 = 5,
        }

        /// <summary>
        /// レアリティ
        /// </summary>
        [DebugNamingEnum("レアリティ")]
        public enum Rarity : int
        {
            /// <summary>
            /// MaxLevels and MaxLucks below key all six members, so MaxLevels[Rarity.Rare] is 30
            /// and MaxLucks[Rarity.SuperRare] is 90; indexing either table with an int cast outside
            /// 1 to 6 throws KeyNotFoundException.
            /// </summary>
            Normal = 1,
            NormalPlus = 2,
            Rare = 3,
            RarePlus = 4,
            SuperRare = 5, 
            SuperRarePlus = 6
        }

        /// <summary>
        /// 強化アイテムの種類
        /// </summary>
        [DebugNamingEnum("タスアイテムカテゴリ")]
        public enum PlusItemCategory 
        {
            /// <summary>HPプラス</summary>
            Hpプラス = 1,
            /// <summary>ATKプラス</summary>
            Atkプラス = 2,
            /// <summary>DEFプラス</summary>
            Defプラス = 3,
            /// <summary>スキルプラス</summary>
            Skillプラス = 4
        }

        /// <summary>
        /// アプリ内アイテムのカテゴリ
        /// </summary>
        [DebugNamingEnum("アイテムカテゴリ")]
        public enum EquipCategory
        {
            /// <summary>
            /// Values are spaced by tens, with 15 slotted between the two diamond kinds; this is
            /// not a [Flags] enum, so values are compared whole, not combined.
            /// </summary>
            何もなし = 0,
            無料ダイヤ = 10,
            有料ダイヤ = 15,
            /// <summary>
            /// ダイヤ区別無し sits at 10000, far from the rest, and is its own member rather than a sum of
            /// 無料ダイヤ and 有料ダイヤ, which would be 25.
            /// </summary>
            ダイヤ区別無し = 10000,
            ゴルド = 20,
            クエスト経験値 = 30,
            キャラクター = 40,
            強化アイテム = 50,
            進化アイテム = 60,
            /// <summary>
            /// パーティーコスト拡張アイテム
            /// </summary>
            パーティコスト = 80,
            /// <summary>
            /// フレンドポイント
            /// </summary>
            フレンドポイント = 90,
            /// <summary>
            /// フレンド上限拡張アイテム
            /// </summary>
            フレンド上限 = 110,
            /// <summary>
            /// キャラクター管理上限拡張アイテム
            /// </summary>
            キャラクター所持上限 = 120,
            /// <summary>
            /// After キャラクター所持上限 (120) the numbers skip 130 and continue from 140 to 170.
            /// </summary>
            チケット = 140,
            レイドトークン = 150,
            マンスリーパス = 160,
            アイテムセット = 170
        }

        /// <summary>
        /// 代替アイテムタイプ
        /// </summary>
        [DebugNamingEnum("代替アイテムタイプ")]
        public enum CoverItemType : int
        {
            /// <summary>
            /// Values are not consecutive, so only these seven ints name a member; Enum.IsDefined
            /// returns false for 41, for example.
            /// </summary>
            通常宝箱 = 11,
            通常ソウル = 12,
            レア宝箱 = 21,
            レアソウル = 22,
            ラック宝箱 = 31,
            ラックソウル = 32,
            激レアソウル = 42
        }

        /// <summary>アクションポイントの回復間隔</summary>
        public static readonly TimeSpan ActionPointHealIntervalTimeSpan = TimeSpan.FromSeconds(ActionPointHealIntervalSeconds);
        /// <summary>アクションポイントの回復間隔(秒)</summary>
        public const int ActionPointHealIntervalSeconds = 180;
        /// <summary>クエストチケットの名称</summary>
        public const string QuestTicketName = "勇気の証";

        /// <summary>レアリティ毎のキャラクターレベルの最大値</summary>
        public static readonly Dictionary<Rarity, int> MaxLevels = new Dictionary<AppCode.Rarity, int>()
        {
            { AppCode.Rarity.Normal, 15 },
            { AppCode.Rarity.NormalPlus, 20 },
            { AppCode.Rarity.Rare, 30 },
            { AppCode.Rarity.RarePlus, 50 },
            { AppCode.Rarity.SuperRare, 75 },
            { AppCode.Rarity.SuperRarePlus, 100 }
        };

        /// <summary>
        /// レアリティ毎のラックの最大値
        /// </summary>
        public static readonly Dictionary<Rarity, int> MaxLucks = new Dictionary<AppCode.Rarity, int>()
        {
            { AppCode.Rarity.Normal, 30 },
            { AppCode.Rarity.NormalPlus, 30 },
            { AppCode.Rarity.Rare, 30 },
            { AppCode.Rarity.RarePlus, 60 },
            { AppCode.Rarity.SuperRare, 90 },
            { AppCode.Rarity.SuperRarePlus, 100 }
        };

        /// <summary>
        /// 強化アイテムの係数
        /// </summary>
        public static readonly Dictionary<int, int> PlusItemCoefficients = new Dictionary<int, int>()
        {
            { 1, 50 },
            { 2, 35 },
            { 3, 20 },
            { 4, 15 }
        };

        /// <summary>初期パーティのデフォルトのインデックス(1始まり)</summary>
        public const int DefaultMainDeckId = 1;

        /// <summary>ニックネームの最大文字数</summary>
        public const int NicknameMaxLength = 12;

        /// <summary>パーティー名の最大文字数</summary>
        public const int PartyNameMaxLength = 8;

        /// <summary>チーム名の最大文字数</summary>
        public const int TeamNameMaxLength = 12;

        /// <summary>チームの最大人数</summary>
        public const int MaxTeamMember = 5;

        /// <summary>AP回復で消費するダイヤ数</summary>
        public const int RecoveryApDiamond = 3;

        /// <summary>キャラクター最大数</summary>
        public const int MaxCharacterCount = 500;

        /// <summary>デッキの最大コスト</summary>
        public const int MaxDeckCost = 200;

        /// <summary>キャラクター管理上限拡張で消費するダイヤ数</summary>
        public const int ExtendBoxDiamond = 3;

        /// <summary>キャラクター管理上限拡張アイテム使用時の拡張キャラクター数</summary>
        public const int ExtendBoxNum = 5;

        /// <summary>チームボックスガチャに必要なポイント</summary>
        public const int TeamBoxGachaNeedPoint = 10000;

        /// <summary>ガチャ最大実行回数</summary>
        public const int GachaMaxExecCount = 10;

        /// <summary>コンティニューで消費する数</summary>
        public const int BattleContinueNeedDiamond = 3;

        /// <summary>自分のパーティ修復時に消費する数</summary>
        public const int SelfPartyRepairNeedDiamond = 3;

        /// <summary>相手のパーティ修復で消費する数</summary>
        public const int OthersPartyRepairNeedDiamond = 1;

        /// <summary>GvG本戦の二ターン以降に全滅しているときに増加させるタイム</summary>
        public const int GvGSecondAllDeadPenaltyTime = 3;

        /// <summary>GvG本戦の二ターン以降に全滅しているときのホーリーポイントの獲得量割合</summary>
        public const int GvGSecondGotHolyPointPercentageByAllDead = 30;

        /// <summary>国No?IDが異なるため最大国ID</summary>
        public const int PigCountryId = 8;

        /// <summary>最大ゴールド所持数</summary>
        public const int MaxGold = 99999999;

        /// <summary>最大ガチャポイント所持数</summary>
        public const int MaxGachaPoint = 99999999;

        /// <summary>最大ダイヤ所持数</summary>
        public const int MaxDiamond = 99999999;

        /// <summary>最大クエストチケット所持数</summary>
        public const int MaxQuestTicket = 99999;

        /// <summary>ゴールド売却時のゴールド上限値</summary>
        public const int TradeLimitGold = 1000000;

        /// <summary>アリーナのポイントに変換するランクの幅</summary>
        public const int ArenaPointByRankRange = 100;

        /// <summary>フレンドマルチ経験値倍率を変更するフレンド数上限値</summary>
        public const int FriendMultiBonusMaxCount = 10000;

        /// <summary>募集用メッセージ最大文字数</summary>
        public const int RecruitMessageMaxLength = 34;

        /// <summary>募集・申請保存期間（日）</summary>
        public const int RecruitAndRequestRetentionPeriod = 7;

        /// <summary>
        /// APIのエラーコード
        /// </summary>
        public enum ApiErrorCode
        {
            /// <summary>
            /// None is 0 and the other codes are sparse (1, 101, 302, 303, 998, 999); casting an
            /// undefined int gives a value whose ToString is just its digits.
            /// </summary>
            None = 0,
            /// <summary>強制アップデート</summary>
            VersionUpdate = 1,
            /// <summary>アカウント移行が発生した</summary>
            UserDataTransferred = 101,
            /// <summary>トップへの強制リダイレクト</summary>
            RedirectTop = 302,
            /// <summary>お問い合わせへの強制リダイレクト</summary>
            RedirectToContact = 303,
            /// <summary>サーバリサイクル</summary>
            ServerRecycling = 998,
            /// <summary>メンテナンス</summary>
            Maintenance = 999
        }

        /// <summary>
        /// 連続ログイン報酬のタイプ
        /// </summary>
        public enum LoginBonusType
        {
            /// <summary>継続</summary>
            継続 = 0,
            /// <summary>初心者限定連続ログイン</summary>
            初心者限定連続 = 1,
            /// <summary>通常の連続ログイン</summary>
            通常連続 = 2,
            /// <summary>マンスリーパス</summary>
            マンスリーパス = 3,
            /// <summary>カムバック限定</summary>
            カムバック限定 = 4
        }

        /// <summary>
        /// フレンドとの関係性
        /// </summary>
        public enum UserRelationType
        {
            /// <summary>
            /// No explicit values, so these are 0, 1 and 2 in order; inserting a member before チーム
            /// would change its number.
            /// </summary>
            無関係,
            フレンド,
            チーム
        }

        /// <summary>
        /// Implicitly numbered 0 to 2, with なし as the default.
        /// </summary>
        public enum RecruitmentState
        {
            /// <summary>
            /// 無し
            /// </summary>
            なし,

            /// <summary>
            /// 募集中
            /// </summary>
            募集中,

            /// <summary>
            /// 申請中
            /// </summary>
            申請中
        }

        /// <summary>
        /// ニュースのカテゴリー
        /// </summary>
        public enum NewsCategory
        {
            /// <summary>
            /// お知らせ
            /// </summary>
            お知らせ,

            /// <summary>
            /// イベント
            /// </summary>
            イベント,

            /// <summary>
            /// キャンペーン
            /// </summary>
            キャンペーン
        }

        /// <summary>
        /// ニュースのプレファブタイプ
        /// </summary>
        public enum NewsPrefabType
        {
            /// <summary>
            /// 通常
            /// </summary>
            Normal,

            /// <summary>
            /// バナー
            /// </summary>
            Banner
        }

        /// <summary>
        /// フレンドのサポートのレーティング条件
        /// </summary>
        public enum AverageRankCondition
        {
            /// <summary>
            /// 全て takes the default value 0, and the three average bands follow as 1, 2 and 3.
            /// </summary>
            全て,
            平均50未満,
            平均50から99,
            平均100以上
        }

        /// <summary>
        /// フレンド状態
        /// </summary>
        public enum FriendStatus
        {
            /// <summary>
            /// Implicit values 0 to 3; 申請可能 is what an unset FriendStatus holds.
            /// </summary>
            申請可能,
            フレンド,
            申請中,
            承認待ち
        }

        /// <summary>
        /// クライアント端末の種類
        /// </summary>
        public enum ClientPlatform
        {
            /// <summary>
            /// Unknown is 0, so an unset ClientPlatform reads as Unknown rather than as either
            /// device kind.
            /// </summary>
            Unknown,
            IPhone,
            Android
        }

        /// <summary>
        /// プッシュ通知のカテゴリ
        /// </summary>
        public enum PushNotificationCategory
        {
            /// <summary>
            /// Categories run 1 to 8, plus Test at 99; no member is 0.
            /// </summary>
            Talk = 1,
            FriendApply = 2,
            ApFullRecovery = 3,
            EventStart = 4,
            RaidStartToTeamMember = 5,
            UserTimeline = 6,
            TeamTimeline = 7,
            GvG = 8,
            Test = 99
        }

        /// <summary>
        /// パーティ自動売却設定
        /// </summary>
        [DebugNamingEnum("自動売却設定")]
        [Flags]
        public enum AutoSellFlags
        {
            /// <summary>
            /// [Flags] lets settings combine with |: 星1キャラ | 金ブタ is 1 | 8 = 9, whose ToString is
            /// "星1キャラ, 金ブタ"; test a single setting with (value &amp; 星2キャラ) != 0 or HasFlag.
            /// </summary>
            なし = 0,
            星1キャラ = 1 << 0,
            星2キャラ = 1 << 1,
            星3キャラ = 1 << 2,
            金ブタ = 1 << 3
        }

        /// <summary>
        /// Implicitly 通常 = 0 and セール = 1.
        /// </summary>
        public enum ShopCategory
        {
            通常,
            セール
        }

        /// <summary>購入制限</summary>
        public enum TermsOfPurchaseType
        {
            /// <summary>購入制限無し</summary>
            購入制限_無し = 0,
            /// <summary>1回限り</summary>
            購入制限_1回限り = 1,
            /// <summary>アイテム所持中は購入不可</summary>
            購入制限_アイテム所持中は購入不可 = 2,
        }

        /// <summary>キャラクターの使用用途</summary>
        public enum CharacterUseType
        {
            /// <summary>通常</summary>
            Normal = 0,
            /// <summary>合成</summary> 
            Fusion = 1,
            /// <summary>売却</summary>
            Sell = 2
        }

        /// <summary>合成の成否</summary>
        public enum FusionResult
        {
            /// <summary>合成成功</summary>
            成功 = 0,
            /// <summary>合成大成功</summary>
            大成功 = 1
        }

        /// <summary>AP回復の実行結果</summary>
        public enum ExecuteRecoveryApResult
        {
            /// <summary>成功</summary>
            成功,
            /// <summary>APが上限(設定値をオーバーしているならありえない)</summary>
            Ap満タン
        }

        /// <summary>購入可能か</summary>
        public enum CanPurchaseResult
        {
            /// <summary>
            /// Implicitly 0 to 2 with 購入可能 first, so a default CanPurchaseResult reads as
            /// purchasable.
            /// </summary>
            購入可能,
            購入制限_購入済み,
            購入制限_アイテム所持中のため購入不可
        }

        /// <summary>ガチャタイプ</summary>
        [DebugNamingEnum("ガチャタイプ")]
        public enum GachaType : int
        {
            /// <summary>
            /// Types run 1 to 3; 0 names no gacha type.
            /// </summary>
            FriendPoint = 1,
            Diamond = 2,
            TeamBox = 3
        }

        /// <summary>ガチャ演出のID(マスターより)</summary>
        public enum GachaEffectId : int
        {
            /// <summary>通常演出</summary>
            通常 = 1,
            /// <summary>レア演出</summary>
            レア = 2
        }

        /// <summary>ガチャ演出のID(マスターより)</summary>
        public enum GachaIntroType : int
        {
            /// <summary>通常</summary>
            通常 = 1,
            /// <summary>レア</summary>
            レア = 2,
            /// <summary>BOXガチャ</summary>
            BOXガチャ = 3
        }

        /// <summary>
        /// チケットのカテゴリ
        /// </summary>
        public enum QuestTicketCategory
        {
            /// <summary>レイド用</summary>
            レイドの証 = 1,

            /// <summary>聖域用</summary>
            聖域の証 = 2,
            
            /// <summary>アリーナ</summary>
            アリーナチケット = 10,

            /// <summary>チケットクエスト</summary>
            チケットクエスト = 10000,
        }

        /// <summary>
        /// なし (0) marks no part, and the five parts are 1 to 5.
        /// </summary>
        [DebugNamingEnum("GvGのドラゴンのパーツ")]
        public enum GvGPartType
        {
            なし = 0,
            上部 = 1,
            右部 = 2,
            下部 = 3,
            左部 = 4,
            中部 = 5,
        }

        /// <summary>
        /// Numbers rise in the listed order from なし (0) to 本戦集計完了 (7), so numeric comparisons
        /// between statuses follow this sequence.
        /// </summary>
        [DebugNamingEnum("GvGのイベントステータス")]
        public enum GvGStatus
        {
            なし = 0,
            予選開催前 = 1,
            予選開催中 = 2,
            予選集計中 = 3,
            本戦開催前 = 4,
            本戦開催中 = 5,
            本戦集計中 = 6,
            本戦集計完了 = 7,
        }

        /// <summary>
        /// TOP is 0 and therefore the default.
        /// </summary>
        [DebugNamingEnum("GvG予選のランキング")]
        public enum GvGFirstRankingType
        {
            TOP = 0,
            通過ライン付近 = 1,
            自分のチーム付近 = 2,
        }

        /// <summary>
        /// Numbering differs from ElementType: 光 is 1 here but 5 there, and 火 is 5 here but 1
        /// there. Converting one enum to the other through int therefore changes the meaning, and
        /// only なし (0), 木 (3) and 無 (6) line up.
        /// </summary>
        [DebugNamingEnum("GvGの聖域")]
        public enum GvGSanctuaryType
        {
            なし = 0,
            光の聖域 = 1,
            闇の聖域 = 2,
            木の聖域 = 3,
            水の聖域 = 4,
            火の聖域 = 5,
            無の聖域 = 6,
        }

        /// <summary>
        /// Each value equals its turn count, so the int is 1, 3 or 5 turns directly; 2 and 4 name
        /// no member.
        /// </summary>
        [DebugNamingEnum("GvG本戦の仕掛けるターン数")]
        public enum GvGAttackTurnCountType
        {
            なし = 0,
            一ターン仕掛ける = 1,
            三ターン仕掛ける = 3,
            五ターン仕掛ける = 5,
        }

        /// <summary>ボックス拡張の実行結果</summary>
        public enum ExecuteExtendBoxResult
        {
            /// <summary>成功</summary>
            成功 = 0,
            /// <summary>Boxの最大模索の超過</summary>
            Box最大の超過 = 1
        }

        /// <summary>
        /// Only なし is set explicitly and the rest follow implicitly, so データ不正 is 1 and 終了済み is 8.
        /// </summary>
        public enum BattleApiErrorCode
        {
            なし = 0,
            データ不正,
            スタミナ切れ,
            時間外,
            全滅,
            未参加,
            報酬受取済み,
            ダイヤ回復済み,
            終了済み
        }

        /// <summary>シェアビンゴクエストの状態</summary>
        [DebugNamingEnum("シェアビンゴクエストの状態")]
        public enum ShareBingoQuestStatus
        {
            /// <summary>
            /// States run 0 to 3, with 未開封 as the default.
            /// </summary>
            未開封 = 0,
            開封済み = 1,
            クリア済み = 2,
            ビンゴ = 3
        }

        /// <summary>
        /// Values come in blocks of hundreds (101–110, 201–208, 301–305, 401–403, 501–502, 601–603,
        /// 701–712) with gaps such as 105–109, so a new member takes a free number instead of
        /// shifting others.
        /// </summary>
        public enum MissionCategory
        {
            マルチプレイでクエストをx回クリア = 101,
            特定属性の敵をx体倒す = 102,
            特定属性パーティでクエストをx回クリア = 103,
            曜日クエストで特定の敵をx体倒す = 104,
            コンティニューをx回 = 110,
            キャラクターをx体進化 = 201,
            強化合成でキャラクターをx体使用 = 202,
            レベル最大のキャラクターをx体作成 = 203,
            プラス強化をx体 = 204,
            プラス強化最大のキャラクターをx体作成 = 205,
            指定属性のレベル最大のキャラクターをx体作成 = 206,
            ラック最大のキャラクターをx回作成 = 207,
            強化合成をx回行う = 208,
            チームボックスガチャをx回 = 301,
            助っ人にx回選ばれる = 302,
            タイムラインにパーティ情報をx回投稿 = 303,
            X人以上のチームに参加する = 304,
            フレンド数がx人 = 305,
            指定されたレイドにx回参戦 = 401,
            指定されたレイドをx回クリア = 402,
            指定された国のレイドにx回参戦 = 403,
            アリーナでx回勝利 = 501,
            アリーナでxランクになる = 502,
            聖戦にx回参戦 = 601,
            指定された聖域をx回占有 = 602,
            指定された聖域の敵をx体倒す = 603,
            バーストアタックをx回 = 701,
            バーストチェインをx回 = 702,
            フルバーストチェインをx回 = 703,
            チェイスアクションのパーフェクトをx回 = 704,
            攻撃スキルでx体にとどめを刺す = 705,
            スキルをx回発動 = 706,
            クリティカルをx回発生 = 707,
            一度のバトルでコンボをx回 = 708,
            オーラギミックのマイナス効果をx回耐える = 709,
            バーストアタックを使わずにクエストをx回クリア = 710,
            スキルを使わずにクエストをx回クリア = 711,
            誰も戦闘不能にならずにクエストをx回クリア = 712
        }

        /// <summary>
        /// Implicitly 0 to 9 in the listed order; 実行可能 is the default and パラメータ不足 is 9.
        /// </summary>
        public enum ExecuteMissionMissType
        {
            実行可能,
            継続,
            達成,
            ビンゴ,
            達成済み,
            データ不正,
            該当マスタなし,
            失敗,
            条件を満たしてない,
            パラメータ不足
        }

        /// <summary>
        /// Conditions run 1 to 4; no member is 0.
        /// </summary>
        public enum InviteConditionCategory
        {
            クエストであるステージまで全てクリア = 1,
            招待した人とフレンドとなる = 2,
            招待した人とマルチする = 3,
            招待コードを入力 = 4,
        }

        /// <summary>
        /// Explicitly 0 to 2, with 投稿 as the default.
        /// </summary>
        public enum TimelineEntryCategory
        {
            投稿 = 0,
            シェアした投稿 = 1,
            アクティビティ = 2
        }

        /// <summary>
        /// なし (0) means no attachment, and the three attachment kinds are 1 to 3.
        /// </summary>
        public enum TimelineAttachmentCategory
        {
            なし = 0,
            パーティ  = 1,
            キャラ = 2,
            トロフィー = 3
        }

        /// <summary>取引する物の種類</summary>
        public enum TradeItemType
        {
            /// <summary>指定なし</summary>
            None,
            /// <summary>キャラクター</summary>
            Character,
            /// <summary>ゴールド</summary>
            Gold,
            /// <summary>進化アイテム</summary>
            EvolutionItem,
            /// <summary>クエストチケット</summary>
            QuestTicket,
        }

        /// <summary>
        /// Steps are 0, 100, 300 and 999 in rising order, with no 200 member, so progress can be
        /// compared numerically.
        /// </summary>
        [DebugNamingEnum("Raidチュートリアルステータス")]
        public enum RaidTutorialState
        {
            Start = 0,
            RaidTop = 100,
            RaidExchange = 300,
            End = 999
        }

        /// <summary>レイドの記録の種類</summary>
        public enum RaidRecordType
        {
            /// <summary>
            /// Record kinds run 1 to 3; 0 names none.
            /// </summary>
            ホストボーナス = 1,
            マックスダメージボーナス = 2,
            ラストアタックボーナス = 3
        }

        /// <summary>チュートリアルステータス</summary>
        [DebugNamingEnum("チュートリアルステータス")]
        public enum TutorialState : int
        {
            /// <summary>ニックネーム入力</summary>
            InputNickname = 100,
            /// <summary>リソースDL</summary>
            DownloadResource = 200,
            /// <summary>リソース移行受け入れ</summary>
            DownloadResourceTransfer = 201,
            /// <summary>キャラ選択</summary>
            SelectCharacter = 300,
            /// <summary>バトルチュートリアル</summary>
            Battle = 400,
            /// <summary>ガチャ</summary>
            Gacha = 500,
            /// <summary>パーティ合成</summary>
            PartyFusion = 600,
            /// <summary>パーティメンバー変更</summary>
            PartyMemberChange = 700,
            /// <summary>クエストチュートリアル完了</summary>
            QuestTop = 800,
            /// <summary>チュートリアル終了</summary>
            End = 999
        }

        /// <summary>
        /// なし is 0, and GvG予選 (5) and GvG本戦 (6) are separate quest types.
        /// </summary>
        [DebugNamingEnum("クエストタイプ")]
        public enum QuestType : int
        {
            なし = 0,
            イベント = 1,
            メイン = 2,
            レイド = 3,
            アリーナ = 4,
            GvG予選 = 5,
            GvG本戦 = 6,
            聖域 = 7,
        }

        /// <summary>トロフィー種別</summary>
        public enum TrophyGrade : int
        {
            /// <summary>
            /// 金 has the smallest number, so an ascending sort by value lists gold, then silver,
            /// then bronze.
            /// </summary>
            金 = 1,
            銀 = 2,
            銅 = 3,
        }

        /// <summary>トロフィーのカテゴリ</summary>
        public enum TrophyCategory : int
        {
            /// <summary>
            /// Categories run 1 to 7, and no member is 0.
            /// </summary>
            クエスト = 1,
            パーティ = 2,
            チームとフレンド = 3,
            レイド = 4,
            アリーナ = 5,
            聖域 = 6,
            バトル = 7,
        }

        /// <summary>昇順降順</summary>
        public enum OrderType
        {
            /// <summary>
            /// 昇順 is 0, so an unset OrderType means ascending.
            /// </summary>
            昇順 = 0,
            降順 = 1
        }
    }
}
