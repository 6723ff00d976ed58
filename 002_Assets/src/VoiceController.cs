/*
 * Plays voice clips through one shared AudioSource on a persistent child object. Each clip is
 * downloaded from an asset bundle and cached per Voice in a static dictionary, which is replaced
 * on each scene load. Prepare preloads a clip in the background and sets a preparing flag that
 * both PlayAsync coroutines wait on. PlayAsync loads each clip into the source, waits for the
 * delay or span minus the load time, plays the clip and polls until it stops. Unless it is
 * cancelled or a download fails, it then reports OnNext and OnCompleted to the observer. The
 * static members need Start to have run first, because Start creates the AudioSource.
 */
using System;
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Core.Sounds;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;

[DisallowMultipleComponent]
public class VoiceController : MonoBehaviour {
    private GameObject _voiceObject;
    /// <summary>
    /// Creates the VoiceSource child on first access and returns the same object after that.
    /// </summary>
    private GameObject VoiceObject {
        get {
            if (_voiceObject != null) {
                return _voiceObject;
            }

            _voiceObject = new GameObject("VoiceSource");
            _voiceObject.transform.SetParent(transform, false);

            DontDestroyOnLoad(_voiceObject);
            return _voiceObject;
        }
    }

    /// <summary>
    /// These are static, so all static methods share one source and one preparing flag.
    /// </summary>
    private static AudioSource _source;
    private static bool _preparing;

    void Start() {
        _source = VoiceObject.GetOrAddComponent<AudioSource>();
        // Places the object at the screen centre in pixel units; for example, 1080x1920 gives
        // (540, 960, 0).
        transform.position = new Vector3(Screen.width/2f, Screen.height/2f);

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Runs after each scene load: it stops playback and starts with a new, empty clip cache.
    /// </summary>
    private void OnLevelWasLoaded() {
        Stop();
        _loadedClip = new System.Collections.Generic.Dictionary<Assets.Scripts.EnumValues.Voice, AudioClip>();
    }

    public static void Stop() {
        // _source must already be set by Start.
        if (_source.isPlaying) {
            _source.Stop();
        }
    }
    /// <summary>
    /// Keyed by Voice, and filled by both Prepare and Load.
    /// </summary>
    private static System.Collections.Generic.Dictionary<Assets.Scripts.EnumValues.Voice, AudioClip> _loadedClip = new System.Collections.Generic.Dictionary<Assets.Scripts.EnumValues.Voice, AudioClip>();
    
    /// <summary>
    /// Returns at once without touching _preparing if the voice is already cached. Otherwise the
    /// download is retried up to 10 times. On success the clip is cached but not placed on the
    /// source, and the bundle is unloaded with false; on failure only the flag is cleared.
    /// </summary>
    public static void Prepare(Assets.Scripts.EnumValues.Voice voice) {
        if (_loadedClip.ContainsKey(voice)) {
            return;
        }

        _preparing = true;

        AssetBundleStruct assetBundleStruct;

        SoundAssetBundleUtil.GetVoiceObservable(voice, out assetBundleStruct)
            .OnErrorRetry<AudioClip,Exception>(ex => {}, 10)
            .Subscribe(x => {
                _loadedClip[voice] = x;
                _preparing = false;
                AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false);
            }, ex =>
            {
                _preparing = false;
            });
    }

    /// <summary>
    /// Plays the voices one after another; a null or empty array ends at once without notifying the
    /// observer.
    /// </summary>
    public static IEnumerator PlayAsync(IObserver<Unit> observer, CancellationToken cancel, Assets.Scripts.EnumValues.Voice[] voices, float delay, float span) {

        if (voices == null || voices.Length == 0) {
            yield break;
        }

        Stop();

        // Waits until a running Prepare download finishes, so that its cached clip can be reused.
        while (_preparing) {
            yield return null;
        }

        var i = 0;
        while (i < voices.Length) {
            var startTime = Time.time;
            var voice = voices[i];
            var downloadError = false;
            AudioClip clip;
            // A cached clip is loaded at once; otherwise the bundle is downloaded inside this
            // coroutine with up to 10 retries.
            if (_loadedClip.TryGetValue(voice, out clip)) {
                Load(voice, clip);
            }
            else {
                AssetBundleStruct assetBundleStruct;
                yield return SoundAssetBundleUtil.GetVoiceObservable(voice, out assetBundleStruct)
                    .OnErrorRetry<AudioClip, Exception>(ex => { }, 10)
                    .StartAsCoroutine(x => {
                        // If the download finishes after cancellation, the bundle is unloaded
                        // without setting the clip, and the cancellation check further on ends the
                        // coroutine.
                        if (cancel.IsCancellationRequested) {
                            AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false);
                            return;
                        }
                        Load(voice, x);
                        AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false);
                    }, ex => {
                        downloadError = true;
                    });
            }

            // A failed download ends the coroutine without any observer call, so subscribers get
            // no completion.
            if (downloadError) {
                yield break;
            }

            // Load time counts toward the wait. For example, with a delay of 1.0 and a 0.3 s
            // download, the first clip waits 0.7 s, and later clips use span in the same way. A
            // load longer than the wait leaves no extra pause.
            var diff = Time.time - startTime;

            if (i == 0) {
                yield return new WaitForSeconds(delay - diff);
            }
            else {
                yield return new WaitForSeconds(span - diff);
            }

            if (cancel.IsCancellationRequested) {
                yield break;
            }


            int clipId;
            // The clip's name must parse as the voice's integer value. A missing clip, a name that
            // is not a number, or a mismatch such as the name "12" for a voice of value 13 ends
            // playback silently.
            if (_source.clip == null || !Int32.TryParse(_source.clip.name, out clipId) || (int)voice != clipId) {
                yield break;
            }
            _source.Play();
            // Checks once per frame; on cancellation it stops the source and ends without
            // notifying the observer.
            while (_source.isPlaying) {
                if (cancel.IsCancellationRequested) {
                    Stop();
                    yield break;
                }
                yield return null;
            }
            i++;
        }

        // Reached only after every voice has played; a cancellation here also stops the source and
        // skips the observer.
        try {
            if (cancel.IsCancellationRequested) {
                Stop();
                yield break;
            }

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
        catch (Exception ex) {
            // An exception thrown by OnNext or OnCompleted is passed on to observer.OnError.
            observer.OnError(ex);
            yield break;
        }
    }

    /// <summary>
    /// The single-voice form has the same load, delay, name check and notification. It adds a
    /// cancellation check right after loading, and its play loop exits on cancellation so that the
    /// try block stops the source.
    /// </summary>
    public static IEnumerator PlayAsync(IObserver<Unit> observer, CancellationToken cancel, Assets.Scripts.EnumValues.Voice voice, float delay) {

        Stop();
        while (_preparing) {
            yield return null;
        }

        var startTime = Time.time;
        var downloadError = false;

        AudioClip clip;
        if (_loadedClip.TryGetValue(voice, out clip)){
            Load(voice, clip);
        }else {
            AssetBundleStruct assetBundleStruct;
            yield return SoundAssetBundleUtil.GetVoiceObservable(voice, out assetBundleStruct)
                .OnErrorRetry<AudioClip, Exception>(ex => {}, 10)
                .StartAsCoroutine(x => {
                    if (cancel.IsCancellationRequested) {
                        AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false);
                        return;
                    }
                    Load(voice, x);
                    AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false);
                }, ex => {
                    downloadError = true;
                });
        }

        if (downloadError) {
            yield break;
        }

        if (cancel.IsCancellationRequested) {
            yield break;
        }

        var diff = Time.time - startTime;
        yield return new WaitForSeconds(delay - diff);

        if (cancel.IsCancellationRequested) {
            yield break;
        }

        int clipId;
        if (_source.clip == null || !Int32.TryParse(_source.clip.name, out clipId) || (int)voice != clipId) {
            yield break;
        }

        _source.Play();

        while (_source.isPlaying && !cancel.IsCancellationRequested) {
            yield return null;
        }
        
        try {
            if (cancel.IsCancellationRequested) {
                Stop();
                yield break;
            }

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
        catch (Exception ex) {
            observer.OnError(ex);
            yield break;
        }
    }

    /// <summary>
    /// Assigns the clip to the shared source, routes it to the voice mixer group, turns off looping
    /// and play-on-awake, and caches the clip so later requests skip the download.
    /// </summary>
    private static void Load(Assets.Scripts.EnumValues.Voice voice, AudioClip clip) {
        _source.clip = clip;
        _source.outputAudioMixerGroup = GlobalAudioMixer.Instance.VoiceGroup;
        _source.loop = false;
        _source.playOnAwake = false;
        _loadedClip[voice] = clip;
    }
}
