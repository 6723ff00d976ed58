/*
 * Controls the battle skill button. Once BattleManager and BattleResourceManager exist, it runs
 * Init and tints SkillImage yellow while any ready command controller reports a usable skill, and
 * white otherwise. Clicks are ignored while auto command is active. Selecting is refused while any
 * character's skill is executing; otherwise it turns on skill mode and shows the skill background.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.BattleSceneName.UIControllers;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine.UI;

public class UISkillController : AbstractUIMenuController
{
    public GameObject SkillBgObj;

    public Image SkillImage;

    private IEnumerator Start()
    {
        // いずれかのマネージャーの初期化待ち
        while (!SingletonMonoBehaviour<BattleManager>.Exists
               || !SingletonMonoBehaviour<BattleResourceManager>.Exists)
        {
            yield return null;
        }

        // Only controllers ready at this moment are subscribed. CombineLatest emits only after
        // each of their IsSkill streams has produced a value, and then again on every change.
        Init();
        // スキル状態の変更を購読する
        UiRootManager.CommandControllers.Where(x => x.IsReady)
            .Select(x => x.IsSkill.DistinctUntilChanged())
            .CombineLatest()
            .Select(x => x.Any(y => y))
            .Subscribe(canExecute =>
            {
                SkillImage.color = canExecute ? Color.yellow : Color.white;
            }, ex => { });
    }

    public void OnClick()
    {
        // 自動フラグ有効中は無効
        if (SingletonMonoBehaviour<UIRootManager>.Instance.AutoCommand.IsActivating.Value) return;

        OnSelect();
    }

    public override void OnDisableStart()
    {
        if (IsSelected)
        {
            OnSelectEnd();
        }

        SelfButton.interactable = false;
        DisableImage.SetActive(true);
    }

    public override void OnDisableEnd()
    {
        // チュートリアルイベント毎のディセーブルのみ無効にする
        if (UiRootManager.IsAttackMode || IsTutorialEvent)
        {
            // As with the menu button, attack mode or a tutorial event keeps this button disabled.
            return;
        }

        DisableImage.SetActive(false);
        SelfButton.interactable = true;
    }

    public override void OnSelectStart()
    {
        // キャラクターのいずれかがスキル発動中であるなら操作を無効とする
        if (UiRootManager.CommandControllers.Any(controller => controller.CharacterController != null
                                                               && controller.CharacterController.Skill != null &&
                                                               controller.CharacterController.Skill.IsExecuting.Value))
        {
            return;
        }

        OnChangeLayer(false);

        // The chained assignment sets IsSkillMode and IsSelected to true, and the background is
        // shown with that same value.
        var selected = UiRootManager.IsSkillMode = IsSelected = true;
        SkillBgObj.SetActive(selected);
    }

    public override void OnSelectEnd()
    {
        OnChangeLayer(true);

        var selected = UiRootManager.IsSkillMode = IsSelected = false;
        SkillBgObj.SetActive(selected);
    }
}
