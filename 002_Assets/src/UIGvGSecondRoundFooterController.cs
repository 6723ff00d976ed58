/*
 * Drives the footer of the second-round screen. A situation board panel shows by default, and
 * while a character is selected a recovery panel or a turn-select panel takes its place. Start
 * records the board's resting Y and height, raises the board, and wires the buttons to
 * UIGvGSecondRoundManager. The manager in turn calls UpPanel and DownPanel to swap panels through
 * the shared slide coroutines. CurrentPanel carries which panel is up from UpPanel to DownPanel,
 * and the Change methods toggle, dim and relabel buttons.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

public class UIGvGSecondRoundFooterController : MonoBehaviour
{
    /// <summary>
    /// Despite the name this is a duration: elapsed time is divided by it, so the easing percentage
    /// reaches 1 after 0.1 seconds, e.g. 0.5 after 0.05 s.
    /// </summary>
    private const float TitleAnimationSpeed = 0.1f;
    public GameObject SituationBoardPanel;
    public GameObject TurnSelectPanel;
    public GameObject RecoveryPanel;
    public Button PlayerCloseButton;
    public Button PlayerRecoveryButton;
    public Text PlayerRecoveryText;
    public Button TargetCloseButton;
    public Button Target1TurnButton;
    public Button Target3TurnButton;
    public Button Target5TurnButton;

    /// <summary>
    /// Resting Y of SituationBoardPanel. Every panel, including TurnSelectPanel and RecoveryPanel,
    /// is raised to this same Y.
    /// </summary>
    private float _defaultPanelLocalPositionY;
    /// <summary>
    /// Height of SituationBoardPanel. Every panel is lowered by this amount, so the other panels
    /// are assumed to fit within it.
    /// </summary>
    private float _dropHeight;

    private CanvasGroup _playerRecoveryButtonCanvasGroup;
    private CanvasGroup _target1TurnButtonCanvasGroup;
    private CanvasGroup _target3TurnButtonCanvasGroup;
    private CanvasGroup _target5TurnButtonCanvasGroup;

    /// <summary>
    /// Confirmation text shown when the selected user is the local player: yellow nickname, a cost
    /// of 3 diamonds, and the current diamond count. The 3 must match the self cost in
    /// ChangeRecoveryText.
    /// </summary>
    private string ConfirmMessSelfRepair
    {
        get
        {
            // Reads SelectedUserGvGDto.NickName, so it is only used after the click handler has
            // checked that the selection is not null.
            return string.Join(Environment.NewLine, new[]
            {
                string.Format("<color=yellow>{0}</color>は全滅中です。",
                    SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.SelectedUserGvGDto.NickName),
                string.Format("ダイヤを<color=yellow> {0} 個</color>消費して", 3),
                "全回復しますか？",
                string.Empty,
                string.Format("（ダイヤ所持数：{0} 個）", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond)
            });
        }
    }

    /// <summary>
    /// Same layout as ConfirmMessSelfRepair, but for recovering another user, which costs 1
    /// diamond; this must match the other cost in ChangeRecoveryText.
    /// </summary>
    private string ConfirmMessOthersRepair
    {
        get
        {
            return string.Join(Environment.NewLine, new[]
            {
                string.Format("<color=yellow>{0}</color>は全滅中です。",
                    SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.SelectedUserGvGDto.NickName),
                string.Format("ダイヤを<color=yellow> {0} 個</color>消費して",
                    1),
                "全回復してあげますか？",
                string.Empty,
                string.Format("（ダイヤ所持数：{0} 個）", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond)
            });
        }
    }

    private void Start()
    {
        // Both measurements must be taken before any slide runs, because the coroutines compare
        // against them.
        _defaultPanelLocalPositionY = SituationBoardPanel.transform.localPosition.y;
        _dropHeight = SituationBoardPanel.GetComponent<RectTransform>().sizeDelta.y;

        // The board normally already sits at its resting Y, so the loop is skipped and the
        // coroutine just activates it and snaps it into place.
        StartCoroutine(UpFooterPanelCoroutine(SituationBoardPanel));

        PlayerCloseButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.OnClickClose();
        }, .5f);

        PlayerRecoveryButton.OnClickResistOverlapAction(() =>
        {
            var dto = SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.SelectedUserGvGDto;
            if (dto == null) return;

            // Comparing the selected Uid with the local Uid picks between the 3-diamond self text
            // and the 1-diamond text, along with the matching button label.
            var isMine = dto.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.Uid;
            NoticeManager.Instance.CreateNoticeShort(
                "回復確認",
                isMine ? ConfirmMessSelfRepair : ConfirmMessOthersRepair,
                isMine ? "回復する" : "回復させる",
                () =>
                {
                    // The manager checks the selection and team again before requesting the
                    // recovery.
                    SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.OnClickRecovery();
                },
                "キャンセル");
        }, 2f);

        TargetCloseButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.OnClickClose();
        }, .5f);

        Target1TurnButton.OnClickResistOverlapAction(() =>
        {
            // Each turn button passes a different GvGAttackTurnCountType; the manager shows its
            // integer value as the turn count in the confirmation.
            SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.OnClickBattleStart(GvGAttackTurnCountType.一ターン仕掛ける);
        }, 2f);

        Target3TurnButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.OnClickBattleStart(GvGAttackTurnCountType.三ターン仕掛ける);
        }, 2f);

        Target5TurnButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.OnClickBattleStart(GvGAttackTurnCountType.五ターン仕掛ける);
        }, 2f);
    }

    public void ChangeRecoveryText(bool isMine)
    {
        // Shows 3 diamonds for the local player and 1 for others, the same costs as the two
        // confirmation properties.
        PlayerRecoveryText.text = string.Format("回復して戦闘復帰させる{0}<color=white>ダイヤ消費：{1} 個</color>", Environment.NewLine, isMine ? 3 : 1);
    }
    public void ChangeRecoveryButton(bool isEnable)
    {
        // Disabled buttons are also dimmed to half alpha below, so the GameObject needs a
        // CanvasGroup.
        PlayerRecoveryButton.interactable = isEnable;

        // The CanvasGroup is looked up once on first use and cached.
        if (_playerRecoveryButtonCanvasGroup == null)
            _playerRecoveryButtonCanvasGroup = PlayerRecoveryButton.GetComponent<CanvasGroup>();
        _playerRecoveryButtonCanvasGroup.alpha = isEnable == false ? .5f : 1f;
    }

    public void ChangeTurnSelectButton(bool isEnable)
    {
        // A chained assignment gives all three turn buttons the same interactable value.
        Target3TurnButton.interactable = Target5TurnButton.interactable = Target1TurnButton.interactable = isEnable;

        if(_target1TurnButtonCanvasGroup == null)
            _target1TurnButtonCanvasGroup = Target1TurnButton.GetComponent<CanvasGroup>();
        if(_target3TurnButtonCanvasGroup == null)
            _target3TurnButtonCanvasGroup = Target3TurnButton.GetComponent<CanvasGroup>();
        if (_target5TurnButtonCanvasGroup == null)
            _target5TurnButtonCanvasGroup = Target5TurnButton.GetComponent<CanvasGroup>();

        // 0.5 alpha when disabled and 1 when enabled, the same as the recovery button.
        var alpha = isEnable == false ? .5f : 1f;
        _target1TurnButtonCanvasGroup.alpha = alpha;
        _target3TurnButtonCanvasGroup.alpha = alpha;
        _target5TurnButtonCanvasGroup.alpha = alpha;
    }

    /// <summary>
    /// Set by UpPanel and cleared after DownPanel finishes. DownPanel needs a prior UpPanel so that
    /// it has a panel to lower.
    /// </summary>
    private GameObject CurrentPanel { get; set; }
    public void UpPanel(bool isPlayer)
    {
        // isPlayer true shows RecoveryPanel; false shows TurnSelectPanel.
        CurrentPanel = isPlayer == false
            ? TurnSelectPanel
            : RecoveryPanel;

        // The board is lowered first and then the chosen panel is raised, in the order given.
        this.StartCoroutineContinue(new[]
        {
            DownFooterPanelCoroutine(SituationBoardPanel),
            UpFooterPanelCoroutine(CurrentPanel)
        });
    }

    public void DownPanel()
    {
        // Reverses UpPanel: it lowers the current panel, re-shows the character motion area that
        // OnClickCharacterMotion hid, then raises the board.
        this.StartCoroutineContinue(new[]
        {
            DownFooterPanelCoroutine(CurrentPanel),
            this.ConvertToCoroutine(() =>
            {
                SingletonMonoBehaviour<UIGvGSecondRoundManager>
                    .Instance
                    .MainController
                    .SetActiveCharacterMotionPanel(true);
            }),
            UpFooterPanelCoroutine(SituationBoardPanel)
        }, () =>
        {
            // Cleared only after the slide sequence, because DownFooterPanelCoroutine reads
            // CurrentPanel while it runs.
            CurrentPanel = null;
        });
    }

    private IEnumerator UpFooterPanelCoroutine(GameObject panel)
    {
        // The panel is activated before moving so that it is visible during the slide.
        panel.SetActive(true);
        var function = EasingFunctionFactory.Create(EaseType.Linear);
        var startTime = Time.time;

        // Runs until y reaches the resting Y. A panel already at or above it skips the loop and is
        // only snapped into place.
        while (panel.transform.localPosition.y < _defaultPanelLocalPositionY)
        {
            var percentage = (Time.time - startTime) / TitleAnimationSpeed;
            // The start argument is the panel's current y, read again each frame, and the target
            // is the resting Y.
            var currentValue = function.Calculate(panel.transform.localPosition.y, _defaultPanelLocalPositionY, percentage);
            panel.transform.localPosition = new Vector3(panel.transform.localPosition.x, currentValue);

            yield return null;
        }

        // The final snap removes any overshoot from the last frame's step.
        panel.transform.localPosition = new Vector3(panel.transform.localPosition.x, _defaultPanelLocalPositionY);
    }

    private IEnumerator DownFooterPanelCoroutine(GameObject panel)
    {
        var function = EasingFunctionFactory.Create(EaseType.Linear);
        var startTime = Time.time;

        // Slides from the resting Y down to resting Y minus _dropHeight. For example, with Y 0 and
        // height 120, the target is -120.
        while (panel.transform.localPosition.y > _defaultPanelLocalPositionY - _dropHeight)
        {
            var percentage = (Time.time - startTime) / TitleAnimationSpeed;
            // Unlike the upward slide, the start is the fixed resting Y, not the current position.
            var currentValue = function.Calculate(_defaultPanelLocalPositionY, _defaultPanelLocalPositionY - _dropHeight, percentage);
            panel.transform.localPosition = new Vector3(panel.transform.localPosition.x, currentValue);

            yield return null;
        }

        // After snapping to the lowered position, the panel is deactivated so that it stays hidden
        // until raised again.
        panel.transform.localPosition = new Vector3(panel.transform.localPosition.x, _defaultPanelLocalPositionY - _dropHeight);
        panel.SetActive(false);
    }
}
