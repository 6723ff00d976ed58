/*
 * Plays the announcement for a newly obtained character on the result screen: full-body art, name,
 * rarity stars and label, and animation sound effects. Allocate loads the sound clips and hides
 * the object. SetDataStartAnimation shows it, loads the character's full-body sprite if it is not
 * yet cached, then fills the display in SetNewItem. GetNewFullCharacterSprites can preload sprites
 * in bulk into the same cache, keyed by item id. A click closes the object only after
 * ResultEffectEnd has set the end flag. Every asset bundle loaded along the way is recorded and
 * unloaded on destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Quest;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Core.Sounds;

public partial class QuestResultEffectPrefabController : MonoBehaviour
{
    public GameObject[] Star;

    public GameObject[] RarityLabels;

    public Animator Animator;

    public Image CharacterImage;

    public Image GotTextImage;

    public Text CharacterNameText;

    public Text NumText;

    public GachaMaterialPrefabController GachaResultMaterialController;

    public Sprite GotCharacterTextSprite;

    public AudioSource[] AudioSources;

    /// <summary>
    /// Maps a rarity to its label's index in RarityLabels; a rarity missing from this map leaves
    /// every label and their parent hidden.
    /// </summary>
    private static readonly Dictionary<Rarity, int> _rarityObjIndexDict = new Dictionary<Rarity, int>
    {
        { Rarity.SuperRarePlus, 0 },
        { Rarity.SuperRare, 1 },
        { Rarity.Rare, 2 },
        { Rarity.Normal, 3 },
    };

    /// <summary>
    /// Fixed indices into AudioSources for each animation sound, so that array needs at least seven
    /// entries.
    /// </summary>
    private static readonly Dictionary<AnimationSE, int> _animationSes = new Dictionary<AnimationSE, int>
    {
        { AnimationSE.ガチャアイテムが降りてくる, 4 },
        { AnimationSE.最後にキラーン, 5 },
        { AnimationSE.ガチャアイテムが降りてきて静止後 , 6 }
    };

    /// <summary>
    /// Every bundle loaded for sprites and sounds, kept so OnDestroy can unload them; the same path
    /// may be added more than once.
    /// </summary>
    private readonly List<AssetBundleStruct> _assetBundleStructs = new List<AssetBundleStruct>();

    private CoverItemType _dropType;
    private QuestRewardItemDto _newCharacterDto;
    /// <summary>
    /// Null until the first preload or animation creates it.
    /// </summary>
    private Dictionary<int, Sprite> _newFullCharacterSpriteDict;

    /// <summary>
    /// Reset to false whenever an item is shown and set by ResultEffectEnd; it gates closing on
    /// click.
    /// </summary>
    private bool _isResultEffectEnd;

    void Start()
    {
        // Clicks before the effect ends are filtered out. After it ends, a click deactivates the
        // object, which ends any wait on this object's active state. Errors are ignored by the
        // empty handler.
        gameObject.OnPointerClickAsObservable()
            .Where(x => _isResultEffectEnd)
            .Subscribe(_ =>
            {
                gameObject.SetActive(false);
            }, ex => { });
    }

    /// <summary>
    /// リザルト画面に置いたときの準備。効果音を読み込んで隠しておく
    /// </summary>
    public void Allocate()
    {
        GetSEs();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 新しく手に入れたキャラクターの演出を始める。全身画像が無ければ読み込んでから表示する
    /// </summary>
    public void SetDataStartAnimation(QuestRewardItemDto newCharacter, CoverItemType dropType)
    {
        _newCharacterDto = newCharacter;
        _dropType = dropType;
        gameObject.SetActive(true);
        StartCoroutine(StartAnimationAsync());
    }

    private System.Collections.IEnumerator StartAnimationAsync()
    {
        if (_newFullCharacterSpriteDict == null)
        {
            _newFullCharacterSpriteDict = new Dictionary<int, Sprite>();
        }

        // Loads only on a cache miss. The coroutine waits for the load, and a failed load is
        // ignored, leaving the id uncached so the image is hidden later.
        if (!_newFullCharacterSpriteDict.ContainsKey(_newCharacterDto.ItemId))
        {
            AssetBundleStruct assetBundleStruct;
            yield return CharacterAssetBundle.GetFullObservable(_newCharacterDto.ItemId, out assetBundleStruct)
                .StartAsCoroutine(sprite => { _newFullCharacterSpriteDict[_newCharacterDto.ItemId] = sprite; }, ex => { });
            // Recorded so OnDestroy can unload it.
            _assetBundleStructs.Add(assetBundleStruct);
        }

        SetNewItem();
    }

    public void SetNewItem()
    {
        _isResultEffectEnd = false;
        // Labels and their parent start hidden so a previous character's rarity never carries
        // over.
        RarityLabels.First().transform.parent.gameObject.SetActive(false);
        RarityLabels.ForEach(x => x.SetActive(false));

        // nullの場合弾くか、降らせないかの判断をここでする
        if (_newCharacterDto == null) return;

        GachaResultMaterialController.SetSoul(_dropType);

        // Only the キャラクター category fills the name, stars and label; other categories leave those
        // fields as they were.
        if (_newCharacterDto.EquipCategory == EquipCategory.キャラクター)
        {
            CharacterNameText.gameObject.SetActive(true);
            NumText.gameObject.SetActive(false);
            var characterDetail = _newCharacterDto.DetailCharacterDto;
            if (characterDetail != null)
            {
                SetNewFullCharacterSprite(CharacterImage, _newCharacterDto.ItemId);
                CharacterNameText.text = characterDetail.CharacterMasterDto.Name;
                // Stars light up to the rarity value: rarity 3 with five star objects shows the
                // first three and hides the other two.
                for (var i = 0; i < Star.Count(); i++)
                {
                    Star[i].SetActive(i < characterDetail.CharacterMasterDto.Rarity);
                }
                if (_rarityObjIndexDict.ContainsKey((Rarity)characterDetail.CharacterMasterDto.Rarity))
                {
                    RarityLabels.First().transform.parent.gameObject.SetActive(true);
                    RarityLabels[_rarityObjIndexDict[(Rarity)characterDetail.CharacterMasterDto.Rarity]].SetActive(true);
                }
            }
        }
    }

    public void GetNewFullCharacterSprites(QuestRewardItemDto[] normalItems, QuestRewardItemDto[] rareItems, QuestRewardItemDto[] luckItems)
    {
        // Replaces the whole cache. Loads start without being awaited, so a sprite can arrive
        // after StartAnimationAsync checks the cache; on such a miss that method loads it again.
        _newFullCharacterSpriteDict = new Dictionary<int, Sprite>();
        if (normalItems != null && normalItems.Any())
        {
            foreach (var item in normalItems)
            {
                // Only new characters get the effect, so only their sprites are loaded.
                if (!item.IsNew) continue;
                GetFullCharacterAssetBundle(item.ItemId);
            }
        }
        if (rareItems != null && rareItems.Any())
        {
            foreach (var item in rareItems)
            {
                if (!item.IsNew) continue;
                GetFullCharacterAssetBundle(item.ItemId);
            }
        }
        if (luckItems != null && luckItems.Any())
        {
            foreach (var item in luckItems)
            {
                if (!item.IsNew) continue;
                GetFullCharacterAssetBundle(item.ItemId);
            }
        }
    }

    /// <summary>
    /// キャラクターの全身画像を読み込み、読み込めたらキャッシュに入れる
    /// </summary>
    private void GetFullCharacterAssetBundle(int itemId)
    {
        AssetBundleStruct assetBundleStruct;
        CharacterAssetBundle.GetFullObservable(itemId, out assetBundleStruct)
            .Subscribe(sprite => { _newFullCharacterSpriteDict[itemId] = sprite; }, ex => { });
        _assetBundleStructs.Add(assetBundleStruct);
    }

    public void SetNewFullCharacterSprite(Image image, int itemId)
    {
        Sprite fullImageSprite;
        // A missing sprite hides the image rather than showing the previous character's art.
        if (_newFullCharacterSpriteDict.TryGetValue(itemId, out fullImageSprite))
        {
            image.SetCharacterFullImage(fullImageSprite);
        }
        else
        {
            image.enabled = false;
        }
    }

    public void ResultEffectEnd()
    {
        _isResultEffectEnd = true;
    }


    public void GetSEs()
    {
        // Routes every source through the animation SE mixer group.
        AudioSources.ForEach(x => x.outputAudioMixerGroup = SingletonMonoBehaviour<GlobalAudioMixer>.Instance.AnimationSeGroup);

        foreach (var animationSE in _animationSes)
        {
            // The source index is captured so each asynchronous callback writes its clip to the
            // right AudioSource.
            var x = animationSE.Value;
            AssetBundleStruct assetBundleStruct;
            SoundAssetBundleUtil.GetAnimationSeObservable(animationSE.Key, out assetBundleStruct)
                .Subscribe(audioClip => { AudioSources[x].clip = audioClip; });
            _assetBundleStructs.Add(assetBundleStruct);
        }
    }

    public void PlaySEItemFalling()
    {
        AudioSources[_animationSes[AnimationSE.ガチャアイテムが降りてくる]].Play();
    }
    public void PlaySEItemFallStop()
    {
        AudioSources[_animationSes[AnimationSE.ガチャアイテムが降りてきて静止後]].Play();
    }
    public void PlaySELast()
    {
        AudioSources[_animationSes[AnimationSE.最後にキラーン]].Play();
    }

    void OnDestroy()
    {
        // Unloads each distinct bundle path once, since the same character or sound may have been
        // loaded several times.
        foreach (var distinct in _assetBundleStructs.Distinct(x => x.AssetBundlePath))
        {
            AssetBundleManager.UnloadAssetBundle(distinct.AssetBundlePath);
        }
    }
}
