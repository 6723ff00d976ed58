/*
 * Drives the GvG first-round screen: it waits for the API controller to load round data, picks the
 * first panel to show, and moves between panels through the global navigator. When a battle is
 * created, joined or resumed, it connects to Photon, creates or joins a room, and records the
 * battle member state. It then builds data-holder objects for the battle, unloads cached icon
 * bundles and loads the pre-battle scene. The chosen quest, helper, deck, ticket and current
 * battle live in public properties, which the panel controllers and the battle flow read and set
 * between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.GvGScene.PhotonVersion.FirstRound;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.User;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// GvG第一回戦マネージャークラス
/// </summary>
public partial class UIGvGFirstRoundManager : SingletonMonoBehaviour<UIGvGFirstRoundManager>
{
	#region フィールド

	/// <summary>
	/// メインパネルコントローラ
	/// </summary>
	public UIGvGFirstRoundMainController MainController;

	/// <summary>
	/// 戦況パネルコントローラ
	/// </summary>
	public UIGvGFirstRoundWarSituationController SituationController;

	/// <summary>
	/// チーム構成確認パネルコントローラー
	/// </summary>
	public UIGvGFirstRoundTeamMemberSelectController TeamMemberSelectController;

	/// <summary>
	/// パーティ選択パネルコントローラー
	/// </summary>
	public UIGvGFirstRoundPartySelectController PartySelectController;

	/// <summary>
	/// APIコントローラ
	/// </summary>
	public GvGFirstRoundApiController ApiController;

	/// <summary>
	/// キャラクター詳細画面Prefab
	/// </summary>
	public GameObject CharacterDetailPrefab;

	#endregion

	#region プロパティ

	/// <summary>
	/// キャラクター詳細コントローラ
	/// </summary>
	public CharacterDetailPrefabController CharacterDetail { get; private set; }

	/// <summary>
	/// 前回開始クエストマスタ
	/// </summary>
	public GvGFirstQuestMasterDto SelectedMasterDto { get; set; }

	/// <summary>
	/// 前回選択したヘルパー
	/// </summary>
	public QuestHelperDto SelectedHelperDto { get; set; }

	/// <summary>
	/// 前回選択したデッキId
	/// </summary>
	public int SelectedDeckId { get; set; }

	/// <summary>
	/// バトルに使用するクエストチケット
	/// </summary>
	public UserEquipQuestTicketDto CurrentTicketDto { get; set; }

	/// <summary>
	/// 現在のバトル情報Dto ※途中から参加する時はこの値をセットすること ※バトル後もこの値をセットすること
	/// </summary>
	public UserGvGFirstBattleDto CurrentBattleDto { get; set; }

	/// <summary>
	/// ロビールーム
	/// </summary>
	public GameObject PhotonLobby { get; set; }

	/// <summary>
	/// Created on first use in ConnectPhotonLobby and reused after that; its Lobby, Room and Events
	/// components are kept alive across the scene change by LoadBattleScene.
	/// </summary>
	public GvGFirstRoundPhotonManager GvGFirstRoundPhotonManager { get; set; }

	#endregion

	#region メソッド

	/// <summary>
	/// Maps area ids 1 to 4 to EASY, NORMAL, HARD and VERY HARD; any other id, such as 0 or 5,
	/// returns an empty string. LoadBattleScene uses the result as the last selected area name.
	/// </summary>
	public string GetDifficultText(int areaId)
	{
		var difficult = string.Empty;
		switch (areaId)
		{
			case 1:
				difficult = "EASY";
				break;
			case 2:
				difficult = "NORMAL";
				break;
			case 3:
				difficult = "HARD";
				break;
			case 4:
				difficult = "VERY HARD";
				break;
		}
		return difficult;
	}

	/// <summary>
	/// Unity runs this as a coroutine. It starts the load, then polls once per frame until
	/// FirstRoundDto is set; if the load never sets it, no panel is ever shown.
	/// </summary>
	private IEnumerator Start()
	{
		ApiController.OnLoad(false);

		while (ApiController.FirstRoundDto == null)
		{
			yield return null;
		}

		UIAbstractGvGFirstRoundController controller = MainController;
		// For a second-battle entry, a null helper list sends the player to party select and a
		// non-null one to team member select. The quest is the first master, and First() throws if
		// there are none. Otherwise the ticket is the current user's first ticket, which throws if
		// the user is missing from the team or holds no ticket.
		if (ApiController.FirstRoundDto.IsSecondBattleEntry)
		{
			if (ApiController.FirstRoundDto.HelperDtos == null)
			{
				controller = PartySelectController;
			}
			else
			{
				controller = TeamMemberSelectController;
			}
			SelectedMasterDto = ApiController.FirstRoundDto.GvGFirstMasterDto.QuestMasterDtos.First();
		}
		else
		{
			CurrentTicketDto = ApiController.FirstRoundDto.TeamGvGDto.UserGvGDtos
				.First(x => x.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.Uid).QuestTicketDtos.First();
		}

		// The chosen controller's title, subtitle and back action go to the global navigator
		// before ShowScene starts as its own coroutine.
		controller.gameObject.SetActive(true);

		// ナビゲーター設定
		SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = controller.Title;
		SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageSubTitle = controller.SubTitle;
		SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SubscribedBackButtonAction = controller.BackButtonAction;
		StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());

		// キャラクタ詳細
		var characterDetailObject = (GameObject)Instantiate(CharacterDetailPrefab, Vector3.zero, Quaternion.identity);
		// The detail view is created once per scene, under this object with its local layout kept.
		// Being last sibling makes it draw above the other panels, and it stays hidden until
		// ShowCharacterDetail switches to it. CharacterDetail stays null until Start gets here.
		characterDetailObject.transform.SetParent(gameObject.transform, false);
		characterDetailObject.transform.SetAsLastSibling();
		CharacterDetail = characterDetailObject.GetComponent<CharacterDetailPrefabController>();
		characterDetailObject.SetActive(false);
	}

	/// <summary>
	/// 次へボタンクリック処理
	/// </summary>
	/// <param name="selfController"></param>
	public void OnGoNextPanel(UIAbstractGvGFirstRoundController selfController)
	{
		// Hides the calling panel and shows its NextController under the next panel's title and
		// back action. OnGoBackPanel does the same with PreviousController, so each link must be
		// set on the calling controller.
		StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
			new[] { selfController.gameObject },
			new[] { selfController.NextController.gameObject },
			selfController.NextController.Title, selfController.NextController.SubTitle,
			selfController.NextController.BackButtonAction));
	}

	/// <summary>
	/// 前へボタンクリック処理
	/// </summary>
	/// <param name="selfController"></param>
	public void OnGoBackPanel(UIAbstractGvGFirstRoundController selfController)
	{
		StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
			new[] { selfController.gameObject },
			new[] { selfController.PreviousController.gameObject },
			selfController.PreviousController.Title, selfController.PreviousController.SubTitle,
			selfController.PreviousController.BackButtonAction));
	}

	/// <summary>
	/// Always switches from the main panel, whichever panel is visible, to the war situation panel.
	/// </summary>
	public void OnGoWarSituationPanel()
	{
		StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
			new[] { MainController.gameObject },
			new[] { SituationController.gameObject },
			SituationController.Title, SituationController.SubTitle,
			SituationController.BackButtonAction));
	}

	/// <summary>
	/// 通知REST
	/// </summary>
	public void CreateNoticeRecovery()
	{
		// Returns with no notice when no one is named as the recoverer or the current user has no
		// first battle id. Otherwise it looks up the matching team battle, and First() throws if
		// that id is absent.
		var dto = ApiController.FirstRoundDto;
		var restartBattleId = dto.TeamGvGDto.UserGvGDtos.First(x => x.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.Uid).FirstBattleId;
		if (string.IsNullOrEmpty(dto.NoticeRecoveryName) || !restartBattleId.HasValue)
		{
			return;
		}
		var battleId = restartBattleId.Value;
		var mineBattleData = dto.TeamGvGBattleDtos.First(x => x.FirstBattleId == battleId); //自分が参加しているバトルのDto
		NoticeManager.Instance.CreateNoticeShort("戦闘中の聖戦",
												 string.Format(
													 "<color=yellow>{0}</color>さんが{1}全滅したあなたのパーティを{1}ダイヤで回復してくれました！{1}{1}さっそく戦闘を再開しましょう。",
													 dto.NoticeRecoveryName, Environment.NewLine), "戦闘を再開", () =>
													 {
														 // Accepting clears the selected quest and points
														 // CurrentBattleDto at the user's own battle, so the
														 // restart works on that battle and not on a stale
														 // one.
														 SelectedMasterDto = null;
														 CurrentBattleDto = mineBattleData;
														 OnClickBattleRestart(false);
													 }, "保留");
	}

	/// <summary>
	/// キャラクター詳細を表示
	/// </summary>
	/// <param name="panel">移動前パネル</param>
	/// <param name="userEquipCharacter"></param>
	/// <param name="nextPanel">移動先パネル</param>
	public void ShowCharacterDetail(GameObject panel, UserEquipCharacterDto userEquipCharacter, Panel nextPanel)
	{
		var navigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
		// Moves from the given panel to the detail view, titled with no subtitle and no back
		// action. The two callbacks hide the global footer and fill the view with the character;
		// closing the view calls SwitchPanel with nextPanel.
		StartCoroutine(navigator.SwitchPanel(new[] { panel }, new[] { CharacterDetail.gameObject }, "キャラクター詳細", string.Empty, null,
			() =>
			{
				SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
			}, () =>
			{
				CharacterDetail.Set(userEquipCharacter, () =>
				{
					SwitchPanel(nextPanel);
				}, false);
			}));
	}

	/// <summary>
	/// パネル切り替え
	/// </summary>
	/// <param name="nextPanel"></param>
	public void SwitchPanel(Panel nextPanel)
	{
		// Only handles leaving the character detail view. GvGTeamMemberConfirm returns to
		// MainController and GvGTeamMemberSelect to TeamMemberSelectController, and both show the
		// footer again; any other value does nothing.
		switch (nextPanel)
		{
			case Panel.GvGTeamMemberConfirm:
				StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
					new[] { CharacterDetail.gameObject }, new[] { MainController.gameObject }, MainController.Title,
					MainController.SubTitle, MainController.BackButtonAction, () =>
					{
						SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
					}));
				break;
			case Panel.GvGTeamMemberSelect:
				StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
					new[] { CharacterDetail.gameObject }, new[] { TeamMemberSelectController.gameObject }, 
					TeamMemberSelectController.Title,
					TeamMemberSelectController.SubTitle, TeamMemberSelectController.BackButtonAction, () =>
					{
						SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
					}));
				break;
		}
	}

	/// <summary>
	/// The deck id is stored first so the later steps can read it. A second-battle entry goes
	/// through the API entry call with the selected helper; otherwise a new battle is created.
	/// </summary>
	public void OnClickBattleStart(int selectedDeckId)
	{
		SelectedDeckId = selectedDeckId;

		if (ApiController.FirstRoundDto.IsSecondBattleEntry)
		{
			ApiController.OnLoadEntry(SelectedDeckId, SelectedHelperDto);
		}
		else
		{
			LoadCreateBattle();
		}
	}

	/// <summary>
	/// BattleLobbyに接続しマスターサーバーに接続できたか
	/// </summary>
	/// <returns></returns>
	private IEnumerator ConnectPhotonLobby()
	{
		// The manager is reused if it still exists, using Unity's destroyed-object check. The
		// lobby object is rebuilt on every call, and destroying the old one also removes any
		// components attached to it.
		if (!GvGFirstRoundPhotonManager)
		{
			var managerObject = new GameObject("RaidBattlePhotonManager");
			GvGFirstRoundPhotonManager = managerObject.AddComponent<GvGFirstRoundPhotonManager>();
		}
		if (PhotonLobby)
		{
			Destroy(PhotonLobby);
		}
		PhotonLobby = new GameObject {name = "PhotonLobby"};
		GvGFirstRoundPhotonManager.Lobby = PhotonLobby.gameObject.AddComponent<GvGFirstRoundPhotonLobby>();

		// Waits half a second, then every frame until Photon reports a connection; there is no
		// timeout.
		yield return new WaitForSeconds(.5f);
		while (!PhotonNetwork.connected)
		{
			yield return null;
		}

		// Room and Events sit on the lobby object, so destroying an old lobby above makes Room
		// test as missing, and both are added again to the new lobby.
		if (!GvGFirstRoundPhotonManager.Room)
		{
			GvGFirstRoundPhotonManager.Room = PhotonLobby.gameObject.AddComponent<GvGFirstRoundPhotonRoom>();
			GvGFirstRoundPhotonManager.Events = PhotonLobby.gameObject.AddComponent<GvGFirstRoundPhotonEvents>();
		}
		yield return new WaitForEndOfFrame();

		// Finishes only once Photon reports it is inside the lobby, again with no timeout.
		while (!PhotonNetwork.insideLobby)
		{
			yield return null;
		}
	}

	/// <summary>
	/// フォトンルーム生成
	/// </summary>
	/// <param name="raidId"></param>
	/// <param name="deckId"></param>
	/// <returns></returns>
	private IEnumerator CreatePhotonRoom(long raidId, int deckId)
	{
		// The deck must exist in the user's decks or First() throws. The room is created for the
		// given battle id, and the coroutine waits until Photon reports being in the room.
		var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == deckId);
		GvGFirstRoundPhotonManager.Room.CreateRoom(raidId, userDeck);

		while (!PhotonNetwork.inRoom)
		{
			yield return null;
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// 作成成功処理
	/// </summary>
	/// <param name="response"></param>
	/// <param name="isHost"></param>
	/// <param name="deckId"></param>
	/// <param name="helper"></param>
	private void OnSuccessCreate(BattleApiModel response, bool isHost, int deckId, QuestHelperDto helper)
	{
		// A time-up response ends loading and shows the error; OK loads GvGTopScene and no room is
		// created.
		if (response.IsTimeUp)
		{
			SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
			NoticeManager.Instance.CreateNoticeShort("失敗", response.ErrorMessage,
				"OK", () =>
				{
					SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
				}, string.Empty, null);
			return;
		}
		if (isHost)
		{
			// ホスト
			if (helper != null)
			{
				//ヘルパーを呼んだ場合、フレンドポイントをセッティング
				var userPoint = (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint + helper.FriendPoint) <= MaxGachaPoint
									 ? (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint + helper.FriendPoint)
									 : MaxGachaPoint;
				// The friend points are capped at MaxGachaPoint. With a cap of 1000, 990 plus 20
				// gives 1000, while 900 plus 20 gives 920.
				SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint = userPoint;
			}
			// Room creation and scene loading go to StartCoroutineContinue in that order.
			// LoadBattleScene also waits until the player is in the room on its own.
			IEnumerator createPhotonInfo = CreatePhotonRoom(response.BattleId, deckId);
			var loadBattleScene = LoadBattleScene(response, false, true, deckId);
			this.StartCoroutineContinue(new[] { createPhotonInfo, loadBattleScene });
		}
		else
		{
			if (helper != null)
			{
				//ヘルパーを呼んだ場合、フレンドポイントをセッティング
				var userPoint = (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint + helper.FriendPoint) <= MaxGachaPoint
					                 ? (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint + helper.FriendPoint)
					                 : MaxGachaPoint;
				SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.GachaPoint = userPoint;
			}
			//非ホスト
			var joinRoom = this.ConvertToCoroutine(() => GvGFirstRoundPhotonManager.Room.JoinRoom(CurrentBattleDto, deckId));
			var loadBattleScene = LoadBattleScene(response, false, false, deckId);
			this.StartCoroutineContinue(new[] { joinRoom, loadBattleScene });
		}
	}

	/// <summary>
	/// バトル再開処理
	/// </summary>
	/// <param name="response"></param>
	/// <param name="battleDto"></param>
	/// <param name="deckId"></param>
	private void OnSuccessRestart(BattleApiModel response, UserGvGFirstBattleDto battleDto, int deckId)
	{
		// Rejoins the given battle's room. The player counts as host only when the battle's host
		// uid equals the current user's uid.
		var joinRoom = this.ConvertToCoroutine(() => GvGFirstRoundPhotonManager.Room.ReJoinRoom(battleDto));
		var loadBattleScene = LoadBattleScene(response, true, battleDto.HostUid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid, deckId);

		this.StartCoroutineContinue(new[] { joinRoom, loadBattleScene });
	}

	/// <summary>
	/// バトルシーンを読み込む
	/// </summary>
	/// <param name="response"></param>
	/// <param name="isRestart">バトル再開かどうか</param>
	/// <param name="isHost">ホストかどうか</param>
	/// <param name="deckId"></param>
	/// <returns></returns>
	private IEnumerator LoadBattleScene(BattleApiModel response, bool isRestart, bool isHost, int deckId)
	{
		// Copies the settings and the stage and difficulty names into the global object for the
		// next scene to read.
		SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem = response.FlexibleAppSettingsItem;
		// 最終選択ステージ情報設定
		SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedStageName = response.QuestMaster.QuestName;
		SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedAreaName = GetDifficultText(response.QuestMaster.AreaId);

		// アセットバンドル初期化
		var initFailed = false;
		// Asset bundle setup is retried up to three times, two seconds apart. If it still fails,
		// the flag stops this run and ApiUtil.OnFail gets a callback that restarts the whole
		// coroutine with the same arguments.
		yield return AssetBundleManager.Initialize()
				.OnErrorRetry((Exception ex) => {}, 3, TimeSpan.FromSeconds(2))
				.StartAsCoroutine(_ => { }, ex =>
				{
					// リトライ三回してダメならタイトルへ
					initFailed = true;
					ApiUtil.OnFail(ex, () => StartCoroutine(LoadBattleScene(response, isRestart, isHost, deckId)), true, false);
				});
		if (initFailed)
		{
			yield break;
		}

		// フォトンルーム入り切るまで待つ
		while (!PhotonNetwork.inRoom)
		{
			yield return null;
		}
		yield return new WaitForEndOfFrame();
		// Photon message dispatch is paused once the room is entered, so room messages are not
		// handled while the scene changes. The manager and its three components are kept alive
		// across the load.
		PhotonNetwork.isMessageQueueRunning = false;

		DontDestroyOnLoad(GvGFirstRoundPhotonManager);
		DontDestroyOnLoad(GvGFirstRoundPhotonManager.Lobby);
		DontDestroyOnLoad(GvGFirstRoundPhotonManager.Room);
		DontDestroyOnLoad(GvGFirstRoundPhotonManager.Events);

		var userId = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
		// The battle data and ranking holders are new scene objects filled from the response,
		// including the battle end time as the ranking time limit.
		var battleDataObject = new GameObject("BattleData");
		var battleDataHolder = battleDataObject.AddComponent<BattleDataHolder>();
		battleDataHolder.SetData(userId, response);

		var raidInstance = new GameObject("RaidRankingData");
		var rankingDataHolder = raidInstance.AddComponent<RaidRankingDataHolder>();
		rankingDataHolder.TimeLimit = response.RaidEndDateTime;

		UserDeckDto userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == deckId);
		// The leader is the filled slot with the lowest position. With position 1 empty and
		// positions 2 and 3 filled, position 2's character is chosen; a deck with no filled slot
		// makes First() throw.
		UserEquipCharacterDto leaderDto = userDeck.UserDeckDetails.Where(x => x.EquipCharacterId > 0).OrderBy(x => x.DeckPositionId).First().UserEquipCharacter;

		// A new battle started by the host replaces CurrentBattleDto with a one-member battle
		// holding the host at zero points. In every other case CurrentBattleDto must already be
		// set; the user is added only if missing, so rejoining never adds a duplicate member.
		if (!isRestart && isHost)
		{
			var userInfo = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
			var gvgFirstBattleDto = new UserGvGFirstBattleDto();
			gvgFirstBattleDto.FirstBattleId = response.BattleId;
			gvgFirstBattleDto.HostUid = userInfo.Uid;
			gvgFirstBattleDto.BattleMemberDtos = new List<UserGvGFirstBattleMemberDto>
			{
				new UserGvGFirstBattleMemberDto
				{
					FirstBattleId = response.BattleId,
					JoinUid = userInfo.Uid,
					NickName = userInfo.Nickname,
					Rank = userInfo.Rank,
					HolyPoint = 0,
					LeaderDto = leaderDto
				}
			}.ToArray();
			var currentRaidBattleDto = gvgFirstBattleDto;
			CurrentBattleDto = currentRaidBattleDto;
		}
		else
		{
			var userInfo = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
			if (CurrentBattleDto.BattleMemberDtos.All(x => x.JoinUid != userInfo.Uid))
			{
				var memberDtos = CurrentBattleDto.BattleMemberDtos.ToList();
				memberDtos.Add(new UserGvGFirstBattleMemberDto
				{
					FirstBattleId = CurrentBattleDto.FirstBattleId,
					JoinUid = userInfo.Uid,
					NickName = userInfo.Nickname,
					Rank = userInfo.Rank,
					HolyPoint = 0,
					LeaderDto = leaderDto
				});
				CurrentBattleDto.BattleMemberDtos = memberDtos.ToArray();
			}
		}
		
		// Each battle member becomes a ranking row, with its holy points used as the total attack
		// points.
		rankingDataHolder.RankingMemberDtos = CurrentBattleDto.BattleMemberDtos.Select(x => new RaidAttackPointRankingDto
		{
			JoinUid = x.JoinUid,
			NickName = x.NickName,
			Rank = x.Rank,
			TotalAttackPoint = x.HolyPoint,
			LeaderCharacter = x.LeaderDto
		}).ToArray();

		//アイコンのアセットバンドルはLoadingSceneなどでロードされていると削除できないので、アンロードしておく
		CharacterAssetBundle.LoadedCharacterIcons.ForEach(x => AssetBundleManager.UnloadAssetBundle(x, true, true));
		// The icon list and each cache are cleared right after their bundles are unloaded, so none
		// of them keep entries for bundles that are gone.
		CharacterAssetBundle.LoadedCharacterIcons.Clear();
		CharacterIconController.Cached.Clear();
		AssetBundleManager.UnloadAssetBundle("common/item/evolution", true, true);
		EvolutionItemPrefabController.Cached.Clear();
		AssetBundleManager.UnloadAssetBundle("common/item/plus", true, true);
		PlusItemIconPrefabController.Cached.Clear();
		AssetBundleManager.UnloadAssetBundle("common/item/questticket", true, true);
		QuestTicketPrefabController.Cached.Clear();

		// The pre-battle scene is loaded last, after the holders and member list are ready.
		SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PreBattleScene");
	}

	#endregion

	/// <summary>
	/// These click handlers only forward to the API controller. Retire and recovery request send
	/// the battle id, and accepting a recovery also sends the member's uid and nickname.
	/// </summary>
	public void OnClickResultConfirm(UserGvGFirstBattleDto dto)
	{
		ApiController.OnLoadBattleResult(dto);
	}

	public void OnClickRetire(UserGvGFirstBattleDto dto)
	{
		ApiController.OnLoadRetire(dto.FirstBattleId);
	}

	public void OnClickRecoveryRequest(bool isRequest, UserGvGFirstBattleDto dto)
	{
		ApiController.OnLoadRecoveryRequest(isRequest, dto.FirstBattleId);
	}

	public void OnClickAcceptRecovery(UserGvGFirstBattleMemberDto dto)
	{
		ApiController.OnLoadAcceptRecovery(dto.FirstBattleId, dto.JoinUid, dto.NickName);
	}

	/// <summary>
	/// 遷移先パネル
	/// </summary>
	public enum Panel
	{
		/// <summary>
		/// パーティ確認画面
		/// </summary>
		GvGTeamMemberConfirm,

		/// <summary>
		/// パーティ選択画面
		/// </summary>
		GvGTeamMemberSelect,
	}
}
