/*
 * Switches the status panel between the enemy list in target mode and the party list in status
 * mode each time it is enabled, initializes every slot button, and restores or picks the
 * selection. SetStatusViewCursor records the chosen position for the current mode, updates the
 * shared status view and moves the cursors. OnDisable resets the view.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using System.Linq;
using UnityEngine;

public class UIStateSelectController : MonoBehaviour
{
    /// <summary>
    /// 表示を入れ替えるパネル(CanvasGroup)
    /// </summary>
    public CanvasGroup EnemyCanvasGroup;

    /// <summary>
    /// 表示を入れ替えるパネル(CanvasGroup)
    /// </summary>
    public CanvasGroup PartyCanvasGroup;

    /// <summary>
    /// ステータスビュー 参照
    /// </summary>
    public UIStateViewController StateViewController;

    /// <summary>
    /// ステータスビューのキャラ選択 カーソルは複数使用する為配列
    /// </summary>
    public UIStateButtonController[] StateButtonControllers;

    /// <summary>
    /// Remembered selection for each mode; OnEnable treats the default value as meaning nothing has
    /// been selected yet.
    /// </summary>
    public DeckPosition PlayerPosition { get; set; }

    public DeckPosition EnemyPosition { get; set; }

    private void OnEnable()
    {
        var isPlayer = false;

        if (SingletonMonoBehaviour<UIRootManager>.Instance.IsTargetMode)
        {
            PartyCanvasGroup.alpha = 0f;
            PartyCanvasGroup.interactable = false;

            EnemyCanvasGroup.alpha = 1f;
            EnemyCanvasGroup.interactable = true;
            // 敵キャラの画像を表示
            StateButtonControllers.ForEach(x => x.InitPlayerIcon(false));

            // A remembered position means InitPlayerIcon has already reselected the matching slot,
            // so the fallback below is skipped.
            if (EnemyPosition != default(DeckPosition))
            {
                return;
            }
        }
        else if (SingletonMonoBehaviour<UIRootManager>.Instance.IsStatusMode)
        {
            isPlayer = true;

            EnemyCanvasGroup.alpha = 0f;
            EnemyCanvasGroup.interactable = false;

            PartyCanvasGroup.alpha = 1f;
            PartyCanvasGroup.interactable = true;
            // プレイヤーの画像を表示
            StateButtonControllers.ForEach(x => x.InitPlayerIcon(true));

            if (PlayerPosition != default(DeckPosition))
            {
                return;
            }
        }

        // Fallback: the first slot with a bound character is selected without the Change trigger;
        // isPlayer stays false when neither mode is active.
        var firstController = StateButtonControllers.FirstOrDefault(c => c.TargetCharacter != null);

        if (firstController != null &&
            firstController.TargetCharacter != null)
        {
            SetStatusViewCursor(firstController.TargetCharacter, isPlayer, false);
        }
    }

    /// <summary>
    /// ステータスビューを変更しカーソルを移動する
    /// </summary>
    public void SetStatusViewCursor(AbstractCharacterController controller, bool isPlayer, bool changeFlg = true)
    {
        // 実際の見た目上のカーソルの情報を更新
        if (SingletonMonoBehaviour<UIRootManager>.Instance.IsStatusMode)
        {
            // The position is stored only for the active mode; when neither mode is active,
            // nothing is recorded.
            PlayerPosition = controller.Character.DeckPosition;
        }
        else if (SingletonMonoBehaviour<UIRootManager>.Instance.IsTargetMode)
        {
            EnemyPosition = controller.Character.DeckPosition;
        }

        // ステータス表示が変更がなければTriggerを送らずカーソルを動かすのみ
        if (changeFlg)
        {
            // Stateビューを変更
            StateViewController.SelfAnimator.SetTrigger("Change");
        }
        // The view is filled after the optional trigger, and then every button updates its cursor
        // for the new position.
        StateViewController.SetCharacterStatus(controller.Character, isPlayer);

        // ステータスビューのカーソルを変更
        StateButtonControllers.ForEach(
            x => x.OnCursor(controller.Character.DeckPosition));
    }

    private void OnDisable()
    {
        // Passing null resets the view through InitCharacterStatus.
        StateViewController.SetCharacterStatus(null);
    }
}
