/*
 * Lets the user change their nickname: Start shows the current nickname from the shared user info,
 * clears the input and wires the button, then fades the scene in. The button rejects input with
 * emoji, blank input or the unchanged name, then stores the trimmed name in _param and calls
 * ExecuteNicknameChange. OnSuccess copies _param.Nickname into the label and the cached user info,
 * and reports the old and new names.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Home;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class ChangeNicknameManager : MonoBehaviour {

	public Button Button;

	public InputField InputField;
	public Text CurrentName;

	private UserInfoDto _userInfo;

	//「Change_Nickname」テーブルのカラム名と同じ
	private ChangeNicknameParameter _param = new ChangeNicknameParameter();

	private IEnumerator Start()
	{
		_userInfo = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;

		//新規登録（実行）
		Button.OnClickResistOverlapAction(() =>
		{
			//絵文字の判定
			if (InputField.text.Trim().HasEmoji())
			{
				NoticeManager.Instance.Error("絵文字は使えません。", okButtonText: "閉じる");
				return;
			}


			// The name is trimmed, so "  Taro " is sent as "Taro".
			var nickName = InputField.text.Trim();

			if (string.IsNullOrEmpty(nickName))
			{
				//ニックネーム入力かダイアログ表示（入力）待ち状態
				NoticeManager.Instance.Error("ニックネームを入力してください。", okButtonText: "閉じる");
				return;
			}

			// Because the trimmed text is compared, re-entering the current name with extra spaces
			// is also rejected.
			if (_userInfo.Nickname == nickName)
			{
				//ニックネーム入力かダイアログ表示（入力）待ち状態
				NoticeManager.Instance.Error("変更されていないため、変更処理を行いません。", okButtonText: "閉じる");
				return;
			}

			_param.Nickname = nickName;

			ExecuteNicknameChange();
		});

		CurrentName.text = _userInfo.Nickname;

		//空欄にしておく
		InputField.text = string.Empty;
		// _param starts out holding the current name.
		_param = new ChangeNicknameParameter() {Nickname = CurrentName.text};

		yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
	}

	private void OnSuccess()
	{
		// The old name is read before it is overwritten, so the dialog can show both.
		var now = _userInfo.Nickname;

		CurrentName.text =
			_userInfo.Nickname = _param.Nickname;


		//入力欄を空に（入力済み表示からプレイスホルダー表示へ）
		InputField.text = string.Empty;

		//成功ダイアログ表示
		NoticeManager.Instance.CreateNoticeShort("ニックネーム変更",
			string.Join(Environment.NewLine, "ニックネームを", $"{now}から{_param.Nickname}へ変更しました"));
	}
}
