/*
 * Fills one collection cell with the character number and, for items the player owns, with a
 * character icon. Clicking an owned cell asks the parent controller for that character's details.
 * A cell that is not owned keeps only its label.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Profile;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;

public class UICollectIconPrefabController : MonoBehaviour
{
    #region Unity inspector

    public Text DescLabel;
    public Button Button;
    public GameObject CharacterIconPanel;
    public GameObject CharacterIconPrefab;

    #endregion
    
    private CollectionItemDto _item;
    private UICollectionController _parentController;
    
    public void Set(CollectionItemDto item, UICollectionController parentController)
    {
        _item = item;
        _parentController = parentController;

        // The format "000" pads to at least three digits, so CharacterId 7 shows "No.007" and 1234
        // shows "No.1234".
        DescLabel.text = string.Format("No.{0:000}", _item.CharacterId);

        // For an item that is not owned, the button keeps its prefab state and no icon is created.
        if (!_item.IsGot) return;
        
        Button.enabled = true;
        Button.OnClickResistOverlapAction(() => _parentController.RequestDetail(_item.CharacterId));
        
        var characterIcon = Instantiate(CharacterIconPrefab);
        characterIcon.transform.SetParent(CharacterIconPanel.transform, false);
        characterIcon.transform.SetSiblingIndex(_item.CharacterId);
        characterIcon.GetComponent<CharacterIconController>().Set(_item.CharacterId, false, null, null, -1, false);
    }
}
