/*
 * Fills the fusion confirmation view for either character fusion or plus-item feeding. Both
 * setters first run Init, which hides the character image and backgrounds, waits for the name
 * controller and blanks any icons already created. Each setter then waits until its icon list
 * holds MaterialCount entries and calls SetCharacter, stopping if that returns false. Finally it
 * labels the materials and fills the slots in order. OnUpdate spins the two background layers in
 * opposite directions, and OnDestroy unloads the bundle recorded in _assetBundleStruct.
 */
using System.Collections.Generic;
using UnityEngine;
using Burst.Shared.Dto.Character;
using UnityEngine.UI;
using System.Collections;
using Assets.Scripts.Core.Character;
using Assets.Scripts.Core;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Assets.Scripts.AssetBundles;
using UniRx;

public partial class FusionConfirmPrefabController : MonoBehaviour
{
    /// <summary>
    /// Number of material slots; both setters wait for exactly this many icon controllers.
    /// </summary>
    const int MaterialCount = 5;

    /// <summary>
    /// Degrees of rotation per OnUpdate call.
    /// </summary>
    const float RotateSpeed = .5f;

    public Transform CharacterNameParent;
    public GameObject CharacterNamePrefab;
    public Image CharacterImage;
    public GameObject MaterialGroup;
    public GameObject CharacterIconPrefab;
    public GameObject PartyPlusItemIconPrefab;
    public Text MaterialLabel;
    public Image Background, BackgroundDot;
    public Transform Background01, Background02;

    CharacterNameController _characterNameController;
    AssetBundleStruct _assetBundleStruct;

    readonly List<CharacterIconController> _characterIconControllers = new List<CharacterIconController>();
    readonly List<PlusItemIconPrefabController> _plusItemIconPrefabControllers
        = new List<PlusItemIconPrefabController>();

    /// <summary>
    /// 合成する
    /// </summary>
    public IEnumerator SetFusion()
    {
        yield return StartCoroutine(Init());

        // Waits until all five character icon controllers exist.
        while (_characterIconControllers.Count != MaterialCount)
        {
            yield return null;
        }

        // When SetCharacter returns false, the label and slots stay as Init left them.
        if (!SetCharacter())
        {
            yield break;
        }

        MaterialLabel.text = "▼　素材にするキャラクター　▼";

        var index = 0;

        // Slots fill from index 0 in selection order. More than MaterialCount selections would
        // make the list indexer throw ArgumentOutOfRangeException.
        foreach (var character in SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters)
        {
            _characterIconControllers[index].Set(character, false);

            index++;
        }
    }

    /// <summary>
    /// +餌をセットする
    /// </summary>
    public IEnumerator SetPlusItem()
    {
        yield return StartCoroutine(Init());

        while (_plusItemIconPrefabControllers.Count != MaterialCount)
        {
            yield return null;
        }

        if (!SetCharacter())
        {
            yield break;
        }

        MaterialLabel.text = "▼　素材にするアイテム　▼";

        var index = 0;

        // Counts duplicates: selections A, A, B become (A, 2) and (B, 1), which take two slots.
        var grouped = SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.SelectedPlusItems
            .Select(x => new { x.UserEquipPlusItem, Count = 1 })
            .GroupBy(x => x.UserEquipPlusItem)
            .Select(x => new { x.Key, Count = x.Count() })
            .ToArray();

        foreach (var x in grouped)
        {
            _plusItemIconPrefabControllers[index].SetSelected(x.Key, x.Count);
            index++;
        }
    }

    IEnumerator Init()
    {
        CharacterImage.enabled = BackgroundDot.enabled = Background.enabled = false;

        // After the name controller exists, the icon lists are blanked only if they are already
        // full, so a run before the icons exist skips that step.
        while (_characterNameController == null)
        {
            yield return null;
        }

        // 初期化が完了してたら
        if (_characterIconControllers.Count == MaterialCount)
        {
            // アイコンを透明化
            _characterIconControllers.ForEach(x => x.Set(null, false));
        }

        // 初期化が完了してたら
        if (_plusItemIconPrefabControllers.Count == MaterialCount)
        {
            // メニューを透明化
            _plusItemIconPrefabControllers.ForEach(x => x.Set(null, false));
        }
    }

    void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }

    void OnUpdate(Unit _)
    {
        // Vector3.back and Vector3.forward turn the layers opposite ways about z. Speed is per
        // call, so at 60 calls per second each layer turns 30 degrees per second.
        Background01.Rotate(Vector3.back * RotateSpeed);
        Background02.Rotate(Vector3.forward * RotateSpeed);
    }

    void SetCharacterImage(Sprite x)
    {
        CharacterImage.SetCharacterFullImage(x);
    }
}
