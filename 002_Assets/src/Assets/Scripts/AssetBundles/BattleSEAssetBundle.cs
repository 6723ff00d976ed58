/*
 * Starts loads of battle sound-effect AudioClips from asset bundles under "battle/se/", with one
 * method per sound. Each method fills its out AssetBundleStruct with the bundle path and asset
 * name, then passes that same struct to ObservableAssetBundle.LoadAssetBundleAsync and returns the
 * resulting observable. Callers therefore get both the load and the key it used. Methods that take
 * an id build both strings from it; the rest use fixed strings.
 */
using Assets.Scripts.AssetBundles;
using UnityEngine;

namespace Assets.Scripts.AssetBundles
{
    using System;
    using UniRx;

    public static class BattleSEAssetBundle
    {
        /// <summary>
        /// A per-id attack sound: id 7 gives bundle "battle/se/attack/7" with asset "7".
        /// </summary>
        public static IObservable<AudioClip> GetAttackObservable(int id, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            // The out struct is assigned before LoadAssetBundleAsync is called, so it is filled
            // even if the returned observable is never subscribed.
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/attack/{0}", id);
            assetBundleStruct.AssetName = id.ToString();
            
            // The same struct value goes to the loader, so the key the caller receives matches the
            // one requested.
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }

        /// <summary>
        /// Per-id burst-attack sounds share the "battle/se/burstattack/" prefix with the fixed aura
        /// and cut-in sounds below; for example, id 2 gives "battle/se/burstattack/2".
        /// </summary>
        public static IObservable<AudioClip> GetBurstAttackObservable(int id, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/burstattack/{0}", id);
            assetBundleStruct.AssetName = id.ToString();
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }
        
        /// <summary>
        /// The aura clip is a fixed bundle, not built from an id. string.Format has no placeholders
        /// here and returns the path unchanged.
        /// </summary>
        public static IObservable<AudioClip> GetBurstAttackAuraObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/burstattack/aura");
            assetBundleStruct.AssetName = "Aura";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }
        
        public static IObservable<AudioClip> GetBurstAttackCutInObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/burstattack/cutin");
            // The asset name is spelled separately from the folder segment and differs in case
            // ("cutin" vs "CutIn"), so changing one does not change the other.
            assetBundleStruct.AssetName = "CutIn";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }
        
        /// <summary>
        /// Burst-chain smoke is the only sound under "battle/se/burstchain/".
        /// </summary>
        public static IObservable<AudioClip> GetBurstChainSmokeObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/burstchain/smoke");
            assetBundleStruct.AssetName = "Smoke";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }

        /// <summary>
        /// This is the first of seven chase-action sounds, all under "battle/se/chaseaction/". Only
        /// this one and Run use capitalised asset names.
        /// </summary>
        public static IObservable<AudioClip> GetChaseActionAttackObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/chaseaction/chaseattack");
            assetBundleStruct.AssetName = "ChaseAttack";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }
        
        /// <summary>
        /// The asset name "Run" is capitalised while its path segment is "run".
        /// </summary>
        public static IObservable<AudioClip> GetChaseActionRunObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/chaseaction/run");
            assetBundleStruct.AssetName = "Run";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }
        
        /// <summary>
        /// The clip returned here is the one stored under the exclamation path and asset name.
        /// </summary>
        public static IObservable<AudioClip> GetChaseActionJumpObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/chaseaction/exclamation");
            assetBundleStruct.AssetName = "exclamation";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);                        
        }
        
        /// <summary>
        /// The bad, good and great results each have their own bundle, and each asset name equals
        /// the last path segment in lowercase.
        /// </summary>
        public static IObservable<AudioClip> GetChaseActionBadObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/chaseaction/bad");
            assetBundleStruct.AssetName = "bad";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);                        
        }
        
        public static IObservable<AudioClip> GetChaseActionGoodObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/chaseaction/good");
            assetBundleStruct.AssetName = "good";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);                        
        }
        
        /// <summary>
        /// The folder segment and the asset name are both "cursormove".
        /// </summary>
        public static IObservable<AudioClip> GetChaseActionCursorObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/chaseaction/cursormove");
            assetBundleStruct.AssetName = "cursormove";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);                        
        }

        public static IObservable<AudioClip> GetChaseActionGreatObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/chaseaction/great");
            assetBundleStruct.AssetName = "great";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);                        
        }
        
        /// <summary>
        /// The two guard sounds are fixed bundles under "battle/se/guard/". Their PascalCase asset
        /// names match their folder segments apart from case.
        /// </summary>
        public static IObservable<AudioClip> GetGuardAttackObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/guard/guardattack");
            assetBundleStruct.AssetName = "GuardAttack";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }
        
        public static IObservable<AudioClip> GetGuardBreakObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/guard/guardbreak");
            assetBundleStruct.AssetName = "GuardBreak";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);                        
        }
        
        /// <summary>
        /// The trigger bundle sits beside the per-id skill bundles in "battle/se/skill/". A numeric
        /// id always formats as digits, with an optional minus, so it never produces ".../trigger".
        /// </summary>
        public static IObservable<AudioClip> GetSkillTriggerObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/skill/trigger");
            assetBundleStruct.AssetName = "Trigger";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);                        
        }
                
        /// <summary>
        /// For example, id 105 gives "battle/se/skill/105" and asset "105"; a negative id formats
        /// with a leading minus.
        /// </summary>
        public static IObservable<AudioClip> GetSkillObservable(int id, out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/skill/{0}", id);
            assetBundleStruct.AssetName = id.ToString();
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }
        
        /// <summary>
        /// Death, boss death and attack miss are fixed sounds grouped under "battle/se/other/".
        /// Each has a lowercase asset name equal to its folder segment.
        /// </summary>
        public static IObservable<AudioClip> GetDeadObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/other/dead");
            assetBundleStruct.AssetName = "dead";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }
        
        public static IObservable<AudioClip> GetBossDeadObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/other/bossdead");
            assetBundleStruct.AssetName = "bossdead";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }
        
        /// <summary>
        /// Like every method here, it returns the observable straight from LoadAssetBundleAsync,
        /// with no retry or error handling added in this class.
        /// </summary>
        public static IObservable<AudioClip> GetAttackMissObservable(out AssetBundleStruct assetBundleStruct, IProgress<float> progress = null)
        {
            assetBundleStruct = new AssetBundleStruct();
            assetBundleStruct.AssetBundlePath = string.Format("battle/se/other/attackmiss");
            assetBundleStruct.AssetName = "attackmiss";
            
            return ObservableAssetBundle.LoadAssetBundleAsync<AudioClip>(assetBundleStruct);            
        }
    }
}
