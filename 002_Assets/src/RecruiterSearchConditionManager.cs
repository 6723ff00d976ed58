/*
 * Keeps the member-count and average-rank toggle groups in step with the search conditions held by
 * the recruitment board manager. Start wires every toggle so that switching it on writes its value
 * into the manager. Create goes the other way, ticking the toggles whose values match the
 * manager's current conditions, then opens the controller. A static instance, found lazily, gives
 * other code access, and Awake removes duplicate components.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 加入者から見た場合の募集掲示板の検索条件
/// </summary>
public class RecruiterSearchConditionManager : NoticeManager
{
    /// <summary>
    /// 検索条件用コントローラー
    /// </summary>
	public RecruiterSearchConditionLongController Controller;

	/// <summary>
	/// メンバー数用トグルグループ
	/// </summary>
	public ToggleGroup MemberCountToggleGroup;

	/// <summary>
	/// 平均評価用トグルグループ
	/// </summary>
	public ToggleGroup AverageRankToggleGroup;

	/// <summary>
	/// シングルトンのインスタンスを返す
	/// </summary>
	public static RecruiterSearchConditionManager Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}

			// Runs only when no instance is cached yet; the result stays null if no such component
			// is in the scene.
			_instance = FindObjectOfType<RecruiterSearchConditionManager>();
			return _instance;
		}
	}

	/// <summary>
	/// シングルトンのインスタンスが存在するか
	/// </summary>
	public static bool Exists
	{
		get { return Instance != null; }
	}

	/// <summary>
	/// シングルトンのインスタンス
	/// </summary>
	private static RecruiterSearchConditionManager _instance;

	/// <summary>
	/// Awake
	/// </summary>
	public void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			return;
		}

		if (Instance == this)
		{
			return;
		}

		// Removes only this component, not its GameObject.
		Destroy(this);
	}

	/// <summary>
	/// OnDestroy
	/// </summary>
	public void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Start
	/// </summary>
	private void Start()
	{
		//TogleGroupにイベントをセット
		MemberCountToggleGroup.GetComponentsInChildren<Toggle>(true).ForEach(toggle => toggle.onValueChanged.AddListener(isOn =>
		{
			if (!SingletonMonoBehaviour<RecruitmentBoardManager>.Instance)
			{
				//Destroy済みであれば処理を抜ける
				return;
			}
			
			// Only the toggle being switched on writes, so the off-event of the previously
			// selected toggle cannot overwrite the value.
			if (isOn)
			{
				SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.MemberCount.Value = toggle.GetValue();
			}
		}));

		AverageRankToggleGroup.GetComponentsInChildren<Toggle>(true).ForEach(toggle => toggle.onValueChanged.AddListener(isOn =>
		{
			if (!SingletonMonoBehaviour<RecruitmentBoardManager>.Instance)
			{
				//Destroy済みであれば処理を抜ける
				return;
			}
			
			if (isOn)
			{
				SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.AverageRankCondition.Value = (AppCode.AverageRankCondition)toggle.GetValue();
			}
		}));
	}

	/// <summary>
	/// 画面を表示する
	/// </summary>
	public void Create()
	{
		//左メインメニューと情報を同期させる
		var manager = SingletonMonoBehaviour<RecruitmentBoardManager>.Instance;

		// Setting isOn can raise the listeners added in Start, which write the same value back to
		// the manager.
		MemberCountToggleGroup.GetComponentsInChildren<Toggle>(true).ForEach(toggle => toggle.isOn = manager.MemberCount.Value == toggle.GetValue());
		// The enum is compared as an int, mirroring the cast from the toggle value in Start.
		AverageRankToggleGroup.GetComponentsInChildren<Toggle>(true).ForEach(toggle => toggle.isOn = (int)manager.AverageRankCondition.Value == toggle.GetValue());
		Controller.Create();
	}

	/// <summary>
	/// 画面を閉じる
	/// </summary>
	public void Close()
	{
		Controller.Close();
	}

	protected override void OnLevelWasLoaded()
	{
		Controller.gameObject.SetActive(false);
	}
}
