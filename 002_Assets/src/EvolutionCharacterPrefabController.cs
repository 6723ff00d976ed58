/*
 * Fills one character card on the evolution screen with a portrait loaded from an asset bundle,
 * level, HP, cost, attack and defense text, and a row of rank stars. SetBeforeCharacter shows an
 * owned character's current figures. SetAfterCharacter shows the evolved form's master data at
 * level 1 with minimum stats. Both methods use the same loading-indicator switch, retry policy and
 * star rebuild. Each load overwrites _assetBundleStruct, so OnDestroy unloads only the bundle from
 * the most recent call.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Character;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EvolutionCharacterPrefabController : MonoBehaviour
{
    public GameObject LoadingImageSetterParent;
    public Image CharacterImage;
    public Text LevelText;
    public Text HpText;
    public Text CostText;
    public Text AttackText;
    public Text DefenseText;
    public GameObject RankStarParent;
    public GameObject RankStarPrefab;

    /// <summary>
    /// Filled through the out parameter of each GetFullObservable call; OnDestroy reads its path to
    /// unload the bundle.
    /// </summary>
    AssetBundleStruct _assetBundleStruct;

    public void SetBeforeCharacter(UserEquipCharacterDto equipCharacter)
    {
        // The portrait is hidden and the loading indicator shown until a sprite arrives; the
        // success handler reverses both.
        CharacterImage.enabled = false;
        LoadingImageSetterParent.SetActive(true);
        // Retries up to 3 times, 2 seconds apart. A final error is swallowed, so the loading
        // indicator stays visible. AddTo disposes the subscription when this game object is
        // destroyed.
        CharacterAssetBundle.GetFullObservable(equipCharacter.CharacterMasterDto.Id, out _assetBundleStruct)
            .OnErrorRetry<Sprite, Exception>(ex =>
            {
            }, 3, TimeSpan.FromSeconds(2))
            .Subscribe(x =>
            {
                LoadingImageSetterParent.SetActive(false);
                CharacterImage.sprite = x;
                CharacterImage.enabled = true;
            }, ex =>
            {
            })
            .AddTo(gameObject);

        // At or above the cap the text is a yellow MAX; otherwise, for example, level 12 of 40
        // gives "12 / 40" with the current level in white.
        LevelText.text = equipCharacter.Level >= equipCharacter.MaxLevel ? "<color=yellow>MAX</color>" : string.Format("<color=white>{0}</color> / {1}", equipCharacter.Level, equipCharacter.MaxLevel);
        HpText.text = equipCharacter.HitPoint.ToString();
        CostText.text = equipCharacter.CharacterMasterDto.Cost.ToString();
        AttackText.text = equipCharacter.AttackPower.ToString();
        DefenseText.text = equipCharacter.Defense.ToString();

        // Old stars are destroyed before new ones are added, so repeated calls do not pile up
        // stars.
        var characters = RankStarParent.GetChildren(false);

        foreach (var chara in characters)
        {
            Destroy(chara);
        }

        // One star per rarity point; rarity 4 gives stars named "0" to "3". With SetParent's
        // second argument false, each star keeps its local layout under the parent.
        for (int i = 0; i < equipCharacter.CharacterMasterDto.Rarity; i++)
        {
            var instanceObject = (GameObject)Instantiate(RankStarPrefab, RankStarParent.transform.localPosition, Quaternion.identity);
            instanceObject.name = i.ToString();
            instanceObject.transform.SetParent(RankStarParent.transform, false);
        }
    }

    public void SetAfterCharacter(CharacterMasterDto character)
    {
        // The evolved form starts fresh, so its card shows the master's minimum stats rather than
        // any owned values.
        HpText.text = character.MinHp.ToString();
        CostText.text = character.Cost.ToString();
        AttackText.text = character.MinAttack.ToString();
        DefenseText.text = character.MinDefense.ToString();

        CharacterImage.enabled = false;
        LoadingImageSetterParent.SetActive(true);
        CharacterAssetBundle.GetFullObservable(character.Id, out _assetBundleStruct)
            .OnErrorRetry<Sprite, Exception>(ex =>
            {
            }, 3, TimeSpan.FromSeconds(2))
            .Subscribe(x =>
            {
                LoadingImageSetterParent.SetActive(false);
                CharacterImage.sprite = x;
                CharacterImage.enabled = true;
            }, ex =>
            {
            })
            .AddTo(gameObject);

        // Level is always shown as 1, with the maximum taken from the rarity.
        LevelText.text = string.Format("<color=white>1</color> / {0}", Burst.Shared.Dto.Common.CharacterStatusManager.GetMaxLevel(character.Rarity));

        var characters = RankStarParent.GetChildren(false);

        foreach (var chara in characters)
        {
            Destroy(chara);
        }

        for (int i = 0; i < character.Rarity; i++)
        {
            var instanceObject = (GameObject)Instantiate(RankStarPrefab, RankStarParent.transform.localPosition, Quaternion.identity);
            instanceObject.name = i.ToString();
            instanceObject.transform.SetParent(RankStarParent.transform, false);
        }
    }

    void OnDestroy()
    {
        // Unloads only the bundle recorded by the latest load.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
