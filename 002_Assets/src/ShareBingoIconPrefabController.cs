/*
 * Drives one bingo panel icon. Set stores a quest detail and picks the progress sprite from its
 * status. The click handler wired in Start reads that stored detail and either asks to open the
 * panel or switches the manager to the mission detail view. OnSuccess applies an open result to
 * the same detail and refreshes the member rows. A panel in status ビンゴ also starts a looping fade
 * of BingoImageCanvasGroup. Set must run before any click, because the handler reads the stored
 * detail and the opened flag.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.ShareBingo;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ShareBingoQuestStatus = Burst.Shared.Common.AppCode.ShareBingoQuestStatus;

public partial class ShareBingoIconPrefabController : MonoBehaviour
{
	/// <summary>
	/// Length in seconds of each fade in BingoShow and BingoHide. It is also the divisor that turns
	/// elapsed time into a 0–1 fraction.
	/// </summary>
	private const float AnimationSpeed = 1f;
	public Image ProgressImage;
	/// <summary>
	/// Indexed by status: 0 for 未開封 or no data, 1 for 開封済み, and 2 for both クリア済み and ビンゴ. It
	/// therefore needs at least three entries.
	/// </summary>
	public Sprite[] ProgressSprites;
	public CanvasGroup BingoImageCanvasGroup;
	public Button Button;

	int _shareBingoId;

	ShareBingoQuestDetailDto _shareBingoQuestDetail;
	/// <summary>
	/// Supplied through Set. When true, an unopened panel shows a notice instead of the open
	/// confirmation.
	/// </summary>
	bool _isOpened;

	void Start ()
	{
		Button.OnClickResistOverlapAction (() => {
			switch (_shareBingoQuestDetail.ShareBingoQuestStatus) {
				case ShareBingoQuestStatus.未開封:
					if (_isOpened) {
						NoticeManager.Instance.CreateNoticeShort ("本日開封済み", string.Join (Environment.NewLine, new[] {
							"パネルを開けられるのは",
							"一日に１人１回です。"
						}), "OK", NoticeManager.Instance.OnClickCancel);
					} else {
						// Only the OK choice runs ExecuteOpen; the cancel choice just closes the
						// notice.
						NoticeManager.Instance.CreateNoticeShort ("開封確認", 
							"このパネルを開きますか？", "OK", 
							ExecuteOpen, "キャンセル", NoticeManager.Instance.OnClickCancel);
					}
					break;
				// Opened, cleared and bingo panels all open the same mission detail view, passing
				// the stored detail.
				case ShareBingoQuestStatus.開封済み:
				case ShareBingoQuestStatus.クリア済み:
				case ShareBingoQuestStatus.ビンゴ:
					SingletonMonoBehaviour<UIShareBingoManager>.Instance.SwitchPanel (UIShareBingoManager.Panel.MissionDetail, _shareBingoQuestDetail);
					break;
			}
		});
	}

	public void Set(ShareBingoQuestDetailDto data, int shareBingoId = 0, bool isOpened = false)
	{
		// A null detail resets every field to its default and shows the unopened sprite, so the
		// icon can stand for an empty slot.
		if (data == null) {
			_shareBingoId = 0;
			_shareBingoQuestDetail = null;
			_isOpened = false;
			ProgressImage.sprite = ProgressSprites [0];
			return; 
		}

		_shareBingoId = shareBingoId;
		_shareBingoQuestDetail = data;
		_isOpened = isOpened;
		switch (_shareBingoQuestDetail.ShareBingoQuestStatus) {
			case ShareBingoQuestStatus.未開封:
				ProgressImage.sprite = ProgressSprites [0];
				break;
			case ShareBingoQuestStatus.開封済み:
				ProgressImage.sprite = ProgressSprites [1];
				break;
			case ShareBingoQuestStatus.クリア済み:
				ProgressImage.sprite = ProgressSprites [2];
				break;
			case ShareBingoQuestStatus.ビンゴ:
				ProgressImage.sprite = ProgressSprites [2];
				// Only this status starts the fade loop; its sprite is the same as for クリア済み.
				StartCoroutine (BingoShow ());
				break;
		}
	}

	void OnSuccess (ShareBingoOpenResult result)
	{
		// The stored detail is updated in place, so a later click sees 開封済み and opens the detail
		// view instead of the confirmation.
		_shareBingoQuestDetail.ShareBingoQuestStatus = ShareBingoQuestStatus.開封済み;
		ProgressImage.sprite = ProgressSprites [1];
		_shareBingoQuestDetail.OpenedUid = result.OpenedUid;
		_shareBingoQuestDetail.OpenedNickname = result.Nickname;
		_shareBingoQuestDetail.OpenedDate = result.OpenedDate;
		// If the local user is the opener, their member row is marked, the quest description is
		// shown and the detail goes to AddShareBingoPrefab. Otherwise the opener's row is marked
		// and the detail view opens. In both branches First throws if no member row has a matching
		// Uid.
		if (result.OpenedUid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid) {
			var member = SingletonMonoBehaviour<UIShareBingoManager>.Instance.UIShareBingoMemberControllers
														  .First (x => x.ShareBingoQuestMember.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid);
			member.SetIsOpened (true);
			NoticeManager.Instance.CreateNoticeShort ("クエスト詳細", _shareBingoQuestDetail.Description, "OK", NoticeManager.Instance.OnClickCancel);
			SingletonMonoBehaviour<UIShareBingoManager>.Instance.AddShareBingoPrefab(_shareBingoQuestDetail);
		}
		else {
			var member = SingletonMonoBehaviour<UIShareBingoManager>.Instance.UIShareBingoMemberControllers.First (
				x => x.ShareBingoQuestMember.Uid == result.OpenedUid);
			member.SetIsOpened (true);
			SingletonMonoBehaviour<UIShareBingoManager>.Instance.SwitchPanel (UIShareBingoManager.Panel.MissionDetail, _shareBingoQuestDetail);
		}
	}

	IEnumerator BingoShow()
    {
		// Fades alpha from 0 to 1 over AnimationSpeed. With the linear ease, 0.25 s elapsed gives
		// a percentage of 0.25 and an alpha of 0.25.
		var function = EasingFunctionFactory.Create(EaseType.Linear);
		var startTime = Time.time;
		var currentTime = Time.time;
		while (currentTime < startTime + AnimationSpeed) {
			var percentage = (currentTime - startTime) / AnimationSpeed;
			var alpha = function.Calculate(0f, 1f, percentage);
			BingoImageCanvasGroup.alpha = alpha;
			// Elapsed time is summed from deltaTime rather than reread from Time.time, so the loop
			// ends once the summed frame times reach AnimationSpeed.
			currentTime += Time.deltaTime;
			yield return null;
		}
		// Alpha is pinned to the end value because the last loop step stops short of 1.
		BingoImageCanvasGroup.alpha = 1f;
		yield return new WaitForSeconds(1);
        // Hands off to BingoHide, which starts BingoShow again. The result is a repeating cycle of
        // 1 s fade in, 1 s hold, 1 s fade out and 1 s hold.
        StartCoroutine(BingoHide());
    }

	IEnumerator BingoHide()
    {
		var function = EasingFunctionFactory.Create(EaseType.Linear);
		var startTime = Time.time;
		var currentTime = Time.time;
		while (currentTime < startTime + AnimationSpeed) {
			var percentage = (currentTime - startTime) / AnimationSpeed;
			// Mirrors BingoShow, with alpha running from 1 to 0.
			var alpha = function.Calculate(1f, 0f, percentage);
			BingoImageCanvasGroup.alpha = alpha;
			currentTime += Time.deltaTime;
			yield return null;
		}
		BingoImageCanvasGroup.alpha = 0f;
		yield return new WaitForSeconds(1);
		StartCoroutine(BingoShow());
    }
}
