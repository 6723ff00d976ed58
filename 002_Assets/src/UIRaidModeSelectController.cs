/*
 * Runs the raid mode-selection panel. It supplies the panel's fixed title, subtitle, display id
 * and voice lines, and wires the host, join and exchange buttons in Awake. Each of host and join
 * first runs Validate, then records which one was pressed in IsHost so that NextController routes
 * to the manager's host large panel or its join panel. Each time the panel is enabled, OnEnable
 * resets the scene history and clears the manager's current raid battle.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIRaidModeSelectController : UIAbstractRaidModeController
{
    public GameObject FirstPopUp;
    public PelvitroBalloonController PelvitroController;
    public Button HostButton;
    public Button JoinButton;
    public Button ExchangeButton;

    /// <summary>
    /// タイトル
    /// </summary>
    public override string Title
    {
        get
        {
            return "レイドクエスト";
        }
    }

    /// <summary>
    /// サブタイトル
    /// </summary>
    public override string SubTitle
    {
        get
        {
            return "モード選択";
        }
    }

    /// <summary>
    /// 次のパネル
    /// </summary>
    public override UIAbstractRaidModeController NextController
    {
        get
        {
            // Depends on IsHost, which only the host and join click handlers set, so before either
            // click it is false and this returns the join panel.
            return IsHost
                ? SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidHostLargePanel
                : (UIAbstractRaidModeController) SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidJoinPanel;
        }
    }

    /// <summary>
    /// 前のパネル
    /// </summary>
    public override UIAbstractRaidModeController PreviousController
    {
        get
        {
            // Reading this throws, so callers must not ask this panel for a previous panel.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 戻るボタンが有効な際にアクション
    /// </summary>
    public override UnityAction BackButtonAction
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// 現在のディスプレイ
    /// </summary>
    public override UIRaidModeManager.RaidDisplay CurrentDisplay
    {
        get { return UIRaidModeManager.RaidDisplay.RaidMode; }
    }

    public override Voice[] CurrentVoice
    {
        get
        {
            return new Voice[]
            {
                Voice.最大10人のプレイヤーパーティと協力して強力な相手の討伐を目指すコンテンツです,
                Voice.ホストとして戦う相手を決めるか既に会戦中のバトルに乱入しましょう,
            };
        }
    }

    private bool IsHost { get; set; }

    private void Awake()
    {
        // In the RaidTop tutorial state all three buttons start non-interactable.
        if (SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidState == RaidTutorialState.RaidTop)
        {
            HostButton.interactable = JoinButton.interactable = ExchangeButton.interactable = false;
        }

        PelvitroController.Set("乱入の場合は<color=red>必要なアイテム数が半分</color>だぜ。ホストは報酬が多いかもな。");

        HostButton.OnClickResistOverlapAction(() =>
        {
            if (!Validate()) return;
            // IsHost is set before calling the manager, so any later read of NextController
            // returns the host panel.
            IsHost = true;
            SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnClickHostLargeMode();
        });

        JoinButton.OnClickResistOverlapAction(() =>
        {
            if (!Validate()) return;
            IsHost = false;
            SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoNextPanel();
        });

        // The exchange button loads RaidExchangeScene; the callback passes RaidModeScene to the
        // navigator's LoadScene.
        ExchangeButton.OnClickLoadScene("RaidExchangeScene", () =>
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("RaidModeScene");
        });
    }

    private static bool Validate()
    {
        // The RaidTop tutorial state skips the character-count check entirely.
        if (SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidState == RaidTutorialState.RaidTop) return true;
        // The limit is inclusive: with MaxCharacterCount 100, 100 equipped characters pass, while
        // 101 show the over-limit notice and return false, so the click does nothing else.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters.Count() <= SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxCharacterCount)
        {
            return true;
        }
        CharacterOverNoticeManager.Instance.Create();
        return false;
    }

    private void OnEnable()
    {
        // Runs before base.OnEnable, and the manager's CurrentRaidBattleDto is cleared afterwards.
        GlobalSceneHistory.Reset();
        base.OnEnable();
        SingletonMonoBehaviour<UIRaidModeManager>.Instance.CurrentRaidBattleDto = null;
    }

	public void SetFirstPopUp(bool flg)
	{
        FirstPopUp.SetActive(flg);
	}
}
