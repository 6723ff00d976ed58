/*
 * Builds asset bundle path and asset name pairs for character motion, full art, icons, battle
 * icons and burst backgrounds, and wraps several in ObservableAssetBundle loads. Most bundles are
 * keyed by character id with the id string as asset name, while fixed bundles serve the secret,
 * not-set and arena images. Small icons are grouped a hundred ids per bundle, and each such path
 * handed out is recorded in a shared static list so other code can unload them all.
 */
using System;
using System.Collections.Generic;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.AssetBundles
{
    /// <summary>
	/// CharacterAssetBundle関数を定義するヘルパー
	/// </summary>
    public class CharacterAssetBundle
    {
        /// <summary>
        /// Holds each distinct small-icon bundle path returned so far; this class only adds to it,
        /// and the arena battle setup unloads every entry and then clears it.
        /// </summary>
        public static readonly List<string> LoadedCharacterIcons = new List<string>();

        /// <summary>
		/// キャラモーションのAssetのパスを返却する
		/// </summary>
		/// <param name="characterId">キャラクターのID</param>
		/// <returns>AssetBundleのパス</returns>
        public static AssetBundleStruct GetMotionAssetBundlePath(int characterId)
        {
            return new AssetBundleStruct
            {
                AssetBundlePath = string.Format("character/motion/{0}", characterId),
                AssetName = characterId.ToString()
            };
        }

        /// <summary>
        /// キャラ詳細画像のAssetのパスを返却する
        /// </summary>
        /// <param name="characterId">キャラクターのID</param>
        /// <returns>AssetBundleのパス</returns>
        public static AssetBundleStruct GetFullAssetBundlePath(int characterId)
        {
            return new AssetBundleStruct
            {
                AssetBundlePath = string.Format("character/full/{0}", characterId),
                AssetName = characterId.ToString()
            };
        }

        /// <summary>
        /// シークレットアイコン画像のAssetのパスを返却する
        /// </summary>
        /// <returns>AssetBundleのパス</returns>
        public static AssetBundleStruct GetSecretIconAssetBundlePath()
        {
            // Fixed bundles shared by every character; their paths are not recorded for unloading.
            return new AssetBundleStruct
            {
                AssetBundlePath = "character/battleicon/secret",
                AssetName = "secret"
            };
        }

        /// <summary>
        /// 詳細未設定のAssetのパスを返却する
        /// </summary>
        /// <returns>AssetBundleのパス</returns>
        public static AssetBundleStruct GetNotSetFullAssetBundlePath()
        {
            return new AssetBundleStruct
            {
                AssetBundlePath = "character/full/notset",
                AssetName = "NotSet"
            };
        }

        /// <summary>
		/// キャラアイコン画像（小）のAssetのパスを返却する
		/// </summary>
		/// <param name="characterId">キャラクターのID</param>
		/// <returns>AssetBundleのパス</returns>
        public static AssetBundleStruct GetIconAssetBundlePath(int characterId)
        {
            // Ids are grouped by hundreds: 1234 / 100f is 12.34, floored to 12, giving bundle
            // character/icons12 with asset 1234, so ids 1200 to 1299 share one bundle.
            var i = Mathf.FloorToInt(characterId / 100f);
            var assetBundlePath = "character/icons" + i;

            // A path is recorded whenever it is built, even if nothing is loaded; the Contains
            // check keeps the list free of duplicates.
            if (!LoadedCharacterIcons.Contains(assetBundlePath))
            {
                LoadedCharacterIcons.Add(assetBundlePath);
            }

            return new AssetBundleStruct
            {
                AssetBundlePath = assetBundlePath,
                AssetName = characterId.ToString()
            };
        }

        /// <summary>
		/// キャラアイコン画像（大）のAssetのパスを返却する
		/// </summary>
		/// <param name="characterId">キャラクターのID</param>
		/// <returns>AssetBundleのパス</returns>
        public static AssetBundleStruct GetBattleIconAssetBundlePath(int characterId)
        {
            return new AssetBundleStruct
            {
                AssetBundlePath = "character/battleicon/" + characterId,
                AssetName = characterId.ToString()
            };
        }

        /// <summary>
        /// アリーナ用バトルアイコン画像のAssetのパスを返却する
        /// </summary>
        /// <returns>AssetBundleのパス</returns>
        public static AssetBundleStruct GetArenaBattleIconAssetBundlePath()
        {
            return new AssetBundleStruct
            {
                AssetBundlePath = "character/battleicon/arena",
                AssetName = "arena",
            };
        }

        /// <summary>
		/// キャラアイコン画像（大）のAssetのパスを返却する
		/// </summary>
		/// <param name="characterId">キャラクターのID</param>
		/// <param name="deckPosition">キャラクターの位置</param>
		/// <returns>AssetBundleのパス</returns>
        public static AssetBundleStruct GetPartBattleIconAssetBundlePath(int characterId, DeckPosition deckPosition)
        {
            // Uses the same per-id bundle as GetBattleIconAssetBundlePath but a position-specific
            // asset; id 1234 with a position whose value is 2 yields asset 1234-2.
            return new AssetBundleStruct
            {
                AssetBundlePath = "character/battleicon/" + characterId,
                AssetName = characterId + "-" + (int)deckPosition
            };
        }

        /// <summary>
        /// Same per-id layout as motion and full art, under character/burstbackground.
        /// </summary>
        public static AssetBundleStruct GetBurstBackGroundAssetBundlePath(int characterId)
        {
            return new AssetBundleStruct
            {
                AssetBundlePath = string.Format("character/burstbackground/{0}", characterId),
                AssetName = characterId.ToString()
            };
        }

        /// <summary>
        /// The out parameter returns the bundle path and asset name the load uses, so the caller
        /// can refer to the same bundle afterwards.
        /// </summary>
        public static IObservable<GameObject> GetMotionObservable(int characterId, out AssetBundleStruct assetBundleStruct,
            IProgress<float> progress = null)
        {
            assetBundleStruct = GetMotionAssetBundlePath(characterId);
            return ObservableAssetBundle.LoadAssetBundleAsync<GameObject>(assetBundleStruct, progress);
        }

        public static IObservable<Sprite> GetFullObservable(int id, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = GetFullAssetBundlePath(id);
            return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct, null);
        }

        /// <summary>
        /// Because the path is built here, calling either icon overload adds the icon bundle to
        /// LoadedCharacterIcons before anything is subscribed.
        /// </summary>
        public static IObservable<Sprite> GetIconObservable(int id, IProgress<float> progress = null)
        {
            var assetBundleStruct = GetIconAssetBundlePath(id);
            return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct, null);
        }

        public static IObservable<Sprite> GetIconObservable(int id, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = GetIconAssetBundlePath(id);
            return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct, null);
        }

        /// <summary>
        /// Monitor icons come from the per-id battle icon bundle, not the grouped small-icon
        /// bundles, so they are not recorded in LoadedCharacterIcons.
        /// </summary>
        public static IObservable<Sprite> GetMonitorIconObservable(int id, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = GetBattleIconAssetBundlePath(id);
            return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct, null);
        }

        public static IObservable<Sprite> GetNotSetFullObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = GetNotSetFullAssetBundlePath();
            return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct, progress);
        }
    }
}
