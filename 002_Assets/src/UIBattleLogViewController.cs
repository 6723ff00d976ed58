/*
 * Shows battle log lines under ParentContents and reuses pooled message objects. On enable or on a
 * view switch, every pooled entry is hidden, then one entry per log line is reactivated or
 * instantiated. In raid or first GvG battles, two buttons switch between the own log and the
 * member log. In all other battles, both buttons are greyed and the view stays on the own log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;

using UnityEngine;
using UnityEngine.UI;

public class UIBattleLogViewController : MonoBehaviour {
	// 親のコンテンツ
	public GameObject ParentContents;
	// プレハブ
	public GameObject MessagePrefab;

	private readonly List<GameObject> _messagePrefabList = new List<GameObject>();
	private bool _isMemberFlg { get; set; }

	public Button MineButton;
	public Button MemberButton;
	public Image MineImage;
	public Image MemberImage;

	private void Start() {
		//自分を見るか他人を見るか
		if(SingletonMonoBehaviour<BattleDataHolder>.Instance.IsRaidBattle || SingletonMonoBehaviour<BattleDataHolder>.Instance.IsGvGFirst) {
			// The own log shows first because _isMemberFlg starts false, so the Mine button begins
			// disabled and grey.
			MineButton.OnClickResistOverlapAction(OnChangeLog, 0.5f);
			MineButton.interactable = false;
			MineImage.color = Color.gray;
			MemberButton.OnClickResistOverlapAction(OnChangeLog, 0.5f);
		} else {
			MineImage.color = Color.gray;
			MineButton.interactable = false;
			MemberImage.color = Color.gray;
			MemberButton.interactable = false;
		}
	}

	private void OnEnable() {
		CreateLogMessage();
	}

	private void OnChangeLog() {
		// The button for the view now shown is disabled and grey, and the other button is enabled
		// and white.
		_isMemberFlg = !_isMemberFlg;
		MineButton.interactable = _isMemberFlg;
		MineImage.color = _isMemberFlg ? Color.white : Color.gray;
		MemberButton.interactable = !_isMemberFlg;
		MemberImage.color = _isMemberFlg ? Color.gray : Color.white;
		CreateLogMessage();
	}

	private void CreateLogMessage() {
		_messagePrefabList.ForEach(x => { x.SetActive(false); });

		var logs = _isMemberFlg ? SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.GetRaidMemberLogList() : SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.GetLogList();

		for(int i = 0; i < logs.Count(); i++) {
			GameObject message;
			// Pooled entries beyond the number of log lines stay hidden from the first step.
			if(_messagePrefabList.Count > i) {
				message = _messagePrefabList[i];
				message.SetActive(true);
			} else {
				message = (GameObject)Instantiate(MessagePrefab, Vector3.zero, Quaternion.identity);
				message.transform.SetParent(ParentContents.transform, false);
				_messagePrefabList.Add(message);
			}
			message.GetComponent<Text>().text = logs[i];
			// Each entry moves to first sibling, so the order is reversed: with logs A, B, C, the
			// entry for C ends up first.
			message.transform.SetAsFirstSibling();
		}
	}

}
