/*
 * Plays looping background music with crossfades between two audio mixer groups. Play ignores a
 * track that is already playing or loading. LoadAndPlay then picks the group that is not playing,
 * silences it, and takes the clip from a per-scene cache or an asset bundle. The Play coroutine
 * fades the old group out, stops its source, switches the playing group, waits the delay, starts
 * the new source and fades its group in. All state is static and shared, and each group owns one
 * persistent child object holding its AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Sounds;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.Audio;

public class BgmController : SingletonMonoBehaviour<BgmController>
{
    /// <summary>
    /// Holds one source object per mixer group, keyed by group name; entries are created on first
    /// use and never removed here.
    /// </summary>
    private static readonly Dictionary<string, GameObject> BgmObjects = new Dictionary<string, GameObject>();
    private static BGM? _playingBgm;
    public static AudioSource Source;
    private static AudioMixerGroup _playingGroup;
    private static BGM? _preparingBgm;
    private static Dictionary<BGM, AudioClip> _loadedClip = new Dictionary<BGM, AudioClip>();

    private static GameObject GetOrAddSourceObject(AudioMixerGroup group)
    {
        var groupName = group.name;
        GameObject value;

        if (BgmObjects.TryGetValue(group.name, out value))
            return value;

        value = new GameObject(groupName);
        // The object is parented under the persistent controller and also marked to survive scene
        // loads, so both group objects last across scenes.
        value.transform.SetParent(Instance.gameObject.transform, false);
        DontDestroyOnLoad(value);

        BgmObjects[group.name] = value;
        return value;
    }

    private void Start()
    {
        transform.position = new Vector3(Screen.width / 2F, Screen.height / 2F);
        DontDestroyOnLoad(gameObject);
    }

    private void OnLevelWasLoaded()
    {
        // The clip cache is per scene, so after a load every track is fetched again.
        _loadedClip = new Dictionary<BGM, AudioClip>();
    }

    /// <summary>
    /// BGMを再生します。
    /// </summary>
    /// <param name="fadeOutTime">フェードアウト秒数</param>
    /// <param name="delay">経過秒数</param>
    /// <param name="fadeInTime">フェードイン秒数</param>
    public static void Play(BGM bgm, float fadeOutTime = 0F, float delay = 0F, float fadeInTime = 0F)
    {
        // A request for the track already playing or already being prepared is ignored, and the
        // fade and delay values of the repeated call are dropped.
        if (_playingBgm == bgm && _playingBgm != null) return;
        if (_preparingBgm == bgm && _preparingBgm != null) return;

        _preparingBgm = bgm;
        Instance.PlayCore(bgm, fadeOutTime, delay, fadeInTime);
    }

    /// <summary>
    /// BGMを止めます。
    /// </summary>
    public static void Stop()
    {
        // Source is stopped and cleared only while it is playing; otherwise it stays assigned.
        _playingBgm = null;
        if (Source == null || !Source.isPlaying) return;
        Source.Stop();
        Source = null;
    }

    private void PlayCore(BGM bgm, float fadeOutTime, float delay, float fadeInTime)
    {
        // With no fade-out the current track is cut at once; with a positive fade-out it keeps
        // playing until the Play coroutine fades its group.
        if (fadeOutTime <= 0F) Stop();

        LoadAndPlay(bgm, fadeOutTime, delay, fadeInTime);
    }

    private void LoadAndPlay(BGM bgm, float fadeOutTime, float delay, float fadeInTime)
    {
        if (GlobalAudioMixer.Instance == null) return;


        if (_playingGroup == null) _playingGroup = GlobalAudioMixer.Instance.BgmTable1Group;
        var AudioGroups = new[] { GlobalAudioMixer.Instance.BgmTable1Group, GlobalAudioMixer.Instance.BgmTable2Group };
        // Picks the group whose name differs from the playing one, so tracks alternate between the
        // two: if Table1 is playing, the new track goes to Table2.
        var preparingGroup = AudioGroups.FirstOrDefault(x => x.name != _playingGroup.name);
        // Starts the incoming group silent at -80, which is where the later fade-in ramps up from.
        SetMixerGroupVolume(preparingGroup, -80F);

        AudioClip clip;
        var source = GetOrAddSourceObject(preparingGroup);
        Source = source.GetOrAddComponent<AudioSource>();

        // ロード済みのBGMならそのままループ
        if (_loadedClip.TryGetValue(bgm, out clip))
        {
            Source.clip = clip;
            StartCoroutine(Play(bgm, clip, preparingGroup, fadeOutTime, delay, fadeInTime));
            return;
        }

        AssetBundleStruct assetBundleStruct;

        // Loads the clip from an asset bundle and retries up to 10 times on error. Once the clip
        // arrives, the bundle is unloaded. A final error is ignored.
        SoundAssetBundleUtil.GetBgmObservable(bgm, out assetBundleStruct)
            .OnErrorRetry((System.Exception ex) => { }, 10)
            .Subscribe(x =>
            {
                StartCoroutine(Play(bgm, x, preparingGroup, fadeOutTime, delay, fadeInTime));
                AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath);
            }, ex =>
            {

            });
    }

    private IEnumerator Play(BGM bgm, AudioClip clip, AudioMixerGroup preparingGroup, float fadeOutTime, float delay, float fadeInTime)
    {
        Source.clip = clip;
        Source.outputAudioMixerGroup = preparingGroup;
        Source.loop = true;
        Source.playOnAwake = false;

        // Caching here also covers freshly loaded clips, so replaying the track in this scene
        // skips the bundle.
        _loadedClip[bgm] = clip;
        
        // fadeOut
        yield return StartCoroutine(FadeOut(_playingGroup, fadeOutTime));
        GameObject playingObject;
        if (BgmObjects.TryGetValue(_playingGroup.name, out playingObject))
        {
            var playingSource = playingObject.GetComponent<AudioSource>();
            // Stops the outgoing group's source after its fade, unless it is the same component as
            // the new Source.
            if (playingSource != null && playingSource != Source) playingSource.Stop();
        }

        _playingGroup = preparingGroup;
        
        yield return new WaitForSeconds(delay);
        Source.Play();

        _playingBgm = bgm;
        // The preparing marker is cleared only after playback starts, so Play keeps rejecting the
        // same track during the fade-out and the delay.
        _preparingBgm = null;

        //fadeIn 
        yield return StartCoroutine(FadeIn(preparingGroup, fadeInTime));
    }

    /// <summary>
    /// Ramps the group linearly from -80 to 0 over fadeTime seconds. For example, fadeTime 2 gives
    /// 40 per second, so the level is -40 one second in. A fadeTime of zero or less skips the loop
    /// and sets 0 at once.
    /// </summary>
    private static IEnumerator FadeIn(AudioMixerGroup group, float fadeTime)
    {
        var fadeStartTime = Time.time;
        var now = 0F;
        var diff = 80F / fadeTime;

        while (now < fadeTime)
        {
            now = Time.time - fadeStartTime;
            SetMixerGroupVolume(group, diff * now - 80F);
            yield return null;
        }

        SetMixerGroupVolume(group, 0F);
    }

    /// <summary>
    /// Fades out whichever group is currently playing.
    /// </summary>
    public IEnumerator FadeOut(float fadeOutTime)
    {
        yield return StartCoroutine(FadeOut(_playingGroup, fadeOutTime));
    }

    /// <summary>
    /// Mirrors FadeIn, going from 0 down to -80. With fadeTime 4 the level is -20 after one second,
    /// and with zero or less it jumps straight to -80.
    /// </summary>
    private static IEnumerator FadeOut(AudioMixerGroup group, float fadeTime)
    {
        var fadeStartTime = Time.time;
        var now = 0F;
        var diff = 80F / fadeTime;

        while (now < fadeTime)
        {
            now = Time.time - fadeStartTime;
            SetMixerGroupVolume(group, -diff * now);
            yield return null;
        }

        SetMixerGroupVolume(group, -80F);
    }

    /// <summary>
    /// Writes an exposed mixer parameter named after the group plus Volume, so the mixer must
    /// expose one such parameter per group.
    /// </summary>
    private static void SetMixerGroupVolume(AudioMixerGroup group, float volume)
    {
        GlobalAudioMixer.Instance.Mixer.SetFloat(group.name + "Volume", volume);
    }
}
