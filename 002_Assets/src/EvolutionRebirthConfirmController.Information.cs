/*
 * Shows the figures for the page of the current transform type, taken from _prefabControllers. A
 * page with no controller counts as 0 gold and makes SetInfomation do nothing. SetInfomation
 * either animates the level and gold figures or writes them directly, and then updates the execute
 * button and plays the alert voice.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UniRx;

public partial class EvolutionRebirthConfirmController
{
    /// <summary>
    /// 表示中のページの消費ゴルド
    /// </summary>
    public int CurrentUseGold
    {
        get
        {
            var controller = this._prefabControllers.GetValueOrDefault(this.CurrentTransformType);
            return controller == null ? 0 : controller.UseGold;
        }
    }

    private void Awake()
    {
        this.ExecuteButton.OnClickResistOverlapAction(this.Execute);
        // Going back runs the action the manager registered when it opened this panel.
        this.BackButton.OnClickResistOverlapAction(GlobalSceneHistory.Back);
    }

    /// <summary>
    /// 表示中のページ（進化か転化）のレベル、消費ゴルド、実行後ゴルドを表示する
    /// </summary>
    private void SetInfomation(bool doAnimation)
    {
        var controller = this._prefabControllers.GetValueOrDefault(this.CurrentTransformType);
        if (controller == null)
        {
            return;
        }

        this.ExecuteButtonText.text = this.CurrentTransformType == TransformType.Evolution ? "進化" : "転化";

        // With 1000 gold and a UseGold of 1500, afterGold is -500, which is shown as
        // "<color=red>-500</color>".
        var afterGold = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold - controller.UseGold;
        // Any running count-up animation is disposed first, so it cannot overwrite the new figures
        // whether they are animated or written directly.
        if (this._incrementDisposable != null)
        {
            this._incrementDisposable.Dispose();
        }

        if (doAnimation)
        {
            this._incrementDisposable = Observable.FromCoroutine<Unit>((observer, cancel) =>
                    this.IncrementAnimationAsync(observer, cancel, controller.AfterCharacterLevel, controller.UseGold, afterGold))
                .Subscribe(_ => { }, ex => { })
                .AddTo(this);
        }
        else
        {
            this.AfterLevelText.text = controller.AfterCharacterLevel.ToString();
            this.UseGoldText.text = controller.UseGold.ToString();
            this.AfterGoldText.text = afterGold >= 0 ? afterGold.ToString() : string.Format("<color=red>{0}</color>", afterGold);
        }

        this.SwitchExecuteButton();
        this.PlayAlertVoice();
    }
}
