/*
 * Turns game identifiers such as item categories and ids, banner, campaign and country ids,
 * element types, arena ranks and sanctuary types into AssetBundleStruct values, each a bundle path
 * plus an asset name, and starts asynchronous loads of those assets. Most lookups come in pairs: a
 * builder that only computes the struct, and a Get...Observable wrapper that calls that builder,
 * hands the same struct back through an out parameter and returns
 * ObservableAssetBundle.LoadAssetBundleAsync for a Sprite or a GameObject.
 * GetItemAssetBundleStruct is the central dispatcher that routes an EquipCategory to the matching
 * builder or shared static field. The only shared state is constants, three assignable static
 * structs and two lookup tables, and the class keeps no cache of its own between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.AssetBundles {
  public class AssetBundlePath {

    /// <summary>
    /// Shared bundle for the fixed, id-less icons such as diamonds, gold, friend points, party cost
    /// and the default present; the assets inside it are told apart only by AssetName.
    /// </summary>
    public const string CommonItems = "common/items";
    /// <summary>
    /// Asset name of the animated diamond, which is loaded as a GameObject, unlike the frameless
    /// diamond icon in the same bundle, which is loaded as a Sprite.
    /// </summary>
    public const string DiamondWithAnimationAssetName = "Diamond";

    /// <summary>
    /// The per-id item bundles sit under common/item/ (singular), a different root from
    /// CommonItems; inside each one the asset name is the item id as a decimal string, so plus item
    /// 5 is asset "5" in common/item/plus.
    /// </summary>
    public const string PlusItems = "common/item/plus";
    public const string QuestTickets = "common/item/questticket";
    public const string EvolutionItems = "common/item/evolution";

    /// <summary>
    /// Fixed structs that GetItemAssetBundleStruct returns as they are; because they are public
    /// static fields and not readonly, any assignment to them changes what every later caller
    /// receives.
    /// </summary>
    public static AssetBundleStruct PartyCost = new AssetBundleStruct() {
      AssetBundlePath = CommonItems,
      AssetName = "PartyCost",
    };

    public static AssetBundleStruct CharacterBox = new AssetBundleStruct() {
      AssetBundlePath = CommonItems,
      AssetName = "CharacterBox",
    };

    /// <summary>
    /// Maps an arena-rank threshold to a pair of (folder segment, asset name). ProfileBackground
    /// picks the entry with the largest threshold not above the rank, so ranks 22 to 42 get the
    /// third background. The keys must stay in ascending order of insertion, because the lookup
    /// takes the last matching entry in enumeration order.
    /// </summary>
    private static readonly Dictionary<int, Tuple<string, string>> ProfileBackgroundAssetNameDict =
      new Dictionary<int, Tuple<string, string>> {
        {0, Tuple.Create("backgroundprofile01", "BackgroundProfile01")},
        {1, Tuple.Create("backgroundprofile02", "BackgroundProfile02")},
        {22, Tuple.Create("backgroundprofile03", "BackgroundProfile03")},
        {43, Tuple.Create("backgroundprofile04", "BackgroundProfile04")},
        {64, Tuple.Create("backgroundprofile05", "BackgroundProfile05")},
        {85, Tuple.Create("backgroundprofile06", "BackgroundProfile06")},
      };

    /// <summary>
    /// Returned by GetItemAssetBundleStruct for アイテムセット, from the same CommonItems bundle as the
    /// other fixed icons.
    /// </summary>
    public static AssetBundleStruct SetItems = new AssetBundleStruct() {
      AssetBundlePath = CommonItems,
      AssetName = "setitems",
    };

    /// <summary>
    /// Image name for each sanctuary type. GvGBoss uses it both as the folder under gvg/holyimages/
    /// and as the asset name, and a type missing from this table makes GvGBoss throw
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<GvGSanctuaryType, string> GvGBossImageDict =
      new Dictionary<GvGSanctuaryType, string> {
        {GvGSanctuaryType.光の聖域, "1024light"},
        {GvGSanctuaryType.闇の聖域, "1024darkness"},
        {GvGSanctuaryType.木の聖域, "1024wood"},
        {GvGSanctuaryType.水の聖域, "1024water"},
        {GvGSanctuaryType.火の聖域, "1024fire"},
        {GvGSanctuaryType.無の聖域, "1024nothing"},
      };

    /// <summary>
    /// Maps a reward or cost category to its icon. Fixed categories ignore equipId, id-based
    /// categories pass it to the matching builder, and any category not matched falls through to
    /// the generic present icon instead of failing.
    /// </summary>
    public static AssetBundleStruct GetItemAssetBundleStruct(EquipCategory equipCategory, int equipId) {
      switch (equipCategory) {
        // Free and paid diamonds both map to the frameless diamond asset.
        case EquipCategory.無料ダイヤ:
          return new AssetBundleStruct {
            AssetBundlePath = CommonItems,
            AssetName = "DiamondNoFrame"
          };
        case EquipCategory.有料ダイヤ:
          // 枠なし用に追加
          return new AssetBundleStruct {
            AssetBundlePath = CommonItems,
            AssetName = "DiamondNoFrame"
          };
        // ゴルド maps to the framed gold icon.
        case EquipCategory.ゴルド:
          return Gold(ImageWithFrame.On);
        // Friend points, like gold, get the framed variant here; inside this class the frameless
        // variants are reached only by calling FriendPoint or Gold directly.
        case EquipCategory.フレンドポイント:
          return FriendPoint(ImageWithFrame.On);

        // Party cost, character-box capacity and item sets return the shared static structs, so
        // equipId has no effect for these categories.
        case EquipCategory.パーティコスト:
          return PartyCost;
        case EquipCategory.キャラクター:
          // For キャラクター, equipId is passed through as the character id.
          return CharacterAssetBundle.GetIconAssetBundlePath(equipId);
        case EquipCategory.強化アイテム:
          return PlusItem(equipId);
        // Tickets go through QuestTicket, which swaps in a common image when the id has no image
        // of its own.
        case EquipCategory.チケット:
          return QuestTicket(equipId);
        // 強化アイテム maps to the plus-item bundle, while 進化アイテム maps to the evolution-item
        // bundle.
        case EquipCategory.進化アイテム:
          return EvolutionItem(equipId);
        // Raid tokens resolve to the raid/raidcash bundle with equipId as the asset name, so id 3
        // gives asset "3".
        case EquipCategory.レイドトークン:
          return RaidCash(equipId);
        case EquipCategory.キャラクター所持上限:
          return CharacterBox;
        case EquipCategory.アイテムセット:
          return SetItems;
        // Every category not matched above gets the DefaultPresent icon, so an unexpected category
        // shows a placeholder rather than raising an error.
        default:
          return DefaultPresent();
      }
    }

    /// <summary>
    /// AssetBundleから返ってくるものが画像の時のメソッド
    /// </summary>
    /// <param name="equipCategory"></param>
    /// <param name="equipId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetAssetBundleObservable(
      EquipCategory equipCategory, int equipId,
      out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      // The struct is resolved first and returned through the out parameter, so the caller knows
      // which bundle and asset the returned observable will load.
      assetBundleStruct = GetItemAssetBundleStruct(equipCategory, equipId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// デフォルトプレゼントアイコン
    /// </summary>
    /// <returns></returns>
    public static AssetBundleStruct DefaultPresent() {
      // Fallback icon for the default branch of GetItemAssetBundleStruct; a new struct is built on
      // every call, unlike the shared static fields above.
      return new AssetBundleStruct {
        AssetBundlePath = CommonItems,
        AssetName = "DefaultPresent"
      };
    }

    /// <summary>
    /// ダイヤアニメーション
    /// </summary>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<GameObject> GetDiamondWithAnimationObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      // Same CommonItems bundle as the static icons, but this asset is requested as a GameObject,
      // so the observable yields an object rather than a sprite.
      assetBundleStruct = new AssetBundleStruct {
        AssetBundlePath = CommonItems,
        AssetName = DiamondWithAnimationAssetName
      };
      return ObservableAssetBundle.LoadAssetBundleAsync<GameObject>(assetBundleStruct);
    }

    /// <summary>
    /// ダイヤアイコン
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetDiamondObservable(IProgress<float> progress = null) {
      // Loads the same DiamondNoFrame asset that GetItemAssetBundleStruct returns for both diamond
      // categories; this overload builds the struct locally and does not give it back.
      var assetBundleStruct = new AssetBundleStruct {
        AssetBundlePath = CommonItems,
        AssetName = "DiamondNoFrame"
      };
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// ダイヤアイコン
    /// </summary>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetDiamondObservable(
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      // Identical to the overload above, except that the resolved struct is also returned to the
      // caller.
      assetBundleStruct = new AssetBundleStruct {
        AssetBundlePath = CommonItems,
        AssetName = "DiamondNoFrame"
      };
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// 友情ポイント
    /// </summary>
    /// <param name="withFrame"></param>
    /// <returns></returns>
    public static AssetBundleStruct FriendPoint(ImageWithFrame withFrame) {
      // ImageWithFrame.On picks the framed asset and any other value picks the NoFrame variant,
      // which here is "FriendPointNoFrame".
      return new AssetBundleStruct {
        AssetBundlePath = CommonItems,
        AssetName = withFrame == ImageWithFrame.On ? "FriendPoint" : "FriendPointNoFrame"
      };
    }

    /// <summary>
    /// 友情ポイントアイコン
    /// </summary>
    /// <param name="withFrame"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetFriendPointObservable(ImageWithFrame withFrame,
        out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      // Builds the struct through FriendPoint, so this loader and GetItemAssetBundleStruct resolve
      // friend points by the same rule.
      assetBundleStruct = FriendPoint(withFrame);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// 金アイコン
    /// </summary>
    /// <param name="withFrame"></param>
    /// <returns></returns>
    public static AssetBundleStruct Gold(ImageWithFrame withFrame) {
      // Same frame rule as FriendPoint: On gives "Gold" and anything else gives "GoldNoFrame".
      // GetItemAssetBundleStruct always asks for the framed one.
      return new AssetBundleStruct {
        AssetBundlePath = CommonItems,
        AssetName = withFrame == ImageWithFrame.On ? "Gold" : "GoldNoFrame"
      };
    }

    /// <summary>
    /// 金アイコン
    /// </summary>
    /// <param name="withFrame"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetGoldObservable(ImageWithFrame withFrame,
      IProgress<float> progress = null) {
      // Same load as the overload below, without giving the struct back.
      var assetBundleStruct = Gold(withFrame);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// 金アイコン
    /// </summary>
    /// <param name="withFrame"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetGoldObservable(ImageWithFrame withFrame,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = Gold(withFrame);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// プラスアイテムアイコン
    /// </summary>
    /// <param name="equipId"></param>
    /// <returns></returns>
    public static AssetBundleStruct PlusItem(int equipId) {
      // The asset name is the decimal id, so item 101 loads asset "101" from common/item/plus;
      // nothing here checks that such an asset exists.
      return new AssetBundleStruct {
        AssetBundlePath = PlusItems,
        AssetName = equipId.ToString()
      };
    }

    /// <summary>
    /// プラスアイテムアイコン
    /// </summary>
    /// <param name="id"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetPlusItemObservable(int id, IProgress<float> progress = null) {
      var assetBundleStruct = PlusItem(id);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// プラスアイテムアイコン
    /// </summary>
    /// <param name="id"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetPlusItemObservable(int id,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = PlusItem(id);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// クエストに必要な強化アイテム
    /// </summary>
    /// <param name="equipId"></param>
    /// <returns></returns>
    public static AssetBundleStruct QuestTicket(int equipId) {
      // ExistsImageQuestTicketIds holds the ticket ids that have an image of their own. An id in
      // that set loads the asset named by the id, and any other id loads the shared image named by
      // QuestTicketCommonImageId. Both come from common/item/questticket.
      if (ClientConst.ExistsImageQuestTicketIds.Contains(equipId)) {
        return new AssetBundleStruct {
          AssetBundlePath = QuestTickets,
          AssetName = equipId.ToString()
        };
      }
      // Fallback for tickets without a dedicated image: the bundle path stays the same and only
      // the asset name switches to the common one.
      return new AssetBundleStruct {
        AssetBundlePath = QuestTickets,
        AssetName = ClientConst.QuestTicketCommonImageId.ToString()
      };
    }

    /// <summary>
    /// クエストに必要な強化アイテム
    /// </summary>
    /// <param name="id"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetQuestTicketObservable(int id, IProgress<float> progress = null) {
      // Goes through QuestTicket, so ids without their own image load the common ticket image here
      // as well.
      var assetBundleStruct = QuestTicket(id);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// クエストに必要な強化アイテム
    /// </summary>
    /// <param name="id"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetQuestTicketObservable(int id,
            out AssetBundleStruct assetBundleStruct,
            IProgress<float> progress = null) {
      assetBundleStruct = QuestTicket(id);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// 進化アイテムアイコン
    /// </summary>
    /// <param name="equipId"></param>
    /// <returns></returns>
    public static AssetBundleStruct EvolutionItem(int equipId) {
      // Evolution items follow the same id-as-asset-name scheme as PlusItem, but in
      // common/item/evolution.
      return new AssetBundleStruct {
        AssetBundlePath = EvolutionItems,
        AssetName = equipId.ToString()
      };
    }

    /// <summary>
    /// 進化アイテムアイコン
    /// </summary>
    /// <param name="id"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetEvolutionItemObservable(int id, IProgress<float> progress = null) {
      // Uses EvolutionItem, the same builder GetItemAssetBundleStruct uses for 進化アイテム, so both
      // routes request the same asset for a given id.
      var assetBundleStruct = EvolutionItem(id);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// 進化アイテムアイコン
    /// </summary>
    /// <param name="id"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetEvolutionItemObservable(int id,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = EvolutionItem(id);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }


    /// <summary>
    /// レイドCASHアイコン
    /// </summary>
    /// <param name="equipId"></param>
    /// <returns></returns>
    public static AssetBundleStruct RaidCash(int equipId) {
      // Unlike the item icons, raid tokens live outside common/, in raid/raidcash, with the id as
      // the asset name.
      return new AssetBundleStruct {
        AssetBundlePath = "raid/raidcash",
        AssetName = equipId.ToString()
      };
    }

    /// <summary>
    /// レイドCASHアイコン
    /// </summary>
    /// <param name="id"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetRaidCashObservable(int id,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      // Shares RaidCash with the レイドトークン branch of GetItemAssetBundleStruct, so both request the
      // same asset for an id.
      assetBundleStruct = RaidCash(id);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// 招待バナー
    /// </summary>
    /// <param name="campaignId"></param>
    /// <returns></returns>
    public static AssetBundleStruct InviteCampaignImage(int campaignId) {
      // Each campaign gets its own bundle: campaign 7 gives path "invite_new/7" and asset "7".
      return new AssetBundleStruct {
        AssetBundlePath = $"invite_new/{campaignId}",
        AssetName = campaignId.ToString()
      };
    }

    /// <summary>
    /// 招待バナー
    /// </summary>
    /// <param name="campaignId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetInviteCampaignImageObservable(int campaignId,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = InviteCampaignImage(campaignId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// ニュースバナー
    /// </summary>
    /// <param name="newsId"></param>
    /// <returns></returns>
    public static AssetBundleStruct NewsBanner(int newsId) {
      // All news banners share the single "news" bundle and differ only by asset name, so news 12
      // is asset "12".
      return new AssetBundleStruct {
        AssetBundlePath = "news",
        AssetName = newsId.ToString()
      };
    }

    /// <summary>
    /// ニュースバナー
    /// </summary>
    /// <param name="newsId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetNewsBannerObservable(int newsId,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = NewsBanner(newsId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// クエストバナー
    /// </summary>
    /// <param name="bannerId"></param>
    /// <returns></returns>
    public static AssetBundleStruct MainQuestBanner(int bannerId) {
      // Main, event and sanctuary quest banners use parallel folders under quest/banner/ (main,
      // event and gvg), each keyed by bannerId as the asset name.
      return new AssetBundleStruct {
        AssetBundlePath = "quest/banner/main",
        AssetName = bannerId.ToString()
      };
    }

    /// <summary>
    /// クエストバナー
    /// </summary>
    /// <param name="bannerId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetMainQuestBannerObservable(int bannerId,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = MainQuestBanner(bannerId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// クエスト: メインクエストのヘッダ
    /// </summary>
    /// <param name="bannerId"></param>
    /// <returns></returns>
    public static AssetBundleStruct MainQuestHeader(int bannerId) {
      // Headers sit in quest/header, outside the quest/banner/ folders, but are keyed by the id in
      // the same way.
      return new AssetBundleStruct {
        AssetBundlePath = "quest/header",
        AssetName = bannerId.ToString()
      };
    }

    /// <summary>
    /// クエスト: メインクエストのヘッダ
    /// </summary>
    /// <param name="bannerId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetMainQuestHeaderObservable(int bannerId,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = MainQuestHeader(bannerId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// イベントクエストバナー
    /// </summary>
    /// <param name="bannerId"></param>
    /// <returns></returns>
    public static AssetBundleStruct EventQuestBanner(int bannerId) {
      return new AssetBundleStruct {
        AssetBundlePath = "quest/banner/event",
        AssetName = bannerId.ToString()
      };
    }

    /// <summary>
    /// イベントクエストバナー
    /// </summary>
    /// <param name="bannerId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetEventQuestBannerObservable(int bannerId,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = EventQuestBanner(bannerId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// クエスト聖域クエストバナー
    /// </summary>
    /// <param name="bannerId"></param>
    /// <returns></returns>
    public static AssetBundleStruct SanctuaryQuestBanner(int bannerId) {
      // The sanctuary variant uses the gvg folder, so banner 4 is asset "4" in quest/banner/gvg.
      return new AssetBundleStruct {
        AssetBundlePath = "quest/banner/gvg",
        AssetName = bannerId.ToString()
      };
    }

    /// <summary>
    /// クエスト聖域クエストバナー
    /// </summary>
    /// <param name="bannerId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetSanctuaryQuestBannerObservable(int bannerId,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = SanctuaryQuestBanner(bannerId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// クエスト レイドクエストバナー（国）
    /// </summary>
    /// <param name="countryId"></param>
    /// <returns></returns>
    public static AssetBundleStruct RaidQuestBannerCountry(int countryId) {
      // The three raid banner builders share one pattern: raid/banner/ followed by country, king
      // or knight, with the country id as the asset name. Country 2 gives asset "2" in
      // raid/banner/country.
      return new AssetBundleStruct {
        AssetBundlePath = "raid/banner/country",
        AssetName = countryId.ToString()
      };
    }

    /// <summary>
    /// クエスト レイドクエストバナー（国）
    /// </summary>
    /// <param name="countryId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetRaidQuestBannerCountryObservable(int countryId,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = RaidQuestBannerCountry(countryId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// クエスト レイドクエストバナー（王）
    /// </summary>
    /// <param name="countryId"></param>
    /// <returns></returns>
    public static AssetBundleStruct RaidQuestBannerKing(int countryId) {
      return new AssetBundleStruct {
        AssetBundlePath = "raid/banner/king",
        AssetName = countryId.ToString()
      };
    }

    /// <summary>
    /// クエスト レイドクエストバナー（王）
    /// </summary>
    /// <param name="countryId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetRaidQuestBannerKingObservable(int countryId,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = RaidQuestBannerKing(countryId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// クエスト レイドクエストバナー（兵士）
    /// </summary>
    /// <param name="countryId"></param>
    /// <returns></returns>
    public static AssetBundleStruct RaidQuestBannerKnight(int countryId) {
      // Also keyed by country id, so each country has exactly one knight banner asset in this
      // folder.
      return new AssetBundleStruct {
        AssetBundlePath = "raid/banner/knight",
        AssetName = countryId.ToString()
      };
    }

    /// <summary>
    /// クエスト レイドクエストバナー（兵士）
    /// </summary>
    /// <param name="countryId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetRaidQuestBannerKnightObservable(int countryId,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = RaidQuestBannerKnight(countryId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// ヘルプ: 都市と区画
    /// </summary>
    /// <param name="category"></param>
    /// <param name="subCategory"></param>
    /// <returns></returns>
    public static AssetBundleStruct HelpScene(int category, int subCategory) {
      // Both the folder and the asset name join the two ids with an underscore: category 3 with
      // sub-category 2 gives path "help/3_2" and asset "3_2".
      return new AssetBundleStruct {
        AssetBundlePath = $"help/{category}_{subCategory}",
        AssetName = $"{category}_{subCategory}"
      };
    }

    /// <summary>
    /// ガチャ画像 ピックアップ
    /// </summary>
    /// <param name="gachaType"></param>
    /// <param name="imageId"></param>
    /// <returns></returns>
    public static AssetBundleStruct GachaPickup(GachaType gachaType, int imageId) {
      // Only Diamond and FriendPoint set a folder. Any other GachaType leaves it empty, which
      // produces a path with a doubled slash, such as "gacha//40".
      var directory = string.Empty;
      switch (gachaType) {
        case GachaType.Diamond:
          directory = "dia";
          break;
        case GachaType.FriendPoint:
          directory = "friend";
          break;
      }
      // Each pickup image has its own bundle: Diamond with image 40 gives path "gacha/dia/40" and
      // asset "40".
      return new AssetBundleStruct {
        AssetBundlePath = $"gacha/{directory}/{imageId}",
        AssetName = imageId.ToString()
      };
    }

    /// <summary>
    /// ガチャ画像 ピックアップ
    /// </summary>
    /// <param name="gachaType"></param>
    /// <param name="imageId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetGachaPickupObservable(GachaType gachaType, int imageId, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      assetBundleStruct = GachaPickup(gachaType, imageId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// 期間限定ショップ画像。読み込めたスプライトを onLoaded に渡す
    /// </summary>
    public static System.Collections.IEnumerator ShopBattlePassImage(string imagePath, Action<Sprite> onLoaded) {
      // The path and the asset name both come straight from imagePath, so "abc" gives bundle
      // shop/limited/abc and asset abc. The folder is shared with GetLimitedShopImageObservable,
      // which uses an equip id instead.
      var assetBundleStruct = new AssetBundleStruct {
        AssetBundlePath = $"shop/limited/{imagePath}",
        AssetName = imagePath
      };
      // Runs the load as a Unity coroutine. onLoaded receives the sprite when the observable
      // completes, while a load error goes to the empty handler, so in that case onLoaded is not
      // called and nothing reaches the caller.
      yield return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct).StartAsCoroutine(onLoaded, ex => { });
    }

    /// <summary>
    /// ガチャ詳細画像 ピックアップ
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static AssetBundleStruct GachaDetail(string name) {
      // The name serves as both the folder under gacha/detail/ and the asset inside that folder.
      return new AssetBundleStruct {
        AssetBundlePath = $"gacha/detail/{name}",
        AssetName = name
      };
    }


    /// <summary>
    /// 国のアイコン画像パス
    /// </summary>
    /// <param name="countryId"></param>
    /// <returns></returns>
    public static AssetBundleStruct CountryIcon(int countryId) {
      // All country icons share common/country, with the id formatted as the asset name.
      return new AssetBundleStruct {
        AssetBundlePath = "common/country",
        AssetName = $"{countryId}"
      };
    }

    /// <summary>
    /// 国のアイコン画像
    /// </summary>
    /// <param name="countryId"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetCountryIconObservable(int countryId,
      out AssetBundleStruct assetBundleStruct,
      IProgress<float> progress = null) {
      assetBundleStruct = CountryIcon(countryId);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// GVGホーリーエクスの説明用バナー
    /// </summary>
    /// <returns></returns>
    public static AssetBundleStruct GvGHeaderBanner() {
      // A fixed banner with no id, so every call yields the same asset.
      return new AssetBundleStruct {
        AssetBundlePath = "gvg/banner",
        AssetName = "AnnounceHoly"
      };
    }

    /// <summary>
    /// GVGホーリーエクスの説明用バナー
    /// </summary>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetGvGHeaderBannerObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      assetBundleStruct = GvGHeaderBanner();
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// レイドのお知らせバナー
    /// </summary>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetRaidNoticeBannerObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      // Built inline rather than through a builder, so this raid notice banner has no separate
      // method that returns only the struct.
      assetBundleStruct = new AssetBundleStruct {
        AssetBundlePath = "raid/banner",
        AssetName = "AnnounceRaid"
      };
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// 主画面のキャラ背中のエフェクト
    /// </summary>
    /// <returns></returns>
    public static AssetBundleStruct ProfileCharacterEffect(ElementType elementType) {
      // Each element maps to a lower-case folder and an asset of the same name, so 火 gives path
      // "profile/fire" and asset "fire". An element not listed leaves the name empty, which gives
      // path "profile/".
      var assetBundleStructName = string.Empty;
      switch (elementType) {
        case ElementType.闇:
          assetBundleStructName = "dark";
          break;
        case ElementType.光:
          assetBundleStructName = "light";
          break;
        case ElementType.木:
          assetBundleStructName = "tree";
          break;
        case ElementType.水:
          assetBundleStructName = "water";
          break;
        case ElementType.火:
          assetBundleStructName = "fire";
          break;
        case ElementType.無:
          assetBundleStructName = "vacuity";
          break;
      }
      return new AssetBundleStruct {
        AssetBundlePath = $"profile/{assetBundleStructName}",
        AssetName = assetBundleStructName
      };
    }

    /// <summary>
    /// 主画面のキャラ背中のエフェクト
    /// </summary>
    /// <param name="elementType"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<GameObject> ProfileCharacterEffectObservable(
      ElementType elementType, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      assetBundleStruct = ProfileCharacterEffect(elementType);
      // Loads a GameObject effect, and this loader forwards progress to the load call.
      return ObservableAssetBundle.LoadAssetBundleAsync<GameObject>(assetBundleStruct, progress);
    }

    /// <summary>
    /// 自分の主画面の背景
    /// </summary>
    /// <param name="arenaRank"></param>
    /// <returns></returns>
    public static AssetBundleStruct ProfileBackground(int arenaRank) {
      // Taking Last over the entries whose threshold is at most arenaRank picks the highest such
      // threshold, which relies on the table enumerating in ascending insertion order. Rank 50
      // matches 0, 1, 22 and 43, so it uses backgroundprofile04. A rank below 0 matches nothing,
      // and Last then throws InvalidOperationException.
      var assetBundle = ProfileBackgroundAssetNameDict
        .Last(x => x.Key <= arenaRank);
      // Item1 becomes the folder under profile/background/ and Item2 becomes the asset name,
      // giving "profile/background/backgroundprofile04" and "BackgroundProfile04" for rank 50.
      return new AssetBundleStruct {
        AssetBundlePath = $"profile/background/{assetBundle.Value.Item1}",
        AssetName = assetBundle.Value.Item2
      };
    }

    /// <summary>
    /// 自分の主画面の背景
    /// </summary>
    /// <param name="arenaRank"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetProfileBackgroundObservable(
      int arenaRank, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      assetBundleStruct = ProfileBackground(arenaRank);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// AssetBundleStructで指定したパスと名前に画像を取得する
    /// </summary>
    /// <param name="assetBundleStruct"></param>
    /// <param name="outAssetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetAssetBundlePathAndNameObservable(AssetBundleStruct assetBundleStruct, out AssetBundleStruct outAssetBundleStruct, IProgress<float> progress = null) {
      // Loads whatever struct the caller built and echoes it back through the out parameter, so
      // the call has the same shape as the other loaders.
      outAssetBundleStruct = assetBundleStruct;
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(outAssetBundleStruct);
    }

    /// <summary>
    /// 限定ショップ
    /// </summary>
    public static IObservable<Sprite> GetLimitedShopImageObservable(
      int equipId, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      // Limited shop images are keyed by equip id: id 9 gives bundle shop/limited/9 and asset "9".
      assetBundleStruct = new AssetBundleStruct {
        AssetBundlePath = $"shop/limited/{equipId}",
        AssetName = equipId.ToString()
      };
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// GVGボス
    /// </summary>
    /// <param name="sanctuaryType"></param>
    /// <returns></returns>
    public static AssetBundleStruct GvGBoss(GvGSanctuaryType sanctuaryType) {
      // Reads the table twice; both reads return the same image name, which is used as both the
      // folder and the asset.
      return new AssetBundleStruct {
        AssetBundlePath = $"gvg/holyimages/{GvGBossImageDict[sanctuaryType]}",
        AssetName = GvGBossImageDict[sanctuaryType]
      };
    }

    /// <summary>
    /// GVGボス
    /// </summary>
    /// <param name="sanctuaryType"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetGvGBossObservable(
      GvGSanctuaryType sanctuaryType, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      assetBundleStruct = GvGBoss(sanctuaryType);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// インダクションバナー
    /// </summary>
    /// <param name="id"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetInductionBannerObservable(
      int id, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      // Induction banners get one bundle per id, so id 5 gives "induction/5" with asset "5".
      assetBundleStruct = new AssetBundleStruct {
        AssetBundlePath = $"induction/{id}",
        AssetName = id.ToString()
      };
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// GVGの背景画像
    /// </summary>
    /// <param name="sanctuaryType"></param>
    /// <returns></returns>
    public static AssetBundleStruct GvGSanctuaryBackground(int sanctuaryType) {
      // The asset name is the sanctuary type's number, so all sanctuary backgrounds share one
      // bundle.
      return new AssetBundleStruct {
        AssetBundlePath = "gvg/sanctuarybackgrounds",
        AssetName = sanctuaryType.ToString()
      };
    }

    /// <summary>
    /// GVGの背景画像
    /// </summary>
    /// <param name="sanctuaryType"></param>
    /// <param name="assetBundleStruct"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static IObservable<Sprite> GetGvGSanctuaryBackgroundObservable(GvGSanctuaryType sanctuaryType, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      // The enum is cast to int, so the asset name is its underlying number rather than the
      // member's name.
      assetBundleStruct = GvGSanctuaryBackground((int)sanctuaryType);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }

    /// <summary>
    /// GVGクエストの背景
    /// </summary>
    public static AssetBundleStruct GvGSanctuaryQuestBackground(int sanctuaryType) {
      // Uses the same numeric naming as GvGSanctuaryBackground, but in sanctuaryquest/background.
      return new AssetBundleStruct {
        AssetBundlePath = "sanctuaryquest/background",
        AssetName = sanctuaryType.ToString()
      };
    }

    /// <summary>
    /// GVGクエストの背景
    /// </summary>
    public static IObservable<Sprite> GetGvGSanctuaryQuestBackgroundObservable(
      GvGSanctuaryType sanctuaryType, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null) {
      assetBundleStruct = GvGSanctuaryQuestBackground((int)sanctuaryType);
      return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);
    }
  }
}
