/*
 * Builds path-and-name keys for battle effect, background and stamp assets from numeric ids. It
 * also starts a sprite load for a stamp and hands back the key it used.
 */
using UnityEngine;

namespace Assets.Scripts.AssetBundles
{
    using System;
    using static Assets.Scripts.Core.BattleConst;
    using UniRx;

    public class BattleAssetBundle
    {
        public static AssetBundleStruct GetEffectAssetBundleStruct(int effectId)
        {
            // For example, effectId 12 gives path "battle_effect/12" and asset name "12".
            var assetBundleStruct = new AssetBundleStruct
            {
                AssetBundlePath = string.Format("battle_effect/{0}", effectId),
                AssetName = effectId.ToString()
            };
            return assetBundleStruct;
        }

        public static AssetBundleStruct GetBackGroundAssetBundleStruct(int backGroundId)
        {
            var assetBundleStruct = new AssetBundleStruct
            {
                AssetBundlePath = string.Format("battle/background/{0}", backGroundId),
                AssetName = backGroundId.ToString()
            };
            return assetBundleStruct;
        }

        public static AssetBundleStruct GetStampAssetBundlePath(StampCategoryType category, int stampId)
        {
            // The category's enum value is appended with no separator, so value 2 gives
            // "battle/stamps2". The stamp id only picks the asset inside that bundle.
            var assetBundleStruct = new AssetBundleStruct
            {
                AssetBundlePath = string.Format("battle/stamps{0}", (int)category),
                AssetName = stampId.ToString()
            };
            return assetBundleStruct;
        }

        public static IObservable<Sprite> GetStampObservable(StampCategoryType category, int stampId, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
             // The out key is set before loading begins, so the caller holds it as soon as the
             // method returns.
             assetBundleStruct = GetStampAssetBundlePath(category, stampId);
            
            return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct);            
        }
    }
}
