/*
 * Runs the settings screen in two phases. Start first sets every toggle group from stored values,
 * taken from PlayerPrefs or from the owning singletons. It then waits briefly before subscribing
 * the handlers that write each change back. Volume sliders write straight to GlobalAudioMixer, and
 * the voice and SE sliders play a sample sound. EnableVolumes greys out or restores the sliders
 * when the sound toggle group changes.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Controller;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsController : MonoBehaviour
{
    public ToggleGroup MovieRecToggleGroup;
    /// <summary>
    /// These are dimmed and locked together when Everyplay is supported and initialized.
    /// </summary>
    public CanvasGroup[] MovieRecToggleCanvasGroups;
    public ToggleGroup SoundToggleGroup;
    public ToggleGroup BurstAttackToggleGroup;

    public Slider VoiceVolumeSlider;
    public Slider BgmVolumeSlider;
    public Slider SeVolumeSlider;

    public Toggle SoundOffToggle;

    public ToggleGroup VibrateToggleGroup;
    public ToggleGroup CameraShakeToggleGroup;
    /// <summary>
    /// Recoloured by EnableVolumes: grey while volumes are disabled,
    /// ClientConst.CommonYellowColor32 otherwise.
    /// </summary>
    public Image[] VolumeFillImages;

    IEnumerator Start()
    {
        MovieRecToggleGroup.SetValue(PlayerPrefs.GetInt("3fxFAV75JM"));
        SoundToggleGroup.SetValue(SingletonMonoBehaviour<GlobalAudioMixer>.Instance.SettingSoundActive.ToInt());
        BurstAttackToggleGroup.SetValue(PlayerPrefs.GetInt("G62%Z_v8U*dFu"));
        VibrateToggleGroup.SetValue(SingletonMonoBehaviour<VibrateController>.Instance.SettingVibrateActive.ToInt());
        // Camera shake defaults to 1 when its key has never been written. The other PlayerPrefs
        // reads fall back to GetInt's default of 0.
        CameraShakeToggleGroup.SetValue(PlayerPrefs.HasKey(")9Vevm8XW#zH:p33") 
            ? PlayerPrefs.GetInt(")9Vevm8XW#zH:p33")
            : 1);

        if (Everyplay.IsSupported() && Everyplay.IsInitialized())
        {
            MovieRecToggleCanvasGroups.ForEach(x =>
            {
                x.alpha = 0.5f;
                x.GetComponent<Toggle>().interactable = false;
            });
        }

        // SoundOffToggle can never be clicked directly, but its isOn still decides whether volumes
        // are enabled.
        SoundOffToggle.interactable = false;

        const float waitSec = 0.1f;

        // Handlers are attached only after this wait, so value changes raised by the setup above
        // before then are not handled.
        yield return new WaitForSeconds(waitSec);

        // Each handler lets only true values through. When one toggle in a group turns on and
        // another turns off, the group's value is written once, from the toggle that turned on.
        MovieRecToggleGroup.toggles.ForEach(t => t.onValueChanged.AsObservable()
            .Where(x => x)
            .Subscribe(_ =>
            {
                // EveryplayController is updated only when that singleton exists.
                if (SingletonMonoBehaviour<EveryplayController>.Instance)
                {
                    SingletonMonoBehaviour<EveryplayController>.Instance.SettingMovieRecActive = MovieRecToggleGroup.GetValue().ToBool();
                }
                
            }, e => Logger.LogError(e)));

        SoundToggleGroup.toggles.ForEach(t => t.onValueChanged.AsObservable()
            .Where(x => x)
            .Subscribe(_ =>
            {
                SingletonMonoBehaviour<GlobalAudioMixer>.Instance.SettingSoundActive = SoundToggleGroup.GetValue().ToBool();
                // Volumes are disabled while SoundOffToggle is on. This handler is the only caller
                // of EnableVolumes, so Start itself never sets the sliders' interactable state.
                EnableVolumes(!SoundOffToggle.isOn);
            }, e => Logger.LogError(e)));

        BurstAttackToggleGroup.toggles.ForEach(t => t.onValueChanged.AsObservable()
            .Where(x => x)
            .Subscribe(_ =>
            {
                // Stored as 0 or 1.
                PlayerPrefs.SetInt("G62%Z_v8U*dFu", !BurstAttackToggleGroup.GetValue().ToBool() ? 0 : 1);
            }, e => Logger.LogError(e)));

        VibrateToggleGroup.toggles.ForEach(t => t.onValueChanged.AsObservable()
            .Where(x => x)
            .Subscribe(_ =>
            {
                if (SingletonMonoBehaviour<VibrateController>.Instance)
                {
                    SingletonMonoBehaviour<VibrateController>.Instance.SettingVibrateActive = VibrateToggleGroup.GetValue().ToBool();
                }
            }, e => Logger.LogError(e)));

        CameraShakeToggleGroup.toggles.ForEach(t => t.onValueChanged.AsObservable()
            .Where(x => x)
            .Subscribe(_ =>
            {
                // The shake setting is applied to CameraController only when one exists, but it is
                // saved to PlayerPrefs either way.
                if (SingletonMonoBehaviour<CameraController>.Instance)
                {
                    SingletonMonoBehaviour<CameraController>.Instance.ChangeCanShake(CameraShakeToggleGroup.GetValue().ToBool());
                }
                PlayerPrefs.SetInt(")9Vevm8XW#zH:p33", !CameraShakeToggleGroup.GetValue().ToBool() ? 0 : 1);
            }, e => Logger.LogError(e)));

        // Each voice volume change also plays a sample voice so the new level can be heard.
        VoiceVolumeSlider.WrapSlider().SubscribeOnce(x =>
        {
            SingletonMonoBehaviour<GlobalAudioMixer>.Instance.VoiceVolume = x;
            gameObject.PlayVoiceAsync(Voice.ワールドギミック).Subscribe();
        });
        // BGM volume is applied on the main thread with no sample sound.
        BgmVolumeSlider.WrapSlider().ObserveOnMainThread().Subscribe(x => SingletonMonoBehaviour<GlobalAudioMixer>.Instance.BgmVolume = x);
        SeVolumeSlider.WrapSlider().SubscribeOnce(x =>
        {
            // The SE volume is set first, so the button sound plays at the new level.
            SingletonMonoBehaviour<GlobalAudioMixer>.Instance.SeVolume = x;
            SystemSeController.Play(SystemSE.ボタン);
        });
    }

    void EnableVolumes(bool isEnabled)
    {
        VoiceVolumeSlider.interactable = isEnabled;
        BgmVolumeSlider.interactable = isEnabled;
        SeVolumeSlider.interactable = isEnabled;

        VolumeFillImages.ForEach(x =>
        {
            // The disabled colour is an opaque mid grey (90, 90, 90).
            x.color = !isEnabled 
                ? new Color32(90, 90, 90, 255)
                : ClientConst.CommonYellowColor32;
        });
    }
}
