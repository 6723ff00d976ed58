/*
 * Holds the client's shared constants and lookup tables: default sound volumes and toggles, UI
 * alpha values, page sizes and selection limits, fixed Japanese message strings, and dictionaries
 * that map game enums and scene names to display labels, colours and animation names. Callers read
 * the values directly; nothing here computes anything at runtime beyond building the tables. The
 * const members are fixed at compile time, while the static fields are set once, in textual order,
 * by the static initializer the first time a static field is touched. If that initializer throws,
 * every static field of the class stays unreachable for the rest of the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core {
    /// <summary>
    /// Every dictionary is filled by a collection initializer, which calls Add for each entry, so a
    /// repeated key throws ArgumentException during type initialization; keys must stay unique when
    /// rows are added. Values may repeat: in AllowRecordingScenes five scene names share the battle
    /// label, and GachaScene and GachaResultScene share one label. A readonly dictionary only fixes
    /// the reference, so its entries can still change at runtime. ElementBackgroundColorways has no
    /// ElementType.なし entry, so indexing it with that value throws KeyNotFoundException, while
    /// ElementTypeConditionLabels maps なし to an empty string. In each colour pair the first colour
    /// is the brighter one.
    /// </summary>
    public static class ClientConst {
        /// <summary>
        /// Being const, this value is copied into each calling assembly at build time, so a change
        /// reaches callers only after they are rebuilt. The same holds for the volume defaults
        /// below, which all sit above MuteVolume (-6, -8, -10 and -10 against -80), and for the
        /// alpha, page-size and limit values.
        /// </summary>
        public const string DebugBase64EncodedTransactionReceipt = "DebugReceipt";
        /// <summary>
        /// ボイスのデフォルト音量を表す定数
        /// </summary>
        public const float DefaultVoiceVolume = -6f;

        /// <summary>
        /// ＢＧＭのデフォルト音量を表す定数
        /// </summary>
        public const float DefaultBgmVolume = -8f;

        /// <summary>
        /// 効果音のデフォルト音量を表す定数
        /// </summary>
        public const float DefaultSeVolume = -10f;
        /// <summary>
        /// バトル効果音のデフォルト音量を表す定数
        /// </summary>
        public const float DefaultBattleSeVolume = -10f;

        /// <summary>
        /// サウンドのアクティブ状態のデフォルト値を表す定数
        /// </summary>
        public const bool DefaultSoundActive = true;

        /// <summary>
        /// バーストアニメーションのアクティブ状態のデフォルト値を表す定数
        /// </summary>
        public const bool DefaultBurstAnimationActive = true;

        /// <summary>
        /// 録画許可のデフォルト値を表す
        /// </summary>
        public const bool DefaultMovieRecActive = true;

        /// <summary>
        /// バイブレーションのアクティブ状態のデフォルト値を表す定数
        /// </summary>
        public const bool DefaultVibrateActive = false;
         
        /// <summary>
        /// マスターボリュームでのミュート時の値を表す定数
        /// </summary>
        public const float MuteVolume = -80f;

        /// <summary>
        /// ロングタップ判定を行う時間の長さを表す定数
        /// </summary>
        public const float LongTapTime = 0.5f;

        /// <summary>
        /// ボタン等の有効状態時のアルファ値を表す定数
        /// </summary>
        public const float EnabledAlpha = 1f;

        /// <summary>
        /// ボタン等の無効状態時のアルファ値を表す定数
        /// </summary>
        public const float DisabledAlpha = 0.5f;

        /// <summary>
        /// ＵＩ要素のＳＨＯＷ状態時のアルファ値を表す定数
        /// </summary>
        public const float ShowAlpha = 1f;

        /// <summary>
        /// ＵＩ要素のＨＩＤＥＤ状態時のアルファ値を表す定数
        /// </summary>
        public const float HideAlpha = 0f;

        /// <summary>
        /// キャラクターデッキのスクロールビューのページサイズを表す定数
        /// </summary>
        public const int ScrollViewCharacterPageSize = 50;

        /// <summary>
        /// スクロールビューのページサイズを表す定数
        /// </summary>
        public const int ScrollViewPageSize = 20;

        /// <summary>
        /// キャラクターデフォルトボタンIDを表す定数
        /// </summary>
        public const int CharacterDefaultButtonId = 0;

        /// <summary>
        /// 通信エラー時に表示するメッセージ文言を表す定数
        /// </summary>
        public const string NetworkErrorMessage = "通信エラーが発生しました。\n電波の良い所で再度お試しください。";

        /// <summary>
        /// 位置情報の取得に失敗した際に表示するメッセージ文言を表す定数
        /// </summary>
        public const string FailedGetLocationMessage = "位置情報が取得できませんでした。\n仮の位置情報を設定して先へ進みますか？";

        /// <summary>
        /// クエストチケットの共通画像ID
        /// </summary>
        public const int QuestTicketCommonImageId = 9999;

        /// <summary>
        /// 通貨名
        /// </summary>
        public const string CurrencyName = "ゴルド";

        /// <summary>
        /// プラスポーション
        /// </summary>
        public const string PlusItemName = "プラスポーション";

        /// <summary>
        /// 強化対象のキャラクターの最大数を表す定数
        /// </summary>
        public const int CharacterMaxSelectCount = 5;

        /// <summary>
        /// キャラクター合成の素材にできるキャラクターの最大数を表す定数
        /// </summary>
        public const int MaterialMaxSelectCount = 5;

        /// <summary>
        /// 一度に売却可能なキャラクター数を表す定数
        /// </summary>
        public const int SellMaxSelectCount = 10;

        /// <summary>
        /// マルチ合言葉の文字数を表す定数
        /// </summary>
        public const int MultiPassCodeLength = 3;

        /// <summary>
        /// マルチ参加の制限人数を表す定数
        /// </summary>
        public const int MultiMinUserNum = 2;

        /// <summary>
        /// フレンドガチャ必要ポイント
        /// </summary>
        public const int FriendGachaNeedPoint = 100;

        /// <summary>
        /// Yellow Color Hex Code
        /// </summary>
        public const string CommonYellowHexColor = "#FFDC00";

        /// <summary>
        /// Purple Color Hex Code
        /// </summary>
        public const string CommonPurpleHexColor = "#C864FF";

        /// <summary>
        /// Blue Color Hex Code
        /// </summary>
        public const string CommonBlueHexColor = "#00A0FF";

        /// <summary>
        /// Balloon label for new content. Like the message constants above, these strings are
        /// displayed as written, so the newline embedded in NetworkErrorMessage and
        /// FailedGetLocationMessage splits each of them over two lines.
        /// </summary>
        public const string BalloonHasNewMessage = "新着あり";
        /// <summary>
        /// Balloon label for time-limited content. Unlike these const labels, NoDataString further
        /// down is static readonly, so it is read at runtime instead of being copied into callers.
        /// </summary>
        public const string BalloonLimitedMessage = "期間限定";
        /// <summary>
        /// 録画を許可しているシーンの一覧
        /// </summary>
        public static readonly Dictionary<string, string> AllowRecordingScenes = new Dictionary<string, string> {
            {"HomeScene", "ホーム"},
            {"PartyDeckScene", "パーティトップ"},
            {"PartyMemberChangeScene", "パーティ編成"},
            {"PartyCharacterListScene", "キャラクター一覧"},
            {"PartyFusionScene", "強化合成"},
            {"PartyPlusScene", "プラス合成"},
            {"PartyEvolutionRebirthScene", "進化転化"},
            {"PartyItemScene", "進化アイテム一覧"},
            {"CharacterExchangeScene", "キャラクター交換所"},
            {"PartySellScene", "キャラクター売却"},
            {"LimitedShopScene", "限定ショップ"},
            {"QuestTicketShopScene", "チケットショップ"},
            {"ShopScene", "ショップ"},
            {"GachaScene", "ガチャ"},
            {"GachaResultScene", "ガチャ"},
            {"PreBattleScene", "バトル"},
            {"BattleScene", "バトル"},
            {"QuestSelectScene", "バトル"},
            {"QuestResultScene", "バトル"},
            {"RaidModeScene", "レイド"},
            {"RaidExchangeScene", "レイド"},
            {"RaidResultScene", "レイド"},
            {"GvGTopScene", "聖戦"},
            {"GvGFirstRoundScene", "聖戦予選"},
            {"GvGSecondRoundScene", "聖戦本戦"},
            {"SanctuaryQuestSelectScene", "バトル"},
            {"PresentBoxScene", "プレゼントBOX"},
            {"TeamMemberScene", "チームメンバー"},
            {"TeamRecruitScene", "チームメンバー募集"},
            {"TeamSearchScene", "チーム検索"},
            {"TeamChangeNameScene", "チーム名変更"},
            {"TeamShareBingoScene", "シェアビンゴ"},
            {"TeamBoxGachaScene", "BOXガチャ"},
            {"SettingsScene", "設定"},
        };

        /// <summary>
        /// 汎用レイヤー名リソース
        /// </summary>
        public static readonly int DefaultLayer = LayerMask.NameToLayer("Default");
        /// <summary>
        /// LayerMask.NameToLayer returns -1 when no layer with that name is defined in the
        /// project's layer settings, so a renamed or missing layer leaves these fields at -1
        /// instead of failing. Each lookup runs once, inside the static initializer, and the index
        /// is kept for the rest of the run, so a layer that exists gives a value from 0 to 31.
        /// </summary>
        public static readonly int UILayer = LayerMask.NameToLayer("UI");
        /// <summary>
        /// Resolved the same way as the two fields above, so it is also -1 if the layer is not
        /// defined; code that compares or assigns layers with it depends on that layer existing.
        /// </summary>
        public static readonly int DisableLayer = LayerMask.NameToLayer("Disable");

        /// <summary>
        /// 属性に紐づく配色の定義
        /// </summary>
        public static Dictionary<ElementType, Tuple<Color32, Color32>> ElementBackgroundColorways = new Dictionary<ElementType, Tuple<Color32, Color32>> {
            {ElementType.火, new Tuple<Color32, Color32>(new Color32(255, 30, 30, 255), new Color32(200, 0, 0, 255))},
            {ElementType.水, new Tuple<Color32, Color32>(new Color32(0, 100, 255, 255), new Color32(0, 0, 255, 255))},
            {ElementType.木, new Tuple<Color32, Color32>(new Color32(130, 230, 0, 255), new Color32(100, 200, 0, 255))},
            {ElementType.闇, new Tuple<Color32, Color32>(new Color32(170, 0, 200, 255), new Color32(110, 0, 130, 255))},
            {ElementType.光, new Tuple<Color32, Color32>(new Color32(255, 255, 0, 255), new Color32(255, 220, 0, 255))},
            {ElementType.無, new Tuple<Color32, Color32>(new Color32(120, 120, 120, 255), new Color32(90, 90, 90, 255))},
        };

        /// <summary>
        /// データがない場合に対象部分に表示する文字列
        /// </summary>
        public static readonly string NoDataString = "―";

        /// <summary>
        /// 属性を表示する際の文言定義
        /// </summary>
        public static readonly Dictionary<ElementType, string> ElementTypeConditionLabels = new Dictionary<ElementType, string> {
            {ElementType.なし, string.Empty},
            {ElementType.火, "火"},
            {ElementType.水, "水"},
            {ElementType.木, "木"},
            {ElementType.闇, "闇"},
            {ElementType.光, "光"},
            {ElementType.無, "無"},
        };

        /// <summary>
        /// ソート条件を表す文言の定義
        /// </summary>
        public static readonly Dictionary<SortCondition, string> SortConditionsLabels = new Dictionary<SortCondition, string> {
            {SortCondition.なし, string.Empty},
            {SortCondition.強化用, "強化"},
            {SortCondition.売却用, "売却"},
            {SortCondition.鍵つき, "鍵"},
        };
        /// <summary>
        /// ソート対象一覧
        /// </summary>
        public static readonly Dictionary<SortDisplay, string> SortDisplayLabels = new Dictionary<SortDisplay, string> {
            {SortDisplay.入手順, "入手順"},
            {SortDisplay.レア度, "レア度"},
            {SortDisplay.攻撃力, "攻撃力"},
            {SortDisplay.防御力, "防御力"},
            {SortDisplay.HP, "HP"},
            {SortDisplay.Cost, "COST"},
            {SortDisplay.Lv, "Lv"},
            {SortDisplay.属性, "属性"},
            {SortDisplay.Luck, "LUCK"},
            {SortDisplay.スキル, "スキル"},
            {SortDisplay.パッシブスキル, "パッシブ"},
            {SortDisplay.バーストゲージ回復, "Bゲージ"},
        };

        /// <summary>
        /// グルーピング表示するソート対象の定義
        /// </summary>
        public static SortDisplay[] GroupingSortDisplays = new[] { SortDisplay.スキル, SortDisplay.パッシブスキル };

        /// <summary>
        /// フレンドガチャ説明に含まれるクエストチケットで画像があるチケットIDを格納しています
        /// </summary>
        public static int[] ExistsImageQuestTicketIds = new int[] { 1,2,3,4,5,6,7,8,9,10,11,12,13,100 };

        /// <summary>
        /// プッシュ通知定義
        /// </summary>
        public static readonly Dictionary<PushNotificationCategory, string> PushNotificationNames = new Dictionary<PushNotificationCategory, string> {
            {PushNotificationCategory.Talk, "トーク"},
            {PushNotificationCategory.FriendApply, string.Join(System.Environment.NewLine, new [] { "フレンド", "申請" })},
            {PushNotificationCategory.ApFullRecovery, "AP全回復"},
            {PushNotificationCategory.EventStart, string.Join(System.Environment.NewLine, new [] { "イベント", "開始" })},
            {PushNotificationCategory.RaidStartToTeamMember, "レイド開始"},
            {PushNotificationCategory.UserTimeline, "自分のタイムライン"},
            {PushNotificationCategory.TeamTimeline, "チームタイムライン"},
            {PushNotificationCategory.GvG, "聖戦"},
        };

        /// <summary>
        /// 自動売却設定定義
        /// </summary>
        public static readonly Dictionary<AutoSellFlags, string> AutoSellNames = new Dictionary<AutoSellFlags, string> {
            {AutoSellFlags.星1キャラ , "★１キャラ"},
            {AutoSellFlags.星2キャラ , "★２キャラ"},
            {AutoSellFlags.星3キャラ , "★３キャラ"},
            {AutoSellFlags.金ブタ , "金ブタ"},
        };

        /// <summary>
        /// 進化アイテム定義
        /// </summary>
        public static readonly Dictionary<EvolutionItemCategory, Dictionary<int, string>> EvolutionItemNames = new Dictionary<EvolutionItemCategory, Dictionary<int, string>> {
            {EvolutionItemCategory.進化アイテム, new Dictionary<int, string> {
                {1, "進化の砂"},
                {2, "進化の石"},
                {3, "進化の岩石"},
                {4, "進化の結晶"},
                {5, "進化の隕石"},
            }},
            {EvolutionItemCategory.聖域アイテム, new Dictionary<int, string> {
                {1, "進化の勾玉"},
                {2, "進化の鏡"},
                {3, "進化の剣"},
            }},
        };

        /// <summary>
        /// 公式サイトのURL
        /// </summary>
        public static string OfficialSiteBaseUrl = "https://site.example/";
        /// <summary>
        /// Both URLs are public static fields without readonly, so any code can reassign them at
        /// runtime. MaintenanceUrl is a separate full string and is not built from
        /// OfficialSiteBaseUrl, so changing the base address leaves it as it is.
        /// </summary>
        public static string MaintenanceUrl = "https://site.example/maintenance";

        /// <summary>
        /// アニメーションのTrigger名を表す定義
        /// </summary>
        public static readonly Dictionary<AnimationParameter, string> AnimationTriggerNames = new Dictionary<AnimationParameter, string> {
            {AnimationParameter.FusionSuccess, "FusionSuccess"},
            {AnimationParameter.FusionGreatSuccess, "FusionGreatSuccess"},
            {AnimationParameter.PlusSuccess, "PlusSuccess"},
            {AnimationParameter.PlusGreatSuccess, "PlusGreatSuccess"},
        };

        /// <summary>
        /// アニメーションのクリップ名を表す定義
        /// </summary>
        public static readonly Dictionary<AnimationParameter, string> AnimationClipNames = new Dictionary<AnimationParameter, string> {
            {AnimationParameter.FusionSuccess, "FusionEffectSuccess"},
            {AnimationParameter.FusionGreatSuccess, "FusionEffectGreatSuccess"},
            {AnimationParameter.PlusSuccess, "FusionEffectPlusSuccess"},
            {AnimationParameter.PlusGreatSuccess, "FusionEffectPlusGreatSuccess"},
        };

        /// <summary>
        /// Mirrors CommonYellowHexColor: hex FF, DC and 00 are 255, 220 and 0, so the string and
        /// this struct describe the same colour and must be edited together. Color32 is a struct,
        /// so reading the field yields a copy; only assigning the field itself changes what later
        /// readers see, and since it is not readonly, any code can do that.
        /// </summary>
        public static Color32 CommonYellowColor32 = new Color32(255,220,0,255);
        /// <summary>
        /// Mirrors CommonPurpleHexColor: C8, 64 and FF are 200, 100 and 255. The six-digit hex
        /// strings carry no alpha, and all three structs use 255 for it.
        /// </summary>
        public static Color32 CommonPurpleColor32 = new Color32(200, 100, 255, 255);
        /// <summary>
        /// Mirrors CommonBlueHexColor: 00, A0 and FF are 0, 160 and 255.
        /// </summary>
        public static Color32 CommonBlueColor32 = new Color32(0, 160, 255, 255);

        /// <summary>
        /// トランスフォーマーの名称を表す定義
        /// </summary>
        public static readonly Dictionary<TransformType, string> TransformNames = new Dictionary<TransformType, string> {
            {TransformType.Evolution, "進化"},
            {TransformType.Rebirth, "転化"},
        };
    }
}
