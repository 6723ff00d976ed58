/*
 * Records a loaded asset bundle, with a reference count starting at one and the game time at which
 * it was loaded.
 */
using System;using UnityEngine;
namespace Assets.Scripts.AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle AssetBundle;
        public int ReferencedCount;
        public float LastLoadedTime;
        
        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            AssetBundle = assetBundle;
            ReferencedCount = 1;
            LastLoadedTime = Time.time;
        }
    }}
