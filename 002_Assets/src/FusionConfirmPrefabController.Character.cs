/*
 * Builds the character part of the fusion confirm screen. Start creates the name display, then
 * creates a character icon and a plus-item icon under MaterialGroup for each of MaterialCount
 * slots, and runs OnUpdate every frame. SetCharacter reads the base character chosen in
 * CharacterIconManager. It fills the name display, colours the two backgrounds by element and
 * loads the full character image into _assetBundleStruct. SetCharacter relies on the name
 * controller that Start creates.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using UniRx;
using UnityEngine;

public partial class FusionConfirmPrefabController
{
    void Start()
    {
        var characterName = Instantiate(CharacterNamePrefab);
        characterName.transform.SetParent(CharacterNameParent, false);
        _characterNameController = characterName.GetComponent<CharacterNameController>();

        // Both kinds of material slot are made; the one not in use stays empty.
        for (var i = 0; i < MaterialCount; i++)
        {
            var icon = Instantiate(CharacterIconPrefab);
            icon.transform.SetParent(MaterialGroup.transform, false);
            _characterIconControllers.Add(icon.GetComponent<CharacterIconController>());

            var item = Instantiate(PartyPlusItemIconPrefab);
            item.transform.SetParent(MaterialGroup.transform, false);
            _plusItemIconPrefabControllers.Add(item.GetComponent<PlusItemIconPrefabController>());
        }

        // OnUpdate runs once per frame until this object is destroyed, because AddTo ties the
        // subscription to it.
        Observable.EveryUpdate().Select(_ => Unit.Default).Subscribe(OnUpdate).AddTo(this);
    }

    /// <summary>
    /// Shows the base character; false when none is chosen.
    /// </summary>
    bool SetCharacter()
    {
        var baseCharacter = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value;
        if (baseCharacter == null)
        {
            return false;
        }

        var master = baseCharacter.CharacterMasterDto;
        _characterNameController.Set(master.Id, master.Name, master.Rarity, baseCharacter.PlusLuck, baseCharacter.CharacterStatusType);

        // An element with no colour entry keeps the previous colours, but both background images
        // are still turned on.
        if (ClientConst.ElementBackgroundColorways.TryGetValue(master.Element, out var color))
        {
            BackgroundDot.color = color.Item1;
            Background.color = color.Item2;
        }
        BackgroundDot.enabled = Background.enabled = true;

        // Load errors are swallowed, so a failed load leaves the character image as it was. True
        // is returned before the image arrives.
        CharacterAssetBundle.GetFullObservable(master.Id, out _assetBundleStruct)
            .Subscribe(x =>
            {
                SetCharacterImage(x);
                CharacterImage.enabled = true;
            }, ex => { })
            .AddTo(this);
        return true;
    }
}
