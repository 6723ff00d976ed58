/*
 * Runs the trophy screen. On each enable it picks whose trophies to show, fetches them from the
 * profile API, stores the nickname and categories, and has the category list rebuilt. It then
 * switches between the category area and the detail area. A category row click sets Category
 * before calling ChangeDetail, and the detail area reads Categorys and Category through the
 * callback given to that switch. Failed fetches go to a shared handler, which is given GetTrophy
 * so the fetch can run again.
 */
using Burst.Shared.Dto.Profile;
using static Burst.Shared.Common.AppCode;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

/// <summary>
/// トロフィー画面を管理するスクリプト.
/// </summary>
public partial class UITrophyController : MonoBehaviour
{
	public GameObject CategoryArea;
	public GameObject DetailArea;

	public UITrophyCategoryController CategoryController;
	public UITrophyDetailController DetailController;

	/// <summary>
	/// Replaced by each successful fetch. The category and detail controllers read it through
	/// GetComponentInParent.
	/// </summary>
	public TrophyCategoryDto[] Categorys;

	[HideInInspector]
	public TrophyCategory Category;

	[HideInInspector]
	public string TargetNickname;

	private int _targetUid;

	/// <summary>
	/// The profile sets ProfileTargetUid before opening this panel; zero means the player's own.
	/// </summary>
	private void OnEnable()
	{
		_targetUid = GlobalObject.Instance.ProfileTargetUid != 0 ?
			GlobalObject.Instance.ProfileTargetUid :
			GlobalObject.Instance.UserInfo.Uid;
		GetTrophy();
	}

	private void GetTrophy()
	{
		ObservableAPI.GetApiAsync<TrophyDto>(string.Format("api/ProfileApi/GetTrophy?Uid={0}", _targetUid))
			.Subscribe(x =>
			{
				OnSuccess(x);
				// EndLoading is called only after the success handling, including the category
				// rebuild, has run.
				OnLoadingCompleted();
			}, OnFail);
	}

	private void OnSuccess(TrophyDto data)
	{
		this.TargetNickname = data.Nickname;
		this.Categorys = data.TrophyCategorys;
		this.CategoryController.SetCategoryArea();
	}

	private void OnRetry(Unit unit)
	{
		GetTrophy();
	}

	private void OnFail(Exception ex)
	{
		ApiUtil.OnFail(ex, GetTrophy, false);
	}

	private static void OnLoadingCompleted()
	{
		GlobalNavigatorController.Instance.EndLoading();
	}

	/// <summary>
	/// カテゴリ画面へ移動する.
	/// </summary>
	public void ChangeCategory()
	{
		var global = GlobalNavigatorController.Instance;

		// The category area gets the scene-history back action, while ChangeDetail passes
		// ChangeCategory, so the detail area leads back to the category area.
		var action = new UnityAction(GlobalSceneHistory.Back);

		StartCoroutine(global.SwitchPanel(
			new GameObject[] { DetailArea },
			new GameObject[] { CategoryArea },
			GetTrophyTitleText(TargetNickname),
			string.Empty,
			action));
	}

	/// <summary>
	/// 詳細画面へ移動する.
	/// </summary>
	public void ChangeDetail()
	{
		var global = GlobalNavigatorController.Instance;

		var action = new UnityAction(ChangeCategory);

		StartCoroutine(global.SwitchPanel(
			new GameObject[] { CategoryArea },
			new GameObject[] { DetailArea },
			GetTrophyTitleText(TargetNickname),
			string.Empty,
			action,
			null,
			() => {
				this.DetailController.SetDetailArea();
			}));
	}

	/// <summary>
	/// ニックネームがトロフィーのタイトルとして相応しい形になっているか
	/// 文字数で判定してタイトル表記を返す
	/// </summary>
	/// <returns>The trophy title text.</returns>
	/// <param name="nickname">Nickname.</param>
	public static string GetTrophyTitleText( string nickname )
	{
		string titleFormat;
		// Nicknames of ten characters or fewer use the default size. A 12-character nickname is
		// wrapped in a size-42 tag.
		if (nickname.Length <= 10)
		{
			titleFormat = "{0}のトロフィー";
		}
		else
		{
			titleFormat = "<size=42>{0}のトロフィー</size>";
		}

		return string.Format(titleFormat, nickname);
	}
}
