/*
 * Lets the player rename the current party. Set shows the current name, clears the input and
 * prepares the request with the current deck id. A button click trims the input, rejects emoji,
 * empty names and a name equal to the current deck's name, then posts the request. On success, the
 * cached deck in GlobalObject is renamed and party-name labels on the deck and member-change
 * screens are updated when those managers exist. A notice then shows the old and new names.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Party;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class PartyNameChangePrefabController : MonoBehaviour {
	//--------------------------------------------------
	//変数
	//--------------------------------------------------
	public Button     Button;
	public InputField InputField;
	public Text       CurrentName;

	private PartyChangeNameParamter _param = new PartyChangeNameParamter();

	//--------------------------------------------------
	//初期化
	//--------------------------------------------------
	private void Start()
	{
		// Validation stops at the first failure and shows an error notice, so no request is sent
		// for emoji, blank or unchanged names.
		Button.OnClickResistOverlapAction(() =>
		{
			SingletonMonoBehaviour<GlobalObject>.Instance.VoiceDisposeAndNew();

			//文字列取得
			var name = InputField.text.Trim();

			//絵文字チェック
			if(name.HasEmoji())
			{
				NoticeManager.Instance.Error("絵文字は使えません。");
				return;
			}

			//パーティ名空チェック
			if(string.IsNullOrEmpty(name))
			{
				NoticeManager.Instance.Error("パーティ名を入力してください。");
				return;
			}

			//現在のパーティ名と同じだった場合
			var userDeckDto = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId);
			// Compares against the deck whose id is CurrentDeckId at click time, not against the
			// name given to Set.
			if(userDeckDto.Name == name)
			{
				NoticeManager.Instance.Error("変更されていないため、変更処理を行いません。");
				return;
			}

			_param.Name = name;

			ExecuteNameChange();
		}, 2f);
	}

	public void Set(string partyName)
	{
		CurrentName.text = partyName;
		InputField.text = string.Empty;
		_param = new PartyChangeNameParamter
		         {
			         DeckId = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId,
			         Name   = partyName
		         };
	}

	private void ExecuteNameChange()
	{
		// Failures are handed to ApiUtil.OnFail; only a successful response changes local state.
		ObservableAPI.PostApiAsync("api/PartyApi/ChangeName", _param).Subscribe(_ => OnSuccess(), ex => ApiUtil.OnFail(ex));
	}

	private void OnSuccess()
	{
		// Looks up the deck by the id captured in Set; if that deck is no longer cached, nothing
		// is updated and no notice is shown.
		var data = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.FirstOrDefault(x => x.DeckId == _param.DeckId);
		if(data == null)
		{
			return;
		}
		var preName = data.Name;
		CurrentName.text = data.Name = _param.Name;
		InputField.text = string.Empty;

		if(SingletonMonoBehaviour<UIPartyDeckManager>.Instance)
		{
			SingletonMonoBehaviour<UIPartyDeckManager>.Instance.PartyName.Value = _param.Name;
		}
		if(SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance)
		{
			SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.PartyNameText.text = _param.Name;
		}

		NoticeManager.Instance.CreateNoticeShort("パーティ名変更",
		                                         String.Join(Environment.NewLine,
		                                                    "パーティ名を",
		                                                    $"{preName}から{_param.Name}へ変更しました"),
		                                         "OK");
	}
}
