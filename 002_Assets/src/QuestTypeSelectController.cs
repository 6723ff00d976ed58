/*
 * Drives the quest-type selection screen. Awake wires the main quest, event quest and event
 * schedule buttons to the shared QuestSelectManager, and each OnEnable decides whether the event
 * banner under BannerTransform is shown. The banner appears only outside the tutorial, when
 * QuestSelectApi holds a first banner with a stage master, and while the NTP clock has not passed
 * that stage's EndDate. An expired banner triggers OnLoadEventBanner and stays hidden. Title, back
 * navigation and voice are supplied through overrides read by the base controller and the manager.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// クエストタイプ選択コントローラ
/// </summary>
public class QuestTypeSelectController : AbstractQuestSelectController
{
	/// <summary>
	/// イベントクエストボタン
	/// </summary>
	public Button EventQuest;

	/// <summary>
	/// メインクエストボタン
	/// </summary>
	public Button MainQuest;

	/// <summary>
	/// イベント予定地ボタン
	/// </summary>
	public Button EventSchedule;

	/// <summary>
	/// バナー表示座標
	/// </summary>
	public Transform BannerTransform;

	/// <summary>
	/// バナープレファブ
	/// </summary>
	public GameObject EventStagePrefab;

	/// <summary>
	/// イベントステージプレファブコントローラ
	/// </summary>
	EventQuestSelectPrefabController _controller { get; set; }

	/// <summary>
	/// 有効時のイベント
	/// </summary>
	private void OnEnable()
	{
		base.OnEnable();

		//イベントバナー時
		var firstBannerDto = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.FirstBannerDto;
		if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial == false 
			&& firstBannerDto != null
			&& firstBannerDto.EventStageMasterDto != null)
		{
			//Ntpを取得してNull回避
			var date = SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
			// The comparison is strictly later than EndDate, so a time equal to EndDate still
			// shows the banner.
			if (date > firstBannerDto.EventStageMasterDto.EndDate)
			{
				//アセットバンドルのキャッシュ削除（バナー用）
				SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.OnLoadEventBanner();
				BannerTransform.gameObject.SetActive(false);
				// Returning here skips creating or refreshing the banner prefab for an expired
				// event.
				return;
			}
			BannerTransform.gameObject.SetActive(true);
			// The banner prefab is instantiated once and kept in _controller, so no duplicate
			// banners stack under BannerTransform; later enables reuse it and only refresh its
			// data.
			if (_controller == null)
			{
				var prefabObject = Instantiate(EventStagePrefab, Vector3.zero, Quaternion.identity);
				// worldPositionStays false keeps the prefab's local layout relative to the banner
				// parent instead of its world position.
				prefabObject.transform.SetParent(BannerTransform, false);
				_controller = prefabObject.GetComponent<EventQuestSelectPrefabController>();
			}
			_controller.SetData(firstBannerDto.EventStageMasterDto, true);
		}
		else
		{
			BannerTransform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// タイトル
	/// </summary>
	public override string Title
	{
		get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.AppendQuestModeToTitle("クエスト"); }
	}

	public override string SubTitle {
		get { return "クエストタイプ選択"; }
	}

	public override AbstractQuestSelectController PreviousController {
		get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestModeSelect; }
	}

	protected override Voice? PlayVoice {
		get { return Voice.クエストタイプを選択して下さい; }
	}

	public override UnityAction BackButtonAction
	{
		get
		{
			// A new delegate is built on each read, and it passes this controller itself to the
			// manager's OnGoBack.
			return () =>
			{
				SingletonMonoBehaviour<QuestSelectManager>.Instance.OnGoBack(this);
			};
		}
	}

	void Awake()
	{
		//メインクエストボタン押下時
		MainQuest.OnClickResistOverlapAction(() =>
		{
			SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectQuestType(QuestType.メイン);
		});

		//イベントクエストボタン押下時
		EventQuest.OnClickResistOverlapAction(() =>
		{
			SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectQuestType(QuestType.イベント);
		});

		//イベント予定表ボタン押下時
		EventSchedule.OnClickResistOverlapAction(() =>
		{
			SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectSchedule();
		});
	}

}
