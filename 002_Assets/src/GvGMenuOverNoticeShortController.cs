/*
 * Sets up the GvG menu notice for a GvG that is not running or one that is. It relabels the
 * sanctuary and war situation buttons and binds each button to UIGvGTopManager.OnGoMenuClick with
 * its menu controller and Close. Buttons that should not be used become non-interactable and are
 * faded to ClientConst.DisabledAlpha through a CanvasGroup added when missing. Both paths finish
 * in CreateComplete, which binds the quest ticket and boss buttons and shows the panel. Nothing
 * here sets interactable back to true or restores alpha, so a button disabled by one call stays
 * disabled in later calls on the same object.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GvGメニューお知らせショートコントローラー
/// </summary>
public class GvGMenuOverNoticeShortController : NoticeShortController
{
    public Button SanctuaryButton;
    public Text SanctuaryButtonText;
    public Button WarSituationButton;
    public Text WarSituationButtonText;
    public Button QuestTicketButton;
    public Button BossConfirmButton;

    /// <summary>
    /// 非開催時の表示
    /// </summary>
    public void CreateCloseGvG()
    {
        // Joining with a newline splits the label over two lines.
        SanctuaryButtonText.text = string.Join(System.Environment.NewLine, new[] { "聖域占有中の", "チーム" });
        WarSituationButtonText.text = "前回の戦績";
        WarSituationButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<UIGvGTopManager>.Instance.OnGoMenuClick(SingletonMonoBehaviour<UIGvGTopManager>.Instance.MenuWarSituationController, Close));
        SanctuaryButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<UIGvGTopManager>.Instance.OnGoMenuClick(SingletonMonoBehaviour<UIGvGTopManager>.Instance.MenuSanctuarySituationController, Close));

        // With no previous team result the previous record button is disabled.
        if (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.PreviousTeamGvGDto == null)
        {
            WarSituationButton.interactable = false;
            // GetOrAddComponent reuses an existing CanvasGroup, so repeated calls do not stack
            // groups.
            WarSituationButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = ClientConst.DisabledAlpha;
        }

        // The sanctuary button is disabled when the previous GvG status is 本戦集計完了, or when team
        // info is null or empty; the null check comes before Any so an empty list never throws.
        if (// 最終報酬受取済み以外の時
            (SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.PreviousGvGMasterDto != null && SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.PreviousGvGMasterDto.Status == GvGStatus.本戦集計完了) ||
            // 未参加チームの時
            SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGTeamInfoDtos == null ||
            !SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGTeamInfoDtos.Any())
        {
            SanctuaryButton.interactable = false;
            SanctuaryButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = ClientConst.DisabledAlpha;
        }

        CreateComplete();
    }

    /// <summary>
    /// 開催時の表示
    /// </summary>
    public void CreateOpenGvG()
    {
        SanctuaryButtonText.text = "各聖域の戦況";
        WarSituationButtonText.text = "現在の戦況";
        WarSituationButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<UIGvGTopManager>.Instance.OnGoMenuClick(SingletonMonoBehaviour<UIGvGTopManager>.Instance.MenuWarSituationController, Close));
        SanctuaryButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<UIGvGTopManager>.Instance.OnGoMenuClick(SingletonMonoBehaviour<UIGvGTopManager>.Instance.MenuSanctuarySituationController, Close));

        // While GvG is running, current situation is disabled for a user not joined in this GvG;
        // the sanctuary button stays usable.
        if (SingletonMonoBehaviour<UIGvGTopManager>.Instance.IsJoinCurrentGvG == false)
        {
            WarSituationButton.interactable = false;
            WarSituationButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = ClientConst.DisabledAlpha;
        }

        CreateComplete();
    }

    /// <summary>
    /// 共通の表示
    /// </summary>
    private void CreateComplete()
    {
        // Quest ticket and boss buttons are bound the same way in both layouts, each passing Close
        // along with its menu controller.
        QuestTicketButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<UIGvGTopManager>.Instance.OnGoMenuClick(SingletonMonoBehaviour<UIGvGTopManager>.Instance.MenuQuestTicketController, Close));
        BossConfirmButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<UIGvGTopManager>.Instance.OnGoMenuClick(SingletonMonoBehaviour<UIGvGTopManager>.Instance.MenuBossConfirmController, Close));

        // Shown only after every button is labelled, bound and enabled or disabled.
        Show();
    }
}
