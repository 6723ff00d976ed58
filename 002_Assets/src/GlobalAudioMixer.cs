/*
 * Keeps the player's sound settings in PlayerPrefs and mirrors them onto exposed parameters of one
 * AudioMixer. Each channel property reads its stored value, or a ClientConst default when nothing
 * is saved. Its setter stores the new value and pushes it to the mixer at once. The master switch
 * maps on and off to DefaultMasterVolume or MuteVolume, and Start copies every setting into the
 * mixer before keeping the object across scene loads.
 */
using Assets.Scripts.Core.ClientCache;
using Assets.Scripts.Core;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Audio;

public class GlobalAudioMixer : SingletonMonoBehaviour<GlobalAudioMixer>
{
    /// <summary>
    /// Master level written when sound is switched off; the channel levels stay stored, so
    /// switching back on brings them back unchanged.
    /// </summary>
    const float MuteVolume = -80;
    const float DefaultMasterVolume = 0;

    public AudioMixer Mixer;

    // Access to mixer groups
    public AudioMixerGroup BgmGroup;
    public AudioMixerGroup BgmTable1Group;
    public AudioMixerGroup BgmTable2Group;
    public AudioMixerGroup SeGroup;
    public AudioMixerGroup VoiceGroup;
    public AudioMixerGroup SystemSeGroup;
    public AudioMixerGroup AnimationSeGroup;

    /// <summary>
    /// Getter reads only PlayerPrefs and never the mixer, so it reports the saved setting even
    /// before Start runs.
    /// </summary>
    public float BgmVolume
    {
        get
        {
            return PlayerPrefs.HasKey(PlayerPrefsKey.SettingBgmVolume) ?
                PlayerPrefs.GetFloat(PlayerPrefsKey.SettingBgmVolume) : ClientConst.DefaultBgmVolume;
        }
        set
        {
            PlayerPrefs.SetFloat(PlayerPrefsKey.SettingBgmVolume, value);
            // Writing the mixer here makes a changed level audible immediately rather than on the
            // next Start.
            Mixer.SetFloat("BGMVolume", value);
        }
    }

    public float SeVolume
    {
        get
        {
            return PlayerPrefs.HasKey(PlayerPrefsKey.SettingSeVolume) ?
                PlayerPrefs.GetFloat(PlayerPrefsKey.SettingSeVolume) : ClientConst.DefaultSeVolume;
        }
        set
        {
            PlayerPrefs.SetFloat(PlayerPrefsKey.SettingSeVolume, value);
            Mixer.SetFloat("SEVolume", value);
        }
    }

    public float VoiceVolume
    {
        get
        {
            return PlayerPrefs.HasKey(PlayerPrefsKey.SettingVoiceVolume) ?
                PlayerPrefs.GetFloat(PlayerPrefsKey.SettingVoiceVolume) : ClientConst.DefaultVoiceVolume;
        }
        set
        {
            PlayerPrefs.SetFloat(PlayerPrefsKey.SettingVoiceVolume, value);
            Mixer.SetFloat("VoiceVolume", value);
        }
    }

    public float BattleSeVolume
    {
        get
        {
            return PlayerPrefs.HasKey(PlayerPrefsKey.SettingBattleSeVolume) ?
                PlayerPrefs.GetFloat(PlayerPrefsKey.SettingBattleSeVolume) : ClientConst.DefaultBattleSeVolume;
        }
        set
        {
            PlayerPrefs.SetFloat(PlayerPrefsKey.SettingBattleSeVolume, value);
            Mixer.SetFloat("BattleSEVolume", value);
        }
    }

    public bool SettingSoundActive
    {
        get
        {
            // A missing key counts as on, so with nothing saved sound starts enabled; a stored int
            // is turned into a bool through ToBool.
            return !PlayerPrefs.HasKey(PlayerPrefsKey.SettingSoundActive) ||
                   PlayerPrefs.GetInt(PlayerPrefsKey.SettingSoundActive).ToBool();
        }

        set
        {
            // Only the master level changes here, and the four channel settings stay as saved.
            if (value)
            {
                PlayerPrefs.SetInt(PlayerPrefsKey.SettingSoundActive, 1);
                Mixer.SetFloat("MasterVolume", DefaultMasterVolume);
            }
            else
            {
                PlayerPrefs.SetInt(PlayerPrefsKey.SettingSoundActive, 0);
                Mixer.SetFloat("MasterVolume", MuteVolume);
            }
        }
    }

    void Start()
    {
        // Every saved channel level is pushed at startup, so the mixer matches the settings.
        Mixer.SetFloat("BGMVolume", BgmVolume);
        Mixer.SetFloat("SEVolume", SeVolume);
        Mixer.SetFloat("VoiceVolume", VoiceVolume);
        Mixer.SetFloat("BattleSEVolume", BattleSeVolume);

        // With no saved flag this resolves to DefaultMasterVolume, because SettingSoundActive
        // defaults to true.
        Mixer.SetFloat("MasterVolume", SettingSoundActive ? DefaultMasterVolume : MuteVolume);

        // Places the object at the screen centre in pixel units, computed once at startup.
        transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);

        DontDestroyOnLoad(transform.gameObject);
    }
}
