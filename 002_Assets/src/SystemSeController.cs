/*
 * Plays one-shot system sound effects, one at a time, through the system SE mixer group. Each
 * effect gets its own child object, named by its enum value and holding an AudioSource, and a
 * reference count decides across scene loads whether that object is destroyed or kept. Play stops
 * the current sound and starts LoadAndPlay, which waits for any Prepare in progress and then uses
 * the per-scene clip cache or loads the clip from an asset bundle. Prepare fills the same cache
 * ahead of time.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Sounds;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;

public class SystemSeController : SingletonMonoBehaviour<SystemSeController>
{
    /// <summary>
    /// Holds objects still subject to expiry on scene loads; entries that survive more than 20
    /// loads move to the old table, which is never pruned here.
    /// </summary>
    private static readonly Dictionary<string, SeObjectReference> NewSeObjectReferences = new Dictionary<string, SeObjectReference>();
    private static readonly Dictionary<string, SeObjectReference> OldSeObjectReferences = new Dictionary<string, SeObjectReference>();
    private static AudioSource _source;
    private static bool _preparing;
    private static Dictionary<SystemSE, AudioClip> _loadedClip = new Dictionary<SystemSE, AudioClip>();

    private static GameObject GetOrAddSourceObject(SystemSE systemSe)
    {
        string objectName = ((int)systemSe).ToString();
        SeObjectReference value;

        // The old table is searched first. An entry whose object has been destroyed is treated as
        // absent and replaced by a new entry in the new table.
        if (OldSeObjectReferences.TryGetValue(objectName, out value) && value.SeObject != null)
        {
            value.ReferencedCount++;
            return value.SeObject;
        }
        if (NewSeObjectReferences.TryGetValue(objectName, out value) && value.SeObject != null)
        {
            value.ReferencedCount++;
            return value.SeObject;
        }

        value = new SeObjectReference
        {
            ReferencedCount = 1,
            SeObject = new GameObject(objectName)
        };
        // The object is parented under the persistent controller, which is how these objects
        // outlive scene loads.
        value.SeObject.transform.SetParent(Instance.gameObject.transform, false);


        NewSeObjectReferences[objectName] = value;

        return value.SeObject;
    }

    private void Start()
    {
        transform.position = new Vector3(Screen.width / 2F, Screen.height / 2F);
        DontDestroyOnLoad(gameObject);
    }

    private void OnLevelWasLoaded()
    {
        _loadedClip = new Dictionary<SystemSE, AudioClip>();

        var removeKeys = new List<string>();
        var moveKeyValues = new List<KeyValuePair<string, SeObjectReference>>();

        // Each scene load lowers every new entry's count by one, and each lookup raises it by one.
        // An effect used once and never again goes 1, 0, -1 and so on, reaching -11 on the twelfth
        // load, when its object is destroyed. An effect used often enough to stay at -10 or above
        // moves to the old table on the 21st load.
        foreach (var soe in NewSeObjectReferences)
        {
            soe.Value.ReferencedCount--;
            soe.Value.LevelWasLoadedCount++;

            if (soe.Value.ReferencedCount < -10)
            {
                Destroy(soe.Value.SeObject);
                removeKeys.Add(soe.Key);
            }
            else if (soe.Value.LevelWasLoadedCount > 20) // 重複防止のため一時的な移動リストへ移動
            {
                moveKeyValues.Add(soe);
                removeKeys.Add(soe.Key);
            }
        }

        // Changes are applied after the loop because a dictionary cannot be modified while it is
        // being enumerated.
        moveKeyValues.ForEach(x => OldSeObjectReferences[x.Key] = x.Value);
        removeKeys.ForEach(key => NewSeObjectReferences.Remove(key));
    }

    /// <summary>
    /// Loads a clip into the cache ahead of playback, retrying up to 5 times. _preparing is one
    /// flag shared by all effects, and LoadAndPlay waits on it.
    /// </summary>
    public static void Prepare(SystemSE systemSe)
    {
        if (_loadedClip.ContainsKey(systemSe)) return;

        _preparing = true;
        AssetBundleStruct assetBundleStruct;
        SoundAssetBundleUtil.GetSystemSeObservable(systemSe, out assetBundleStruct)
            .OnErrorRetry((System.Exception ex) => { }, 5)
            .Subscribe(x =>
            {
                _loadedClip[systemSe] = x;
                _preparing = false;
                AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath);
            }, ex =>
            {
                _preparing = false;
            });
    }
    /// <summary>
    /// システムSEを再生します。
    /// </summary>
    public static void Play(SystemSE systemSe)
    {
        // Nothing plays until the asset bundle manifest is loaded.
        if (AssetBundleManager.AssetBundleManifestObject == null) return;
        Instance.PlayCore(systemSe);
    }

    /// <summary>
    /// システムSEを停止します
    /// </summary>
    public static void Stop()
    {
        if (_source == null || !_source.isPlaying) return;
        _source.Stop();
        _source = null;
    }

    private void PlayCore(SystemSE systemSe)
    {
        // Only one effect plays at a time, so the previous one is stopped first.
        Stop();
        StartCoroutine(LoadAndPlay(systemSe));
    }
    
    private IEnumerator LoadAndPlay(SystemSE systemSe)
    {
        if (GlobalAudioMixer.Instance == null) yield break;

        var sourceObject = GetOrAddSourceObject(systemSe);
        _source = sourceObject.GetOrAddComponent<AudioSource>();

        while (_preparing) yield return null;

        AudioClip clip;
        if (_loadedClip.TryGetValue(systemSe, out clip))
        {
            Play(systemSe, clip);
            yield break;
        }

        AssetBundleStruct assetBundleStruct;
        // On a cache miss the clip is loaded from the bundle with up to 5 retries, and the bundle
        // is unloaded once the clip is played. A final error is ignored.
        SoundAssetBundleUtil.GetSystemSeObservable(systemSe, out assetBundleStruct)
            .OnErrorRetry((System.Exception ex) => { }, 5)
            .Subscribe(x =>
            {
                Play(systemSe, x);
                AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath);
            }, ex =>
            {

            });
    }

    private static void Play(SystemSE systemSE, AudioClip clip)
    {
        _source.clip = clip;
        _source.outputAudioMixerGroup = GlobalAudioMixer.Instance.SystemSeGroup;
        _source.loop = false;
        _source.playOnAwake = false;

        // Caches the clip so later plays in this scene skip the bundle.
        _loadedClip[systemSE] = clip;
        _source.Play();
    }

    /// <summary>
    /// Tracks one effect's object, a count raised per lookup and lowered per scene load, and how
    /// many scene loads it has seen.
    /// </summary>
    private class SeObjectReference
    {
        internal int LevelWasLoadedCount { get; set; } // シーン間でのOnLevelWasLoadedのカウント
        internal int ReferencedCount { get; set; }
        internal GameObject SeObject { get; set; }
    }
}
