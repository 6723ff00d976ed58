/*
 * Lights a badge on each global menu button whenever any of that menu's sub-menu balloons is
 * showing. An every-frame subscription reads the activeSelf flag of each balloon group and stores
 * the result in one public property per menu. It also writes that result to the Badge bool of the
 * matching button's Animator. The subscription is tied to this component's lifetime through AddTo.
 * Properties are refreshed even when an animator is missing or inactive, so other code can still
 * read them.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
///  グローバルメニューのバッジ制御クラス
/// </summary>
[DisallowMultipleComponent]
public class GlobalMenuButtonBadgeController : SingletonMonoBehaviour<GlobalMenuButtonBadgeController>
{
    #region Badge button side

    /// <summary>
    /// Bool parameter that each menu button's Animator needs for the badge to show.
    /// </summary>
    const string BadgeParameterName = "Badge";

    [SerializeField]
    private Animator FriendMenuButtonAnimator;

    [SerializeField]
    private Animator TeamMenuButtonAnimator;

    [SerializeField]
    private Animator ShopMenuButtonAnimator;

    [SerializeField]
    private Animator PartyMenuButtonAnimator;

    #endregion

    #region Balloon side

    [SerializeField]
    private GameObject PartyFusionSubMenuBalloon;

    [SerializeField]
    private GameObject PartyPlusSubMenuBalloon;

    [SerializeField]
    private GameObject ShopLimitedSubMenuBalloon;

    [SerializeField]
    private GameObject TalkSubMenuBalloon;

    [SerializeField]
    private GameObject FriendListSubMenuBalloon;

    [SerializeField]
    private GameObject TeamTimelineSubMenuBalloon;

    #endregion

    /// <summary>
    /// False until the first frame's update has run, then recomputed on every frame.
    /// </summary>
    public bool PartyMenuBadge { get; private set; }
    public bool FriendMenuBadge { get; private set; }
    public bool TeamMenuBadge { get; private set; }
    public bool ShopMenuBadge { get; private set; }

    void Start()
    {
        // Polling each frame rather than reacting to balloon changes means a badge follows its
        // balloons within one frame.
        Observable.EveryUpdate()
            .Subscribe(_ =>
            {
                /***********
                パーティメニュー吹き出しグループのアクティブ状態監視
                ************/
                PartyMenuBadge = new bool[] { PartyFusionSubMenuBalloon.activeSelf, PartyPlusSubMenuBalloon.activeSelf }
                    .Any(x => x);

                // activeSelf reads each balloon's own flag, so one switched on under an inactive
                // parent still counts; fusion off and plus on gives true.
                if (PartyMenuButtonAnimator != null && PartyMenuButtonAnimator.isActiveAndEnabled)
                {
                    PartyMenuButtonAnimator.SetBool(BadgeParameterName, PartyMenuBadge);
                }

                /***********
                ショップメニュー吹き出しグループのアクティブ状態監視
                ************/
                ShopMenuBadge = new bool[] { ShopLimitedSubMenuBalloon.activeSelf }.Any(x => x);

                // Animators that are unassigned, disabled or on an inactive object are skipped,
                // but the property above is still updated.
                if (ShopMenuButtonAnimator != null && ShopMenuButtonAnimator.isActiveAndEnabled)
                {
                    ShopMenuButtonAnimator.SetBool(BadgeParameterName, ShopMenuBadge);
                }

                /***********
                フレンドメニュー吹き出しグループのアクティブ状態監視
                ************/
                FriendMenuBadge = new bool[]
                {
                    TalkSubMenuBalloon.activeSelf,
                    FriendListSubMenuBalloon.activeSelf,
                }.Any(x => x);

                // The talk and friend-list balloons both feed the friend badge, and either one
                // alone is enough.
                if (FriendMenuButtonAnimator != null && FriendMenuButtonAnimator.isActiveAndEnabled)
                {
                    FriendMenuButtonAnimator.SetBool(BadgeParameterName, FriendMenuBadge);
                }

                /***********
                チームメニュー吹き出しグループのアクティブ状態監視
                ************/
                TeamMenuBadge = new bool[]
                {
                    TeamTimelineSubMenuBalloon.activeSelf,
                }.Any(x => x);

                // With a single balloon, the team badge simply follows that balloon, as the shop
                // badge does.
                if (TeamMenuButtonAnimator != null && TeamMenuButtonAnimator.isActiveAndEnabled)
                {
                    TeamMenuButtonAnimator.SetBool(BadgeParameterName, TeamMenuBadge);
                }
            })
            .AddTo(this);
    }
}
