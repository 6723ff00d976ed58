using System;

using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Help;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Object = UnityEngine.Object;

/// <summary>
/// Shows one help entry's name in a sub-category row. A click starts the loading overlay and asks
/// the UIHelpManager singleton to open that entry's detail.
/// </summary>
public class UIHelpSubCategoryPrefabController : MonoBehaviour
{
	public Button Button;
	public Text CategoryText;
	public Image QuestionImage;

	/// <summary>
	/// The entry is kept so the click handler opens the entry given to the latest Set call.
	/// </summary>
	private HelpDetailDto _helpDetailDto;

	public void Set(HelpDetailDto data)
	{
		//データを受け取って表示に使う変数に投げて表示する
		_helpDetailDto = data;

		//カテゴリテキスト表示
		CategoryText.text = _helpDetailDto.Name;

		// The loading overlay started here is ended in UIHelpManager.LoadHelpDetail, whether the
		// load succeeds or fails.
		Button.OnClickResistOverlapAction(() =>
		{
			//詳細へ
			SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
			SingletonMonoBehaviour<UIHelpManager>.Instance.SwitchHelpDetail(_helpDetailDto);
		});
	}
}
