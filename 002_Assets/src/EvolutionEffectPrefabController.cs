/*
 * Runs the character evolution effect. Set loads the before and after character sprites and five
 * animation sound clips from asset bundles, fills the material slots from the before character's
 * evolution master, and makes the button switch to the result panel. The five On… methods each
 * play one clip through the AudioSources index mapped in AnimationSEs, so they only have a clip to
 * play once Set's loads have finished. Every bundle opened in Set is recorded in
 * _assetBundleStructs, which OnDestroy walks to unload them.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Sounds;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Character;
using System;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EvolutionEffectPrefabController : MonoBehaviour
{
    /// <summary>
    /// Maps each sound to its slot in AudioSources, so AudioSources needs at least five entries
    /// (indexes 0 to 4) or the lookups in Set and the On… methods go out of range.
    /// </summary>
    private static readonly Dictionary<AnimationSE, int> AnimationSEs = new Dictionary<AnimationSE, int>
    {
        {AnimationSE.強化進化素材出現, 0},
        {AnimationSE.進化素材投入時, 1},
        {AnimationSE.進化進むアイコン高速回転, 2},
        {AnimationSE.進化はじける時, 3},
        {AnimationSE.最後にキラーン, 4},
    };
    public Button Button;
    public Image BeforeCharacterImage;
    public Image[] AfterCharacterImages;
    public Animator Animator;
    public EvolutionMaterialPrefabController[] EvolutionMaterialPrefabControllers;
    public AudioSource[] AudioSources;

    private AssetBundleStruct _assetBundleStruct;
    private readonly List<AssetBundleStruct> _assetBundleStructs = new List<AssetBundleStruct>();

    private void Start()
    {
        // Resets the shared scene history and turns the back key off; nothing in this class turns
        // it back on.
        GlobalSceneHistory.Reset();
        SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = false;
    }

    public void Set(UserEquipCharacterDto beforeCharacter, UserEquipCharacterDto afterCharacter)
    {
        // A click hands afterCharacter to the evolution manager's Result panel.
        Button.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIPartyEvolutionManager>.Instance.SwitchPanel(UIPartyEvolutionManager.Panel.Result, afterCharacter);
        });

        // The same _assetBundleStruct field is overwritten by each load, so each one is also
        // recorded in _assetBundleStructs for OnDestroy to unload.
        CharacterAssetBundle.GetFullObservable(beforeCharacter.CharacterMasterDto.Id, out _assetBundleStruct)
                            .OnErrorRetry((Exception ex) => { }, 3, TimeSpan.FromSeconds(2))
                            .Subscribe(x =>
                            {
                                // Runs only after a load succeeds. OnErrorRetry retries up to 3
                                // times, 2 seconds apart, and the empty error handler then drops
                                // the failure, so the image stays disabled.
                                BeforeCharacterImage.sprite = x;
                                BeforeCharacterImage.enabled = true;
                            }, _ => { })
                            .AddTo(gameObject);
        // The out argument is assigned when GetFullObservable is called, before anything is
        // emitted, so this records the load even if it later fails.
        _assetBundleStructs.Add(_assetBundleStruct);

        CharacterAssetBundle.GetFullObservable(afterCharacter.CharacterMasterDto.Id, out _assetBundleStruct)
                            .OnErrorRetry((Exception ex) => { }, 3, TimeSpan.FromSeconds(2))
                            .Subscribe(x =>
                            {
                                // Every after image gets the same sprite.
                                AfterCharacterImages.ForEach(image =>
                                {
                                    image.sprite = x;
                                    image.enabled = true;
                                });
                            }, _ => { })
                            .AddTo(gameObject);
        _assetBundleStructs.Add(_assetBundleStruct);

        var materials = new List<int>();
        // First throws if the manager has no evolution master for the before character's id.
        var evolutionMaster = SingletonMonoBehaviour<UIPartyEvolutionManager>.Instance.EvolutionMasters.First(x => x.CharacterId == beforeCharacter.CharacterMasterDto.Id);
        // Keeps the order 1 to 5 and skips a slot whose id or count is zero. For example,
        // ItemId1=10 (count 2), ItemId2=0 and ItemId3=12 (count 1) give materials [10, 12].
        for (int i = 0; i < 5; i++)
        {
            switch (i)
            {
                case 0:
                    if (evolutionMaster.ItemId1 != 0 && evolutionMaster.ItemId1Count != 0) materials.Add(evolutionMaster.ItemId1);
                    break;
                case 1:
                    if (evolutionMaster.ItemId2 != 0 && evolutionMaster.ItemId2Count != 0) materials.Add(evolutionMaster.ItemId2);
                    break;
                case 2:
                    if (evolutionMaster.ItemId3 != 0 && evolutionMaster.ItemId3Count != 0) materials.Add(evolutionMaster.ItemId3);
                    break;
                case 3:
                    if (evolutionMaster.ItemId4 != 0 && evolutionMaster.ItemId4Count != 0) materials.Add(evolutionMaster.ItemId4);
                    break;
                case 4:
                    if (evolutionMaster.ItemId5 != 0 && evolutionMaster.ItemId5Count != 0) materials.Add(evolutionMaster.ItemId5);
                    break;
                default:
                    continue;
            }
        }

        var materialIndex = 0;
        // Assigns materials to controllers in order. With [10, 12], controllers 0 and 1 show items
        // 10 and 12.
        foreach (var materialPrefabController in EvolutionMaterialPrefabControllers)
        {
            // materialIndex only advances on an assignment, so once the list runs out every
            // remaining controller is hidden.
            if (materials.Count() <= materialIndex)
            {
                materialPrefabController.gameObject.SetActive(false);
                continue;
            }
            materialPrefabController.SetWithoutCount(materials[materialIndex]);
            materialIndex++;
        }

        // Sends every source through the shared animation SE mixer group.
        AudioSources.ForEach(x => x.outputAudioMixerGroup = SingletonMonoBehaviour<GlobalAudioMixer>.Instance.AnimationSeGroup);
        foreach (var animationSE in AnimationSEs)
        {
            // Declared inside the loop, so each callback keeps its own index.
            var i = animationSE.Value;
            SoundAssetBundleUtil.GetAnimationSeObservable(animationSE.Key, out _assetBundleStruct)
                            .OnErrorRetry((Exception ex) => { }, 3, TimeSpan.FromSeconds(2))
                            .Subscribe(audioClip =>
                            {
                                AudioSources[i].clip = audioClip;
                            }, _ => { })
                            .AddTo(gameObject);
            _assetBundleStructs.Add(_assetBundleStruct);
        }
    }

    public void OnAppearMaterials()
    {
        // Plays AudioSources[0], the index AnimationSEs gives this sound.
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

    private void OnDestroy()
    {
        // Unloads one bundle path per load that Set started: two characters plus five sounds.
        foreach (var assetBundleStruct in _assetBundleStructs)
        {
            AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath);
        }
    }
}
