/*
 * Builds the sort dialog's two buttons and shows it. Pressing either button stores a character
 * sort order in GlobalObject and then refreshes whichever party or trade screen is open. The OK
 * and Cancel actions differ only in which GlobalObject sort method they call. ResetDisplay picks
 * the screen to refresh by probing scene singletons in a fixed order.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine.Events;
using UnityEngine.UI;

public class CharacterIconSortLongController : NoticeLongController
{
    #region Public Method

    /// <summary>
    /// 作成.
    /// </summary>
    public void Create()
    {
        // チェックボタン  
        IsShowOKButton = true;
        OKButton.enabled = false;
        OKButton.gameObject.SetActive(true);
        OKButtonAction = () =>
        {
            // キャラクター所持数ソート内容保持  
            SingletonMonoBehaviour<GlobalObject>.Instance.SortOrderByDecendingUserEquipCharacters();

            // ソート内容開放  
            ResetDisplay();
        };

        // x 
        IsShowCancelButton = true;
        CancelButton.enabled = false;
        CancelButton.gameObject.SetActive(true);
        CancelButtonAction = () =>
        {
            // キャラクター所持数ソート内容保持  
            SingletonMonoBehaviour<GlobalObject>.Instance.SortOrderByUserEquipCharacters();

            // ソート内容開放  
            ResetDisplay();
        };

        Show();
    }

    #endregion

    #region Private Method

    /// <summary>
    /// 表示をリセット.
    /// </summary>
    private static void ResetDisplay()
    {
        // パーティ編成  
        if (SingletonMonoBehaviour<UIPartyFusionManager>.Instance)
        {
            // The checks run in this order and stop at the first manager whose Instance is
            // non-null, so only one screen is refreshed. A destroyed Unity object also tests false
            // here. If no check matches, nothing is refreshed.
            SingletonMonoBehaviour<UIPartyFusionManager>.Instance.ResetDisplay(true);
        }
        // パーティ強化  
        else if (SingletonMonoBehaviour<UIPartyPlusManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartyPlusManager>.Instance.ResetDisplay(true);
        }
        // パーティ進化再誕  
        else if (SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance.ResetDisplay(true);
        }
        // パーティメンバー変更  
        else if (SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.ResetDisplay(true);
        }
        // キャラクター一覧  
        else if (SingletonMonoBehaviour<UIPartyCharacterListManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartyCharacterListManager>.Instance.ResetDisplay(true);
        }
        // キャラクター売却  
        else if (SingletonMonoBehaviour<UIPartySellManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartySellManager>.Instance.ResetDisplay(true);
        }
        // トレード  
        else if (SingletonMonoBehaviour<UITradeManager>.Instance)
        {
            // The trade screen is refreshed through its character controller rather than through
            // the manager itself.
            SingletonMonoBehaviour<UITradeManager>.Instance.UITradeCharacterController.ResetDisplay(true);
        }
        // タイムライン投稿  
        else if (FindObjectOfType<TimelinePostPanelController>())
        {
            // The timeline panel is not a scene singleton, so it is found by a scene search. This
            // FindObjectOfType repeats the search already made in the condition.
            TimelinePostPanelController timelinePostPanelController = FindObjectOfType<TimelinePostPanelController>();
            timelinePostPanelController.ResetDisplay(true);
        }
    }

    #endregion
}
