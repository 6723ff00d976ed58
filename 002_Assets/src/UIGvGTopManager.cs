/*
 * Drives the GvG top screen. Start plays BGM.聖戦ホームテーマ and asks ApiController to load, and TopDto,
 * IsOpenGvG and IsJoinCurrentGvG read the DTO that controller holds. Every panel change runs the
 * GlobalNavigatorController.SwitchPanel coroutine with the objects to hide, the objects to show,
 * and the incoming panel's title, subtitle and back action. Coroutines are started on this
 * manager, so they depend on its lifetime and not on the panels'.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using UnityEngine;

public class UIGvGTopManager : SingletonMonoBehaviour<UIGvGTopManager>
{
    public UIGvGTopController TopController;
    public UIGvGSanctuarySelectController SanctuarySelectController;
    public UIGvGMenuWarSituationController MenuWarSituationController;
    public UIGvGMenuSanctuarySituationController MenuSanctuarySituationController;
    public UIGvGMenuQuestTicketController MenuQuestTicketController;
    public UIGvGMenuBossConfirmController MenuBossConfirmController;
    public UIGvGFirstRoundRankingController FirstRoundRankingController;
    public UIGvGSecondRoundRankingController SecondRoundRankingController;
    public UIGvGFinalRankingController FinalRankingController;

    public GvGTopApiController ApiController;

    /// <summary>
    /// Set to false to keep OnDestroy from switching to BGM.ホームテーマ.
    /// </summary>
    public bool IsChangeBgmWhenDestroy = true;
    /// <summary>
    /// Fixed list of six sanctuary types. GvGSanctuaryType.なし, which IsJoinCurrentGvG treats as not
    /// joined, is not in it.
    /// </summary>
    public static readonly GvGSanctuaryType[] DisplayTypes = new[]
                                                            {
                                                                GvGSanctuaryType.光の聖域,
                                                                GvGSanctuaryType.闇の聖域,
                                                                GvGSanctuaryType.木の聖域,
                                                                GvGSanctuaryType.水の聖域,
                                                                GvGSanctuaryType.火の聖域,
                                                                GvGSanctuaryType.無の聖域
                                                            };
    public Burst.Shared.Dto.GvG.GvGTopDto TopDto
    {
        get { return this.ApiController.GvGTopDto; }
    }

    /// <summary>
    /// True only when the loaded DTO carries a GvGMasterDto. TopDto is read without a null check,
    /// so the API data must already be loaded.
    /// </summary>
    public bool IsOpenGvG
    {
        get { return this.TopDto.GvGMasterDto != null; }
    }

    /// <summary>
    /// Has three states: null when no GvG is open, false when the team's SanctuaryType is なし, and
    /// true for any other sanctuary. The open check runs first, so TeamGvGDto is never read when
    /// GvGMasterDto is null.
    /// </summary>
    public bool? IsJoinCurrentGvG
    {
        get
        {
            if (!this.IsOpenGvG)
                return null;

            return this.TopDto.TeamGvGDto.SanctuaryType != GvGSanctuaryType.なし;
        }
    }

    void Start()
    {
        BgmController.Play(BGM.聖戦ホームテーマ);

        this.ApiController.OnLoad();
    }

    /// <summary>
    /// Activates the top panel before its SetTopData coroutine starts, then starts the scene's show
    /// transition alongside it.
    /// </summary>
    public void OnShowTop()
    {
        TopController.gameObject.SetActive(true);
        StartCoroutine(TopController.SetTopData());
        StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
    }

    /// <summary>
    /// Hides the caller's panel and shows its NextController, using that controller's own title,
    /// subtitle and back action. OnGoBackPanel does the same with PreviousController, but ends
    /// loading first.
    /// </summary>
    public void OnGoNextPanel(UIAbstractGvGTopController selfController)
    {
        StartCoroutine(
            GlobalNavigatorController.Instance.SwitchPanel(
                new[]
                {
                    selfController.gameObject
                },
                new[]
                {
                    selfController.NextController.gameObject
                },
                selfController.NextController.Title,
                selfController.NextController.SubTitle,
                selfController.NextController.BackButtonAction));
    }

    public void OnGoBackPanel(UIAbstractGvGTopController selfController)
    {
        GlobalNavigatorController.Instance.EndLoading();
        StartCoroutine(
            GlobalNavigatorController.Instance.SwitchPanel(
                new[]
                {
                    selfController.gameObject
                },
                new[]
                {
                    selfController.PreviousController.gameObject
                },
                selfController.PreviousController.Title,
                selfController.PreviousController.SubTitle,
                selfController.PreviousController.BackButtonAction));
    }

    /// <summary>
    /// Hides the panel's CanvasGroup, then passes an empty outgoing list so that SwitchPanel only
    /// brings the same panel back. SetTopData starts in onBeforeFadeIn, so the data is refreshed
    /// before the panel fades in.
    /// </summary>
    public void ReCreateTop(UIGvGTopController controller)
    {
        var canvasGroup = controller.GetComponent<CanvasGroup>();
        canvasGroup.Hide();

        StartCoroutine(
            GlobalNavigatorController.Instance.SwitchPanel(
                new GameObject[]
                {
                },
                new[]
                {
                    controller.gameObject
                },
                controller.Title,
                controller.SubTitle,
                controller.BackButtonAction,
                onBeforeFadeIn: () =>
                                    {
                                        this.StartCoroutine(controller.SetTopData());
                                    }));
    }

    /// <summary>
    /// Always leaves from TopController, whichever panel calls, and hands startAction to
    /// SwitchPanel after the back action.
    /// </summary>
    public void OnGoMenuClick(UIAbstractGvGTopController controller, UnityEngine.Events.UnityAction startAction)
    {
        this.StartCoroutine(
            GlobalNavigatorController.Instance.SwitchPanel(
                new[]
                {
                    this.TopController.gameObject
                },
                new[]
                {
                    controller.gameObject
                },
                controller.Title,
                controller.SubTitle,
                controller.BackButtonAction,
                startAction));
    }

    /// <summary>
    /// Always leaves from MenuSanctuarySituationController and uses the target's BeforeFadeInAction
    /// as the fade-in callback.
    /// </summary>
    public void OnGoRanking(UIAbstractGvGTopController controller)
    {
        this.StartCoroutine(
            GlobalNavigatorController.Instance.SwitchPanel(
                new[]
                {
                    this.MenuSanctuarySituationController.gameObject
                },
                new[]
                {
                    controller.gameObject
                },
                controller.Title,
                controller.SubTitle,
                controller.BackButtonAction,
                onBeforeFadeIn: controller.BeforeFadeInAction));
    }

    private void OnDestroy()
    {
        try
        {
            // The Instance test skips playback when no BgmController exists. Any exception from
            // playback is discarded, so destruction still finishes.
            if (this.IsChangeBgmWhenDestroy && SingletonMonoBehaviour<BgmController>.Instance)
            {
                BgmController.Play(BGM.ホームテーマ);
            }
        }
        catch (Exception)
        {
        }
    }

}
