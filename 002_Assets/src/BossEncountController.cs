/*
 * Shows the boss encounter panel: SetBoss stores a callback, writes the boss name and activates
 * the object, and OnAnimationExit later runs the stored callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Components.Common;
using Character = Assets.Scripts.Core.Battle.BattleCore.Character;

/// <summary>
/// ボスの登場（エンカウント）演出を制御
/// </summary>
public class BossEncountController : MonoBehaviour
{
	/// <summary>パネル表示後に実行される処理</summary>
	public Action AnimationExitAction { get; private set; }
	/// <summary>エンカウンターのボス名</summary>
	public Text BossNameText; // GOのアサイン
	private void OnAnimationExit()
	{
		// AnimationExitAction stays null until SetBoss runs, so an exit before any boss is set
		// does nothing.
		if (AnimationExitAction != null)
		{
			AnimationExitAction();
		}
	}
	/// <summary>
	/// ボス情報の設定
	/// </summary>
	/// <param name="character">ボスキャラ</param>
	public void SetBoss(Character character, Action animationExitAction)
	{
		// Each call replaces the callback, so only the most recent caller of SetBoss is notified.
		AnimationExitAction = animationExitAction;
		BossNameText.text = character.CharacterName;
		// Activation comes last, so the name is already written when the panel becomes visible.
		gameObject.SetActive(true);
	}
}
