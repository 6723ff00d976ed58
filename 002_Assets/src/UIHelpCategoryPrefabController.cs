/*
 * Fills one help category entry: Set stores the HelpDto and shows its name. It tints the text and
 * question icon yellow when Category is 1, white otherwise, and wires the button to open the
 * sub-category list with that entry's details.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Help;
using UnityEngine;
using UnityEngine.UI;

public class UIHelpCategoryPrefabController : MonoBehaviour
{
    public Button Button;
    public Text CategoryText;
    public Image QuestionImage;
    private HelpDto _helpDto;

    public void Set(HelpDto data)
    {
        this._helpDto = data;
        CategoryText.text = _helpDto.Name;
        Color color = _helpDto.Category == 1 ? (Color)ClientConst.CommonYellowColor32 : Color.white;
        this.QuestionImage.color = CategoryText.color = color;

        Button.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIHelpManager>.Instance.ShowSubCategory(this._helpDto.Name, this._helpDto.HelpDetails);
        });
    }

}
