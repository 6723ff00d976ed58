// Stands in for the Unity engine: AssetBundle, holding its bytes and name; the assets asked of it are blank placeholders.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal AssetBundle(byte[] bytes, string bundleName)
        {
            this.bytes = bytes;
            name = bundleName;
        }

        internal byte[] bytes { get; }

        public Object LoadAsset(string name, Type type) { return Placeholders.Asset(type, name); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest { asset = LoadAsset(name, type) };
            request.Complete();
            return request;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    // The bundle manifest: with no bundles built, each bundle has no dependencies and a blank hash.
    public class AssetBundleManifest : Object
    {
        public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(); }
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
    }
}
