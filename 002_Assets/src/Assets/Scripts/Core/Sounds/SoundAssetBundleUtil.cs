/*
 * Turns a BGM, system sound effect, animation sound effect or voice value into an asset-bundle
 * path and asset name, then starts an asynchronous AudioClip load for it. Each of the four methods
 * takes the same steps: look up or derive the name, fill the out AssetBundleStruct with the bundle
 * path (folder plus name) and the same string as asset name, and return the load observable. The
 * out struct is filled before loading, so callers receive it even when loading fails. A load that
 * throws while being started is replaced by an empty observable.
 */
using Assets.Scripts.AssetBundles;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using EnumValues = Assets.Scripts.EnumValues;

namespace Assets.Scripts.Core.Sounds
{
    public class SoundAssetBundleUtil
    {

        /// <summary>
        /// BGM asset names. Several values share a clip, since "1", "2" and "8" each serve two
        /// entries. A BGM value missing here makes GetBgmObservable throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Assets.Scripts.EnumValues.BGM, string> BGMs = new Dictionary<EnumValues.BGM, string>
        {
            {EnumValues.BGM.オープニング, "8" },
            {EnumValues.BGM.メインテーマ, "1" },
            {EnumValues.BGM.ホームテーマ, "2" },
            {EnumValues.BGM.バトル勝利のテーマ, "3" },
            {EnumValues.BGM.通常バトル, "4" },
            {EnumValues.BGM.通常バトルボス, "1" },
            {EnumValues.BGM.聖戦ホームテーマ, "10" },
            {EnumValues.BGM.聖戦レイド, "12" },
            {EnumValues.BGM.聖戦RTB, "11" },
            {EnumValues.BGM.聖域バトル, "9" },
            {EnumValues.BGM.聖域バトルボス, "13" },
            {EnumValues.BGM.レイドバトル, "5" },
            {EnumValues.BGM.イベント用のバトル, "7" },
            {EnumValues.BGM.イベント用のバトルボス, "8" },
            {EnumValues.BGM.メンテ画面, "2" },
        };
        /// <summary>
        /// System sound-effect names, which live under the same "se/" folder as the animation
        /// effects.
        /// </summary>
        private static readonly Dictionary<Assets.Scripts.EnumValues.SystemSE, string> SEs = new Dictionary<EnumValues.SystemSE, string>
        {
            { Assets.Scripts.EnumValues.SystemSE.ボタン, "button"},
            { Assets.Scripts.EnumValues.SystemSE.ポップアップ開く, "windowopen" },
            { Assets.Scripts.EnumValues.SystemSE.ポップアップ閉じる, "windowclose" },
            { Assets.Scripts.EnumValues.SystemSE.アイテムゲット, "itemget" },
            { Assets.Scripts.EnumValues.SystemSE.ゲージ, "gauge" },
            { Assets.Scripts.EnumValues.SystemSE.フリック, "flick" },
            { Assets.Scripts.EnumValues.SystemSE.バードサウンド, "bird" },
        };
        /// <summary>
        /// Animation sound-effect names, also loaded from "se/", so a name used in both tables
        /// would load the same bundle.
        /// </summary>
        private static readonly Dictionary<Assets.Scripts.EnumValues.AnimationSE, string> AnimationSEs = new Dictionary<EnumValues.AnimationSE, string>
        {
            { Assets.Scripts.EnumValues.AnimationSE.強化素材投入時, "fusion1"},
            { Assets.Scripts.EnumValues.AnimationSE.強化素材投入後の発光時, "fusion2" },
            { Assets.Scripts.EnumValues.AnimationSE.進化素材投入時, "evolution1" },
            { Assets.Scripts.EnumValues.AnimationSE.進化進むアイコン高速回転, "evolution2" },
            { Assets.Scripts.EnumValues.AnimationSE.進化はじける時, "evolution3" },
            { Assets.Scripts.EnumValues.AnimationSE.強化進化素材出現, "appearance" },
            { Assets.Scripts.EnumValues.AnimationSE.強化レベルアッププラスアップ, "levelup" },

            { Assets.Scripts.EnumValues.AnimationSE.ガチャジッパー開く, "gacha1" },
            { Assets.Scripts.EnumValues.AnimationSE.ガチャ箱開く, "gacha2" },
            { Assets.Scripts.EnumValues.AnimationSE.ガチャつまみ回転毎, "gacha3" },
            { Assets.Scripts.EnumValues.AnimationSE.ガチャアイテムが飛び出す, "gacha4" },
            { Assets.Scripts.EnumValues.AnimationSE.ガチャアイテムが降りてくる, "gacha5" },
            { Assets.Scripts.EnumValues.AnimationSE.ガチャアイテムが降りてきて静止後, "gacha6" },
            { Assets.Scripts.EnumValues.AnimationSE.レア6確定時の出だし, "gacha7" },
            { Assets.Scripts.EnumValues.AnimationSE.最後にキラーン, "finale" },
        };

        public static IObservable<AudioClip> GetBgmObservable(EnumValues.BGM x, out AssetBundleStruct assetBundleStruct)
        {
            assetBundleStruct = new AssetBundleStruct();

            // A BGM mapped to "4" loads bundle "bgm/4" and asset "4" inside it. This lookup sits
            // outside the try, so an unmapped value throws to the caller.
            assetBundleStruct.AssetBundlePath = "bgm/" + BGMs[x];

            assetBundleStruct.AssetName = BGMs[x];

            // The catch covers only exceptions raised while LoadAssetBundleAsync runs; failures
            // the observable reports later go to its subscriber.
            try
            {
                return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);
            }
            catch (Exception)
            {
                // Observable.Empty completes without emitting, so subscribers get no clip and no
                // error.
                return Observable.Empty<AudioClip>();
            }
        }

        public static IObservable<AudioClip> GetSystemSeObservable(EnumValues.SystemSE x, out AssetBundleStruct assetBundleStruct)
        {
            assetBundleStruct = new AssetBundleStruct();

            // Same steps as GetBgmObservable under "se/", so "button" gives bundle "se/button".
            assetBundleStruct.AssetBundlePath = "se/" + SEs[x];

            assetBundleStruct.AssetName = SEs[x];

            try
            {
                return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);
            }
            catch (Exception)
            {
                return Observable.Empty<AudioClip>();
            }
        }
        public static IObservable<AudioClip> GetAnimationSeObservable(EnumValues.AnimationSE x, out AssetBundleStruct assetBundleStruct)
        {
            assetBundleStruct = new AssetBundleStruct();

            // Same steps again, using the animation table under the shared "se/" folder.
            assetBundleStruct.AssetBundlePath = "se/" + AnimationSEs[x];

            assetBundleStruct.AssetName = AnimationSEs[x];

            try
            {
                return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);
            }
            catch (Exception)
            {
                return Observable.Empty<AudioClip>();
            }
        }
        public static IObservable<AudioClip> GetVoiceObservable(EnumValues.Voice x, out AssetBundleStruct assetBundleStruct)
        {
            assetBundleStruct = new AssetBundleStruct();

            // There is no lookup table here: the enum's integer value is the name, so value 12
            // gives bundle "voice/12" and asset "12", and no value can be missing from a table.
            assetBundleStruct.AssetBundlePath = "voice/" + (int)x;

            assetBundleStruct.AssetName = ((int)x).ToString();

            try
            {
                return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);
            }
            catch (Exception)
            {
                return Observable.Empty<AudioClip>();
            }
        }
    }
}
