/*
 * Runs the play-data transfer screen of the top flow. Each time it is enabled it clears both input
 * fields. It then keeps the submit button enabled only while both the transfer code and the
 * password are non-empty. Submitting parses the code as a long and, on success, stores the
 * returned user data, moves the tutorial status to nickname input, and advances to the download
 * controller after the notice's OK.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Top;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class TutorialTransferController : TopAbstractController
{
	public Button Button;
	public InputField TransferCodeInputField;
	public InputField PasswordInputField;
	public Button BackButton;

	public override TopAbstractController CurrentController
	{
		get
		{
			return this;
		}
	}

	public override TopAbstractController NextController
	{
		get
		{
			return SingletonMonoBehaviour<TopManager>.Instance.TutorialDownloadController;
		}
	}

	public override string Title
	{
		get
		{
			return "プレイデータの引き継ぎ";
		}
	}

	private void OnEnable()
	{
		Init();
		// Clearing both fields ensures the button state starts from empty input.
		TransferCodeInputField.text = PasswordInputField.text = string.Empty;

		StartCoroutine(OnEnableCoroutine());
	}

	private IEnumerator OnEnableCoroutine()
	{
		var canvasGroup = Button.GetComponent<CanvasGroup>();

		// Each field's handler also reads the other field, so the button is interactable only when
		// both are filled. It is drawn at half opacity otherwise.
		TransferCodeInputField.onValueChanged
			.AsObservable()
			.Select(x => !string.IsNullOrEmpty(x))
			.Subscribe(isInputed =>
			{
				var isInteractive = isInputed && !string.IsNullOrEmpty(PasswordInputField.text);
				Button.interactable = isInteractive;
				canvasGroup.alpha = !isInteractive ? 0.5f : 1.0f;
			});

		PasswordInputField.onValueChanged
			.AsObservable()
			.Select(x => !string.IsNullOrEmpty(x))
			.Subscribe(isInputed =>
			{
				var isInteractive = isInputed && !string.IsNullOrEmpty(TransferCodeInputField.text);
				Button.interactable = isInteractive;
				canvasGroup.alpha = !isInteractive ? 0.5f : 1.0f;
			});

		Button.OnClickResistOverlapAction(() =>
			{
				// DisposeAndNew runs on TopManager before the request begins.
				SingletonMonoBehaviour<TopManager>.Instance.DisposeAndNew();

				Transfer();
			});

		yield break;
	}

	private void Transfer()
	{
		var code = 0L;
		// A code that is not a valid long, such as an empty or alphabetic value, shows the same
		// error as a wrong code or password and sends no request.
		if (!long.TryParse(TransferCodeInputField.text, out code))
		{
			NoticeManager.Instance.Error("引き継ぎコードまたはパスワードが違います。");
			return;
		}

		RequestApi(code);
	}

	private static void OnSuccess(TopDto result)
	{
		SingletonMonoBehaviour<GlobalObject>.Instance.Set(result.TutorialUser, result.UserInfo, result.UserDecks, result.UserEquipCharacters);
		// The status is set to nickname input after Set, so it overrides whatever status the
		// returned tutorial user carried.
		SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus = Burst.Shared.Common.AppCode.TutorialState.InputNickname;

		NoticeManager.Instance.CreateNoticeShort(
			"引き継ぎ完了",
			string.Join(System.Environment.NewLine, new[]
			{
				"正常に引き継ぎされました。",
				"これよりゲームデータのダウンロードを",
				"開始します。",
			}),
			"OK",
			() => { SingletonMonoBehaviour<TopManager>.Instance.GoToNext(); });
	}

	public void GoToNickname()
	{
		// Hides this panel and shows the nickname panel, using the nickname controller's title.
		StartCoroutine(SingletonMonoBehaviour<TopManager>.Instance.SwitchPanel(new[] { gameObject }, new[] { SingletonMonoBehaviour<TopManager>.Instance.TutorialNicknameController.gameObject }, SingletonMonoBehaviour<TopManager>.Instance.TutorialNicknameController.Title));
	}
}
