/*
 * Builds the Home screen. Start resets shared state, wires the header buttons, unloads cached
 * asset bundles and calls the home API. The response feeds the OnSuccess coroutine, which copies
 * data into GlobalObject, retries asset-bundle setup and then takes one of two paths: a tutorial
 * path that shows the scene and starts a tutorial step, or a normal path that queues voices,
 * badges and deferred notice actions before showing the scene. SwitchPanel swaps between the main
 * view and the two full-screen panels through GlobalNavigatorController, and the news and present
 * flags are kept so badges can be restored when the main view returns.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UIHomeManager : SingletonMonoBehaviour<UIHomeManager>
{
	public CanvasGroup MainCanvasCanvasGroup;

	public GameObject MainPanel;

	public GameObject MenuPanel;

	public GameObject BattleMenuPanel;

	public GameObject ComebackLoginBonusListPanel;

	public Button MailButton;

	public Button PresentBoxButton;

	public Button MenuButton;

	public Button HelpButton;

	public Button ComebackLoginBonusListButton;

	public UIHomePartyPrefabController UIHomePartyPrefabController;

	public UIHomeMenuController UIHomeMenuController;

	public UIHomeBattleMenuController UIHomeBattleMenuController;

	public ComebackLoginBonusListController ComebackLoginBonusListController;

	public GameObject Background;

	public GameObject BackgroundDot;

	public RectTransform MenuContentRectTransform;

	private bool _hasNews;

	private bool _hasPresent;

	/// <summary>
	/// Static, so the Everyplay setup in Start runs only once per process, not once per visit to
	/// Home.
	/// </summary>
	private static bool _everyPlayInitilized;

	/// <summary>
	/// Set true once home data has been applied: after the tutorial starts, or on the normal path
	/// before the badges and notices are prepared.
	/// </summary>
	public static bool Ready;

	/// <summary>
	/// Filled in OnSuccess in the order the checks run (news, present, timeline, talk, friend
	/// request), and played in that order by OnCompleteShowScene.
	/// </summary>
	private readonly System.Collections.Generic.List<Voice> _playVoices = new System.Collections.Generic.List<Voice>();

	private void Start()
	{
		BgmController.Play(BGM.ホームテーマ);
		if (!_everyPlayInitilized)
		{
			_everyPlayInitilized = true;
			if (EveryplayController.Instance)
			{
				EveryplayController.Instance.Initialize();
			}
		}
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
		if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial && TutorialStateManager.Instance)
		{
			MailButton.enabled = false;
			PresentBoxButton.enabled = false;
			HelpButton.enabled = false;
			MenuButton.enabled = false;
			UIHomeBattleMenuController.BattleMenuCanvasCanvasGroup.interactable = false;
		}
		// Action point healing stays off while Home loads; only the normal path of OnSuccess turns
		// it back on, after the scene has been shown.
		ActionPointHealer.Enable = false;
		SingletonMonoBehaviour<NtpDateTime>.Instance.Sync();
		// The stored preference is removed on every visit to Home if it is present.
		if (PlayerPrefs.HasKey("fbSP.RH%eEek@#6#"))
		{
			PlayerPrefs.DeleteKey("fbSP.RH%eEek@#6#");
		}
		// Each of these three buttons loads its own scene and passes a callback that loads
		// HomeScene.
		MailButton.OnClickLoadScene("NewsScene", delegate
		{
			SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
		});
		PresentBoxButton.OnClickLoadScene("PresentBoxScene", delegate
		{
			SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
		});
		HelpButton.OnClickLoadScene("HelpScene", delegate
		{
			SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
		});
		MenuButton.OnClickResistOverlapAction(delegate
		{
			SwitchPanel(Panel.Menu);
		}, 2f);
		ComebackLoginBonusListButton.OnClickResistOverlapAction(delegate
		{
			SwitchPanel(Panel.ComebackLoginBonus);
		}, 2f);
		// Every character icon bundle recorded as loaded is unloaded, then the list is cleared so
		// later loads start from an empty record.
		CharacterAssetBundle.LoadedCharacterIcons.ForEach(delegate(string x)
		{
			AssetBundleManager.UnloadAssetBundle(x);
		});
		CharacterAssetBundle.LoadedCharacterIcons.Clear();
		// Each static prefab cache is cleared together with its bundle, so no cache entry outlives
		// the asset bundle it came from.
		CharacterIconController.Cached.Clear();
		AssetBundleManager.UnloadAssetBundle("common/item/evolution");
		EvolutionItemPrefabController.Cached.Clear();
		AssetBundleManager.UnloadAssetBundle("common/item/plus");
		PlusItemIconPrefabController.Cached.Clear();
		AssetBundleManager.UnloadAssetBundle("common/item/questticket");
		QuestTicketPrefabController.Cached.Clear();
		RequestApi();
	}

	private void RequestApi()
	{
		// On failure, RequestApi passes itself to ApiUtil.OnFail as the retry action, so a retry
		// repeats the whole request. On success the response goes to the OnSuccess coroutine.
		ObservableAPI.GetApiAsync<Burst.Shared.Dto.Home.HomeDto>("api/HomeApi/Get").Subscribe(delegate(Burst.Shared.Dto.Home.HomeDto data)
		{
			StartCoroutine(OnSuccess(data));
		}, delegate(System.Exception ex)
		{
			ApiUtil.OnFail(ex, RequestApi);
		});
	}

	/// <summary>
	/// Once Home is shown, the queued voices play in order and the latest queued notice opens;
	/// the login bonus screen opens the next one when it closes.
	/// </summary>
	private void OnCompleteShowScene()
	{
		if (_playVoices.Count > 0)
		{
			base.gameObject.PlayVoiceAsync(_playVoices.ToArray()).Subscribe();
		}
		if (0 < SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Count)
		{
			SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Pop()();
		}
	}

	private System.Collections.IEnumerator OnSuccess(Burst.Shared.Dto.Home.HomeDto data)
	{
		// A null response ends the coroutine silently: the scene is not shown and Ready is not set
		// here.
		if (data == null)
		{
			yield break;
		}
		SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem = data.FlexibleAppSettingsItem;
		SingletonMonoBehaviour<GlobalObject>.Instance.StoreUrl = data.StoreUrl;
		SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.ActionPoint = data.ActionPoint;
		SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.ActionPointLastHealTime = data.ActionPointLastHealTime;
		SingletonMonoBehaviour<GlobalObject>.Instance.EventNotice = data.EventNotice;
		// Kept as fields rather than locals because SwitchPanel reads them to restore the badges
		// when the main view comes back.
		_hasNews = 0 < data.NewsCount;
		_hasPresent = 0 < data.PresentCount;
		bool initFailed = false;
		// AssetBundleManager.Initialize is wrapped with a retry count of 3 and a 2-second delay.
		// If it still fails, initFailed stops this run and ApiUtil.OnFail gets a retry that
		// restarts OnSuccess with the same data. That restart also copies the GlobalObject fields
		// again.
		yield return UniRx.Observable.StartAsCoroutine(UniRx.Observable.OnErrorRetry(AssetBundleManager.Initialize(), delegate(System.Exception ex)
		{
		}, 3, System.TimeSpan.FromSeconds(2.0)), delegate
		{
		}, delegate(System.Exception ex)
		{
			initFailed = true;
			ApiUtil.OnFail(ex, delegate
			{
				StartCoroutine(OnSuccess(data));
			});
		});
		if (initFailed)
		{
			yield break;
		}
		Burst.Shared.Dto.User.UserDeckDto[] userDecks = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks;
		// With no decks, the party view is left untouched. Otherwise the current deck is used, or
		// the first deck if no id matches. For example, with deck ids 1 and 2 and CurrentDeckId 5,
		// deck 1 is shown.
		if (System.Linq.Enumerable.Any(userDecks))
		{
			int currentDeckId = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId;
			Burst.Shared.Dto.User.UserDeckDto userDeck = System.Linq.Enumerable.FirstOrDefault(userDecks, (Burst.Shared.Dto.User.UserDeckDto x) => x.DeckId == currentDeckId) ?? System.Linq.Enumerable.First(userDecks);
			UIHomePartyPrefabController.Set(userDeck);
		}
		UIHomeBattleMenuController.Set(data.HomeBattleNotice, data.FlexibleAppSettingsItem.IsOpenQuest, data.FlexibleAppSettingsItem.IsOpenRaid, data.FlexibleAppSettingsItem.IsOpenArena, data.FlexibleAppSettingsItem.IsOpenGvG);
		SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.SwitchButtons(data.FlexibleAppSettingsItem.IsOpenShop, data.FlexibleAppSettingsItem.IsOpenGacha, data.IsOpenSaleShop, data.IsOpenQuestTicketShop, data.IsOpenCharacterExchange, data.IsFusionProbabilityUp, data.IsPlusProbabilityUp);
		UIHomeMenuController.SwitchButtons(data.IsOpenInductionBanner);
		ComebackLoginBonusListButton.gameObject.transform.parent.gameObject.SetActive(data.IsComebackLoginBonus);
		// The tutorial path returns before friends, badges, voices, notices and history reset are
		// handled, and it leaves ActionPointHealer disabled.
		if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial && TutorialStateManager.Instance)
		{
			ClientTutorialState state;
			switch (SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus)
			{
			case Burst.Shared.Common.AppCode.TutorialState.Gacha:
				state = ClientTutorialState.ホームからダイヤガチャへサブメニュー開く;
				break;
			case Burst.Shared.Common.AppCode.TutorialState.PartyFusion:
				state = ClientTutorialState.ホームから強化合成へサブメニュー開く;
				break;
			case Burst.Shared.Common.AppCode.TutorialState.PartyMemberChange:
				// This state does not stay on Home: it jumps to PartyFusionScene without showing
				// this scene or setting Ready.
				SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyFusionScene");
				yield break;
			case Burst.Shared.Common.AppCode.TutorialState.QuestTop:
				state = ClientTutorialState.ホームのバトルメニュー開く;
				break;
			// Any other tutorial status shows an error notice whose button loads TopScene.
			default:
				NoticeManager.Instance.Error(string.Join(System.Environment.NewLine, "データ不整合を検出しました。", "TOPへ戻ります。"), delegate
				{
					SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TopScene");
				}, "TOPへ");
				yield break;
			}
			yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
			// Disabled again after ShowScene, in addition to the same step in Start, before the
			// tutorial step begins.
			UIHomeBattleMenuController.BattleMenuCanvasCanvasGroup.interactable = false;
			SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(state);
			Ready = true;
			yield break;
		}
		Ready = true;
		SingletonMonoBehaviour<GlobalObject>.Instance.FriendUids = data.FriendUids;
		// A bool passed as the scene parameter overrides the stored HomeShowMenu flag. It must be
		// read before GlobalSceneHistory.Reset below clears the history.
		if (GlobalSceneHistory.SceneParameter != null && GlobalSceneHistory.SceneParameter is bool showMenu)
		{
			SingletonMonoBehaviour<GlobalObject>.Instance.HomeShowMenu = showMenu;
		}
		if (SingletonMonoBehaviour<GlobalObject>.Instance.HomeShowMenu)
		{
			SwitchPanel(Panel.Menu);
		}
		if (_hasNews)
		{
			MailButton.GetComponent<Animator>().SetBool("Badge", value: true);
			_playVoices.Add(Voice.新しいお知らせが届いています);
		}
		if (_hasPresent)
		{
			PresentBoxButton.GetComponent<Animator>().SetBool("Badge", value: true);
			_playVoices.Add(Voice.新しいギフトが届いています);
		}
		if (data.HasTimelineNewComment)
		{
			_playVoices.Add(Voice.タイムラインに新しい書き込みがあります);
		}
		if (data.HasTeamTimelineNewComment)
		{
			SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.TeamTimelineButton.GetComponent<ButtonBalloonController>().Set("新着あり");
		}
		if (data.HasTalkUnRead)
		{
			_playVoices.Add(Voice.トークリストに新しいメッセージがあります);
			SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.TalkButton.GetComponent<ButtonBalloonController>().Set("新着あり");
		}
		if (data.HasFriendApply)
		{
			_playVoices.Add(Voice.フレンド申請が来ています);
			SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.FriendListButton.GetComponent<ButtonBalloonController>().Set("新着あり");
		}
		// A new friend only sets the balloon and queues no voice, unlike a friend request.
		if (data.HasNewFriend)
		{
			SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.FriendListButton.GetComponent<ButtonBalloonController>().Set("新着あり");
		}
		GlobalSceneHistory.Reset();
		if (data.HomeGvGNotice != null)
		{
			SingletonMonoBehaviour<GlobalObject>.Instance.GvGNotice = data.HomeGvGNotice.NoticeEntry;
		}
		// HomeBattleNotice and its GvG entry are dereferenced without a null check; only the
		// recovery name is tested.
		if (!string.IsNullOrEmpty(data.HomeBattleNotice.GvG.NoticeRecoveryName))
		{
			// HomeNoticeActions is popped, so the last action pushed is the first to run. If all
			// of them apply, the limited-shop event notice is pushed last and opens first, and the
			// GvG recovery notice is pushed first and runs last.
			SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Push(delegate
			{
				NoticeManager.Instance.CreateNoticeShort("聖戦パーティ復活", string.Format("<color=yellow>{0}</color>さんが{1}全滅したあなたのパーティを{1}ダイヤで回復してくれました！{1}{1}さっそく聖戦を再開しましょう。", data.HomeBattleNotice.GvG.NoticeRecoveryName, System.Environment.NewLine), string.Format("聖戦{0}TOPへ", System.Environment.NewLine), delegate
				{
					SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
				}, "保留");
			});
		}
		if (data.GachaPointByQuest != null)
		{
			SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Push(delegate
			{
				// The current points are read when the notice opens, not when it is queued. The
				// total is capped at MaxGachaPoint: with 90 points, a gain of 20 and a cap of 100,
				// afterGachaPoint is 100.
				int gachaPoint = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint;
				long afterGachaPoint = ((AppCode.MaxGachaPoint >= gachaPoint + data.GachaPointByQuest.HelperGotGachaPoint) ? (gachaPoint + data.GachaPointByQuest.HelperGotGachaPoint) : AppCode.MaxGachaPoint);
				// A gain of zero or less shows only the usage count; otherwise the text adds the
				// gain and a before-to-after line.
				string text = ((data.GachaPointByQuest.HelperGotGachaPoint <= 0) ? $"{data.GachaPointByQuest.HelperUsedCount}回選ばれました" : string.Join(System.Environment.NewLine, $"{data.GachaPointByQuest.HelperUsedCount}回選ばれて", $"{data.GachaPointByQuest.HelperGotGachaPoint}pt獲得しました", string.Empty, $"{SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint}→<color=yellow>{afterGachaPoint}</color>"));
				NoticeManager.Instance.CreateNoticeShort("助っ人として選択されました", text, "OK", delegate
				{
					// The new point total is stored only when the OK button's callback runs.
					SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint = (int)afterGachaPoint;
				}, string.Empty);
			});
		}
		if (data.UserLoginBonusDto != null)
		{
			SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Push(delegate
			{
				SingletonMonoBehaviour<LoginBonusManager>.Instance.StartLoginBonus(data.UserLoginBonusDto);
			});
			// The login bonus items are created before the scene is shown; only the bonus screen
			// itself is deferred to the notice action.
			yield return StartCoroutine(SingletonMonoBehaviour<LoginBonusManager>.Instance.InstantiateItems(data.UserLoginBonusDto));
		}
		// Event notices are queued only when the server reports they have not been shown today.
		// The checks read GlobalObject.EventNotice, which was set from the same data above.
		if (!data.EventNotice.AlreadyShowToday)
		{
			if (SingletonMonoBehaviour<GlobalObject>.Instance.EventNotice.EventNoticeGacha != null)
			{
				SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Push(delegate
				{
					EventNoticeManager.Instance.Create(EventNoticeType.Gacha);
				});
			}
			if (SingletonMonoBehaviour<GlobalObject>.Instance.EventNotice.EventNoticeLimitedShops != null)
			{
				SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Push(delegate
				{
					EventNoticeManager.Instance.Create(EventNoticeType.LimitedShop);
				});
			}
		}
		// Voices, the first notice and healing start only after ShowScene has finished.
		yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
		OnCompleteShowScene();
		ActionPointHealer.Enable = true;
	}

	/// <summary>
	/// Every case starts a GlobalNavigatorController.SwitchPanel coroutine with lists of objects to
	/// hide and show, title strings and callbacks.
	/// </summary>
	private void SwitchPanel(Panel nextPanel)
	{
		switch (nextPanel)
		{
		case Panel.Main:
		{
			GlobalNavigatorController navigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
			GameObject[] showObjects = new GameObject[4] { MainPanel, UIHomeBattleMenuController.gameObject, Background, BackgroundDot };
			// Hides both full-screen panels and shows the main view. The first callback tags the
			// battle menu "CanvasGroup" again; the last one restores the Badge animator flags from
			// the stored fields.
			StartCoroutine(navigator.SwitchPanel(new GameObject[2] { MenuPanel, ComebackLoginBonusListPanel }, showObjects, string.Empty, string.Empty, null, delegate
			{
				UIHomeBattleMenuController.gameObject.tag = "CanvasGroup";
			}, null, delegate
			{
				if (_hasNews)
				{
					MailButton.GetComponent<Animator>().SetBool("Badge", value: true);
				}
				if (_hasPresent)
				{
					PresentBoxButton.GetComponent<Animator>().SetBool("Badge", value: true);
				}
			}));
			break;
		}
		case Panel.Menu:
		{
			GlobalNavigatorController navigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
			GameObject[] hideObjects = new GameObject[4] { MainPanel, UIHomeBattleMenuController.gameObject, Background, BackgroundDot };
			// The first callback routes back through SwitchPanel(Panel.Main). The second resets
			// the menu content's local y position to 0 and untags the battle menu while it is
			// hidden.
			StartCoroutine(navigator.SwitchPanel(hideObjects, new GameObject[1] { MenuPanel }, "その他メニュー", string.Empty, delegate
			{
				SwitchPanel(Panel.Main);
			}, delegate
			{
				MenuContentRectTransform.localPosition = new Vector3(MenuContentRectTransform.localPosition.x, 0f, MenuContentRectTransform.localPosition.z);
				UIHomeBattleMenuController.gameObject.tag = "Untagged";
			}));
			break;
		}
		case Panel.ComebackLoginBonus:
		{
			GlobalNavigatorController navigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
			GameObject[] hideObjects = new GameObject[4] { MainPanel, UIHomeBattleMenuController.gameObject, Background, BackgroundDot };
			// Same flow as the menu case, but it shows the comeback login bonus panel. It also
			// resets the menu content's y position.
			StartCoroutine(navigator.SwitchPanel(hideObjects, new GameObject[1] { ComebackLoginBonusListPanel }, "カムバックログインボーナス", string.Empty, delegate
			{
				SwitchPanel(Panel.Main);
			}, delegate
			{
				MenuContentRectTransform.localPosition = new Vector3(MenuContentRectTransform.localPosition.x, 0f, MenuContentRectTransform.localPosition.z);
				UIHomeBattleMenuController.gameObject.tag = "Untagged";
			}));
			break;
		}
		}
	}

	private void OnDestroy()
	{
		// The Home visit is recorded in scene history only if the GlobalObject singleton still
		// exists.
		if (SingletonMonoBehaviour<GlobalObject>.Instance)
		{
			GlobalSceneHistory.AddHistory("HomeScene");
		}
		// Called after the history update so the base singleton cleanup runs last.
		base.OnDestroy();
	}

	private enum Panel
	{
		Main,
		Menu,
		ComebackLoginBonus
	}
}
