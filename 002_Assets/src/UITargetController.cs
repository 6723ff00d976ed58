/*
 * Battle menu button for target mode. Once UIRootManager is ready, it initialises and wires up its
 * click. Selecting it hides the battle UI layer, sets IsTargetMode and shows StatusBgObj, and
 * ending the selection reverses these steps. Clicks are ignored while auto is active.
 */
using System.Collections;
using Assets.Scripts.Components.BattleSceneName.UIControllers;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine;

public class UITargetController : AbstractUIMenuController {
	public GameObject StatusBgObj;

	private IEnumerator Start() {
		while(!SingletonMonoBehaviour<UIRootManager>.Exists || !SingletonMonoBehaviour<UIRootManager>.Instance.IsReady) yield return null;

		Init();
		SelfButton.OnClickResistOverlapAction(OnClick, 0.3f);
	}

	public void OnClick() {
		if(SingletonMonoBehaviour<UIRootManager>.Instance.AutoCommand.IsActivating.Value) return;
		OnSelect();
	}

	// 無効時
	public override void OnDisableStart() {
		// Disabling first ends an active selection, so target mode is not left on.
		if(IsSelected) {
			OnSelectEnd();
		}

		SelfButton.interactable = false;
		DisableImage.SetActive(true);
	}

	// 有効時
	public override void OnDisableEnd() {
		// The button stays disabled during attack mode or a tutorial event.
		if(UiRootManager.IsAttackMode || IsTutorialEvent) return;

		DisableImage.SetActive(false);
		SelfButton.interactable = true;
	}

	public override void OnSelectStart() {
		// Selection is refused after the battle has ended.
		if(SingletonMonoBehaviour<BattleManager>.Instance.Battle.IsEnd.Value) return;

		// バトル時のインターフェースを隠す
		OnChangeLayer(false);
		var on = true;
		UiRootManager.IsTargetMode = on;
		IsSelected = on;

		StatusBgObj.SetActive(true);
	}

	public override void OnSelectEnd() {
		// バトル時のインターフェースをもどす
		OnChangeLayer(true);
		var off = false;
		UiRootManager.IsTargetMode = off;
		IsSelected = off;

		StatusBgObj.SetActive(off);
	}
}
