/*
 * Plays the evolution or rebirth transformation effect. Set tints the backdrop by transform type,
 * loads the before and after character sprites and five sound clips from asset bundles, and wires
 * the button to the result screen. The On* methods each play one of those clips, finding its
 * AudioSources slot through AnimationSEs. Each bundle loaded in Set is recorded in a list that
 * OnDestroy walks to unload them, so nothing is released unless Set ran first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Burst.Shared.Dto.Character;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Assets.Scripts.Core.Character;
using Assets.Scripts.Core;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Core.Sounds;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.User;
using UniRx;

public class EvolutionRebirthEffectPrefabController : MonoBehaviour
{
    public Image BackgroundImage;
    public Image ShadeRight;
    public Image ShadeLeft;
    public Image ShadeOver;
    public Image ShadeUnder1;
    public Image ShadeUnder2;
    public Image ShadeCenterOver;
    public Image ShadeCenterUnder;

    public Button Button;
    public Image BeforeCharacterImage;
    public Image[] AfterCharacterImages;
    public Animator Animator;
    public ItemPrefabController[] ItemPrefabControllers;
    public AudioSource[] AudioSources;
    AssetBundleStruct _assetBundleStruct;
    /// <summary>
    /// Holds every bundle opened by Set, for both sprites and all sounds, so OnDestroy can unload
    /// each one.
    /// </summary>
    readonly List<AssetBundleStruct> _assetBundleStructs = new List<AssetBundleStruct>();

    /// <summary>
    /// Maps each sound entry to an index into AudioSources. The values run 0 to 4, so the inspector
    /// array needs at least five sources.
    /// </summary>
    static readonly Dictionary<AnimationSE, int> AnimationSEs
        = new Dictionary<AnimationSE, int>
    {
        { AnimationSE.強化進化素材出現, 0 },
        { AnimationSE.進化素材投入時, 1 },
        { AnimationSE.進化進むアイコン高速回転, 2 },
        { AnimationSE.進化はじける時, 3 },
        { AnimationSE.最後にキラーン, 4 }
    };

    /// <summary>
    /// For each transform type, Item1 colors the background, Item2 the five outer shades and Item3
    /// the two center shades. Any other TransformType makes the indexer in Set throw
    /// KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<TransformType, Tuple<Color32, Color32, Color32>> BackgroundColors
        = new Dictionary<TransformType, Tuple<Color32, Color32, Color32>>
    {
        { TransformType.Evolution, new Tuple<Color32, Color32, Color32>(ClientConst.CommonYellowColor32, new Color32(0xFF, 0xDC, 0x00, 220), new Color32(0xFF, 0xFF, 0x9A, 255)) },
        { TransformType.Rebirth, new Tuple<Color32, Color32, Color32>(new Color32(200, 100, 255, 255), new Color32(200, 100, 255, 255), new Color32(244, 150, 255, 255)) }
    };

    void Start()
    {
        // Clears the scene history and turns the back key off; nothing in this class turns it back
        // on.
        GlobalSceneHistory.Reset();
        SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = false;
    }

    /// <summary>
    /// 進化・転生の演出を準備する。ボタンで結果画面へ進む
    /// </summary>
    public void Set(int beforeCharacterId, UserEquipCharacterDto afterCharacter, TransformType transformType)
    {
        // The handler captures afterCharacter, so the result screen receives the same DTO that was
        // passed to Set.
        Button.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance.SwitchToResult(afterCharacter);
        });

        // 背景、周りの影、中央の影の順に色を付ける
        var colors = BackgroundColors[transformType];
        BackgroundImage.color = colors.Item1;
        new[] { ShadeRight, ShadeLeft, ShadeOver, ShadeUnder1, ShadeUnder2 }.ForEach(x => x.color = colors.Item2);
        new[] { ShadeCenterOver, ShadeCenterUnder }.ForEach(x => x.color = colors.Item3);

        // The out struct is added to the list right after each call, which lets one field be
        // reused for both character loads. AddTo disposes the subscription if this GameObject is
        // destroyed before the load completes.
        CharacterAssetBundle.GetFullObservable(beforeCharacterId, out _assetBundleStruct)
            .Subscribe(x =>
            {
                // Runs only on a successful load. The empty error handler swallows failures, so
                // this code never enables the image in that case.
                BeforeCharacterImage.sprite = x;
                BeforeCharacterImage.enabled = true;
            }, _ => { })
            .AddTo(gameObject);
        _assetBundleStructs.Add(_assetBundleStruct);

        CharacterAssetBundle.GetFullObservable(afterCharacter.CharacterMasterDto.Id, out _assetBundleStruct)
            .Subscribe(x =>
            {
                // The after-character sprite is applied to every image in AfterCharacterImages.
                AfterCharacterImages.ForEach(image =>
                {
                    image.sprite = x;
                    image.enabled = true;
                });
            }, _ => { })
            .AddTo(gameObject);
        _assetBundleStructs.Add(_assetBundleStruct);

        // Routes all sources through the animation SE mixer group before their clips arrive.
        AudioSources.ForEach(x => x.outputAudioMixerGroup = SingletonMonoBehaviour<GlobalAudioMixer>.Instance.AnimationSeGroup);
        foreach (var animationSE in AnimationSEs)
        {
            // Copying the index into a local gives each callback its own slot value.
            var i = animationSE.Value;
            AssetBundleStruct assetBundleStruct;
            SoundAssetBundleUtil.GetAnimationSeObservable(animationSE.Key, out assetBundleStruct)
                .Subscribe(audioClip => { AudioSources[i].clip = audioClip; }, _ => { })
                .AddTo(gameObject);
            _assetBundleStructs.Add(assetBundleStruct);
        }
    }

    public void OnAppearMaterials()
    {
        // If this clip has not finished loading, the source plays whatever clip it already holds.
        AudioSources[AnimationSEs[AnimationSE.強化進化素材出現]].Play();
    }

    public void OnThrowMaterials()
    {
        AudioSources[AnimationSEs[AnimationSE.進化素材投入時]].Play();
    }

    public void OnRotateEvolutionIcon()
    {
        AudioSources[AnimationSEs[AnimationSE.進化進むアイコン高速回転]].Play();
    }

    public void OnPopBall()
    {
        AudioSources[AnimationSEs[AnimationSE.進化はじける時]].Play();
    }

    public void OnFinishedEffect()
    {
        AudioSources[AnimationSEs[AnimationSE.最後にキラーン]].Play();
    }

    /// <summary>
    /// Unloads every bundle that Set loaded when this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        // If Set was never called, the list is empty and nothing is unloaded.
        foreach (var assetBundleStruct in _assetBundleStructs)
        {
            AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath);
        }
    }
}
