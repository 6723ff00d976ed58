/*
 * Runs the data transfer screen, which has a menu and three sub-panels shown one at a time. Start
 * wires each button either to SwitchPanel or to an API call. SwitchPanel hides the panel tracked
 * in _currentPanel, shows the next one and sets where the back action leads. Issuing a code goes
 * through a confirmation notice to CreateCode, whose result fills the result panel. A transfer
 * validates the code and password fields and posts them; on success it loads the returned user
 * data into GlobalObject and then offers to reload HomeScene.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Top;
using Burst.Shared.Dto.DataTransfer;
using UniRx;

public partial class UIDataTransferManager : SingletonMonoBehaviour<UIDataTransferManager>
{
	public GameObject MenuPanel;
	public GameObject CreateCodePanel;
	public GameObject CreateCodeResultPanel;
	public GameObject TransferPanel;

	public InputField TransferCode;
	public InputField Password;

	public Text ResultCode;
	public Text ResultPassword;
	public Text ResultExpireDate;

	public Text CautionText;
	public Text CautionText2;

	public Button CreateCodeButton;
	public Button DataTransferButton;
	public Button CreateConfirmButton;

	public Button OKButton;

	public Button TransferButton;

	/// <summary>
	/// The panel now shown. SwitchPanel passes it as the panel to hide, so it must match what is
	/// visible; Start sets it to MenuPanel.
	/// </summary>
	GameObject _currentPanel;

	void Start ()
	{
		CreateCodeButton.OnClickResistOverlapAction (() => {
			SwitchPanel (CreateCodePanel, "コード発行");
		});

		DataTransferButton.OnClickResistOverlapAction (() => {
			SwitchPanel (TransferPanel, "引き継ぎ");
		});

		CreateConfirmButton.OnClickResistOverlapAction (() => {
			NoticeManager.Instance.CreateNoticeShort ("コード発行確認", 
				string.Join (Environment.NewLine, new [] { "引き継ぎに利用するコードを発行します。", "よろしいですか？" }), 
				"OK", CreateCode, "キャンセル", null);
		});

		OKButton.OnClickResistOverlapAction (() => {
			SwitchPanel (MenuPanel, "データ引き継ぎ");
		});

		TransferButton.OnClickResistOverlapAction (() => {
			// Both fields must be non-empty before parsing; each failed check shows an error
			// notice and sends no request.
			if (string.IsNullOrEmpty (TransferCode.text) || string.IsNullOrEmpty (Password.text)) {
				NoticeManager.Instance.Error (string.Join (Environment.NewLine, 
					new[] {
						"引き継ぎコードまたは",
						"パスワードが入力されていません。"
					}), null);
				return;
			}

			long code;
			// The code must parse as a long. For example, "00123" becomes 123, while "12ab" fails
			// and stops here.
			if (!long.TryParse (TransferCode.text, out code)) {
				NoticeManager.Instance.Error (string.Join (Environment.NewLine, 
					new[] {
						"引き継ぎコードまたは",
						"パスワードが違います。"
					}), null);
				return;
			}

			ExecuteTransferApi (code);
		});

		// The same caution text goes into both caution labels.
		var caution = string.Join (Environment.NewLine, new [] {
			string.Format ("{0}などOSを変更する場合、", "iOS"),
			"ダイヤは引き継がれませんので、",
			"全て消費してから行う事をお勧め致します。"
		});
		CautionText.text = caution;
		CautionText2.text = caution;
		_currentPanel = MenuPanel;

		// The scene is shown only after the labels and the starting panel are set.
		StartCoroutine (GlobalNavigatorController.Instance.ShowScene ());
	}

	void SwitchPanel (GameObject nextPanel, string title)
	{
		// From a sub-panel, back returns to the menu. From the menu, back sets HomeShowMenu and
		// loads HomeScene.
		var prevAction = nextPanel == MenuPanel
			? (UnityEngine.Events.UnityAction)(() => {
			GlobalObject.Instance.HomeShowMenu = true;
			GlobalNavigatorController.Instance.LoadScene("HomeScene");
		})
			:(() => {
			SwitchPanel(MenuPanel, "データ引き継ぎ");
		});

		// The arrays are built from _currentPanel before it is reassigned below, so the old panel
		// is the one hidden.
		StartCoroutine (GlobalNavigatorController.Instance.SwitchPanel (
			new [] {_currentPanel }, 
			new [] {nextPanel }, 
			title,
			string.Empty, 
			prevAction,  
			null));

		_currentPanel = nextPanel;
	}

	void CreateCode ()
	{
		// On failure, ApiUtil.OnFail receives CreateCode itself as the retry action.
		ObservableAPI.GetApiAsync<CreateCodeResultDto> ("api/DataTransferApi/CreateCode")
			.Subscribe (OnSuccessCreateCode, ex => ApiUtil.OnFail (ex, CreateCode));
	}

	void ExecuteTransferApi (long code)
	{
		// Password and DeviceToken are read on every call, so a retry sends the field's current
		// text along with the same parsed code.
		var param = new DataTransferParameter {
			Code = code,
			Password = Password.text,
			DeviceToken = PushNotificationRegisterMonoBehaviour.DeviceToken
		};
		ObservableAPI.PostApiAsync<DataTransferParameter, TopDto> ("api/DataTransferApi/Transfer", param)
			.Subscribe (OnSuccessDataTransfer, ex => ApiUtil.OnFail (ex, () => ExecuteTransferApi (code)));
	}

	void OnSuccessCreateCode (CreateCodeResultDto data)
	{
		// The result panel is switched to first and then filled with the issued code, the password
		// and the expiry in yyyy/MM/dd HH:mm:ss form.
		SwitchPanel (CreateCodeResultPanel, "コード発行完了");
		ResultCode.text = data.Code.ToString ();
		ResultPassword.text = data.Password;
		ResultExpireDate.text = data.ExpireDate.ToString ("yyyy/MM/dd HH:mm:ss");
	}

	static void OnSuccessDataTransfer (TopDto result)
	{
		// Local user state is replaced with the transfer result before the notice appears; the
		// notice's only button loads HomeScene.
		GlobalObject.Instance.Set (
			result.TutorialUser,
			result.UserInfo,
			result.UserDecks,
			result.UserEquipCharacters
		);
		GlobalObject.Instance.LevelMasters = result.LevelMasters;

		NoticeManager.Instance.CreateNoticeShort ("引き継ぎ完了",
			string.Join (Environment.NewLine, new [] {
				"引き継ぎが完了致しました。",
				"アプリを再起動します。"
			}),
			"再起動", () => GlobalNavigatorController.Instance.LoadScene ("HomeScene"), string.Empty);
	}
}
