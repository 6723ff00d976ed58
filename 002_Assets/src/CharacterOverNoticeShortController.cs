/*
 * Shows the notice raised when the user holds more characters than allowed, and offers three ways
 * out. One button loads the party fusion scene, one loads the sell scene, and one hides the notice
 * and starts a box extension. The extension goes through an ExtendBoxController that Start adds to
 * this object.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine;

/// <summary>  
/// All Prefab Character Over Notice Short Controller.  
/// </summary>  
public class CharacterOverNoticeShortController : NoticeShortController
{
    #region Private Field

    /// <summary>
    /// Extend Box コントローラ.
    /// </summary>
    private ExtendBoxController _extendBoxController;

    #endregion

    #region Unity Method

    // Use this for initialization
    void Start()
    {
        _extendBoxController = gameObject.AddComponent<ExtendBoxController>();
    }

    #endregion

    #region Public Method

    /// <summary>  
    /// 作成.  
    /// </summary>  
    public void Create()
    {
        // メッセージ  
        if (!SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
        {
            // During the tutorial the parent canvas group is not shown here, though Show is still
            // called at the end.
            ParentCanvasGroup.Show();
        }

        TitleText.text = "所持上限オーバー";
        // Lines are joined with newlines and include an empty entry. For example, with 105 held
        // and a limit of 100, the text is the warning line, a blank line, then 所持数
        // <color=yellow>105</color>/100.
        DetailText.text = string.Join(
            Environment.NewLine,
            new[]
            {
                "キャラクター所持上限を超えています。",
                string.Empty,
                string.Format("所持数 <color=yellow>{0}</color>/{1}", SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacterCount, SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxCharacterCount)
            });

        // OK  
        OkButton.gameObject.SetActive(true);
        OKButtonText.text = "強化";
        OkButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyFusionScene", 0f, null);
        }, 2f);

        // Cancel  
        CancelButton.gameObject.SetActive(true);
        CancelButtonText.text = "売却";
        CancelButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartySellScene", 0f, null);
        }, 2f);

        // Other  
        OtherButton.gameObject.SetActive(true);
        OtherButtonText.text = "BOX拡張";
        OtherButton.OnClickResistOverlapAction(() =>
        {
            Hide(() =>
            {
                // ダイヤ持ってるか事前チェック  
                if (!_extendBoxController.CheckDiamond())
                {
                    return;
                }

                _extendBoxController.ConfirmExtendBox();
            });
        }, 2f);

        Show();
    }

    #endregion
}
