/*
 * Shows the player's own first-round battle. If the player's team entry has a FirstBattleId, it
 * finds that battle and the player's member record, shows the detail area and sets the retire,
 * request and start buttons by battle state; otherwise it fills a level-select list and the ticket
 * count. SetBattleButton stores the IsClear, IsRetire and IsRequest flags that the click handlers
 * later read, and each handler opens a notice that forwards to UIGvGFirstRoundManager. IsReload
 * decides whether OnEnable rebuilds the view.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Components.Common;
using Assets.Scripts.AssetBundles;
using Burst.Shared.Dto.GvG;

public partial class UIGvGFirstSwitchMineBattleController : MonoBehaviour {
	//------------------------- Unity -------------------------//

	public GameObject LevelSelectPrefab;
	/// <summary>
	/// Its child count shows whether the level rows were already built.
	/// </summary>
	public Transform LevelSelectPrefabArea;

	/// <summary>
	/// Only one of these two areas is activated, depending on whether the player has joined a
	/// battle.
	/// </summary>
	public GameObject BattleDetailArea;
	public GameObject LevelSelectArea;

	public Text TicketCountLabel;
	public Text UserNameLabel;
	public Text JoinCountLabel;
	public Image BossImage;
	public Text QuestNameLabel;
	public Text TimeLimitLabel;
	public Slider EnemyHpSlider;
	public Text ResultLabel;
	public Button StartButton;
	public Text StartButtonLabel;
	public GameObject StartButtonCaution;
	public Button RetireButton;
	public Text RetireButtonLabel;
	public Button RequestButton;
	public Text RequestButtonLabel;

	public GvGQuestTicketPrerfabController QuestTicketPrerfabController;

	//------------------------- Private -------------------------//

	private AssetBundleStruct _assetBundleStruct;
	/// <summary>
	/// Backing fields for the lazily fetched CanvasGroups below, fetched on first access and then
	/// reused.
	/// </summary>
	private CanvasGroup _retireButtonCanvasGroup;
	private CanvasGroup _requestButtonCanvasGroup;
	private CanvasGroup _startButtonCanvasGroup;
	private IDisposable _disposable;

	//------------------------- Public -------------------------//

	public bool IsReload { get; set; }
	//------------------------- get set -------------------------//

	private UserGvGFirstBattleDto MineBattleData { get; set; }
	/// <summary>
	/// The player's own entry among the battle's members, matched by JoinUid.
	/// </summary>
	private UserGvGFirstBattleMemberDto MineBattleMemberData { get; set; }

	/// <summary>
	/// Set when the battle was retired or timed out; OnClickHealing ignores clicks while it is set.
	/// </summary>
	private bool IsRetire { get; set; }

	/// <summary>
	/// True when a new recovery request can be sent, false when the button withdraws an existing
	/// one.
	/// </summary>
	private bool IsRequest { get; set; }

	private bool IsClear { get; set; }

	private CanvasGroup RetireButtonCanvasGroup {
		get {
			return _retireButtonCanvasGroup
				?? (_retireButtonCanvasGroup = RetireButton.GetComponent<CanvasGroup>());
		}
	}
	private CanvasGroup RequestButtonCanvasGroup {
		get {
			return _requestButtonCanvasGroup
				?? (_requestButtonCanvasGroup = RequestButton.GetComponent<CanvasGroup>());
		}
	}
	private CanvasGroup StartButtonCanvasGroup {
		get {
			return _startButtonCanvasGroup
				?? (_startButtonCanvasGroup = StartButton.GetComponent<CanvasGroup>());
		}
	}

	//------------------------- private -------------------------//
	
	static string ConfirmMessRetire {
		// The empty entry gives a blank line between the two sentences.
		get { return string.Join(Environment.NewLine, new string[] {
			"参加中のバトルから",
			"撤退しますか？",
			string.Empty,
			"獲得したゴルドやキャラクター等は",
			"失われます。"
		});}
	}
	/// <summary>
	/// Diamond cost of a restart, used in the message text and in the balance check.
	/// </summary>
	const  int AddDiamond = 3;
	/// <summary>
	/// Built on every access, so the shown diamond count is the current balance.
	/// </summary>
	static string ConfirmMessRestart1 {
		get {
			return string.Join(Environment.NewLine, new string[] {
				string.Format("<color=yellow>ダイヤを {0} 個</color>使用して回復すると、", AddDiamond ),
				"スキル・バーストアタックがうてる状態で",
				"HP が全回復し、戦闘に復帰できます。",
				string.Empty,
				string.Format("（ダイヤ所持数：{0} 個）", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond )
			});
		}
	}
	static string ConfirmMessRestart2 {
		get {
			return string.Join(Environment.NewLine, new string[] {
				"ダイヤが不足しています。",
				"ダイヤ購入ショップへ移動しますか？",
				string.Empty,
				string.Format("（ダイヤ所持数：{0} 個）", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond )
			});
		}
	}
	/// <summary>
	/// Handlers are registered once here instead of on every enable, and IsReload starts true so
	/// the first OnEnable builds the view.
	/// </summary>
	void Awake() {
		IsReload = true;
		RetireButton.OnClickResistOverlapAction( OnClickRetire );
		RequestButton.OnClickResistOverlapAction( OnClickRequest );
		StartButton.OnClickResistOverlapAction( OnClickHealing );
	}

	/// <summary>
	/// Rebuilds only when IsReload is set, then clears it; setting IsReload to true forces a
	/// rebuild on the next enable.
	/// </summary>
	void OnEnable() {
		if (IsReload == false)
			return;
		IsReload = false;
		CreateMineBattleView();
	}

	private void CreateMineBattleView() {
		var masterDto = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto;
		QuestTicketPrerfabController.Set( masterDto.TeamGvGDto );
		// First throws if the current uid is missing from the team, so the player must be in
		// UserGvGDtos.
		var firstBattleId = masterDto.TeamGvGDto.UserGvGDtos.First( x => x.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.Uid ).FirstBattleId;
		// A null FirstBattleId means the player has not joined a battle yet, which leads to level
		// select.
		if (firstBattleId != null)
		{
			var battleId = firstBattleId.Value;
			MineBattleData = masterDto.TeamGvGBattleDtos.First(x =>
				x.FirstBattleId == battleId
			);
			MineBattleMemberData = MineBattleData.BattleMemberDtos
				.First(x => x.JoinUid == SingletonMonoBehaviour<GlobalObject>.Instance.Uid);
			BattleDetailArea.SetActive( true );
			// More than one user means a team, which allows recovery requests.
			var isTeam = masterDto.TeamGvGDto.UserGvGDtos.Length > 1;
			SetBattleButton( isTeam );
			SetMineBattleData();
		}
		else
		{
			LevelSelectArea.SetActive( true );
			// Rows are created only once, so re-enabling does not duplicate them.
			if ( LevelSelectPrefabArea.childCount <= 0 )
			{
				foreach (var item in masterDto.GvGFirstMasterDto.QuestMasterDtos){
					var levelSelectPrefab = Instantiate( LevelSelectPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
					levelSelectPrefab.transform.SetParent( LevelSelectPrefabArea, false );
					var raidLevelSelectPrefabController = levelSelectPrefab.GetComponent<RaidLevelSelectPrefabController>();
					raidLevelSelectPrefabController.SetSelectLevelData( item );
				}
			}
			TicketCountLabel.text = string.Format("{0}の所持枚数：{1}",
			                                     SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.CurrentTicketDto.QuestTicketMaster.Name,
			                                     SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.CurrentTicketDto.ItemCount);
		}

	}

	/// <summary>
	/// All three buttons are first disabled at half alpha, then enabled by state in priority order:
	/// cleared, then retired or timed out, then ongoing. For example, a battle with ClearDate set
	/// whose TimeLimit has also passed takes the cleared branch.
	/// </summary>
	private void SetBattleButton( bool isTeam ) {
		RetireButton.interactable = false;
		RetireButtonCanvasGroup.alpha = 0.5f;

		RequestButton.interactable = false;
		RequestButtonCanvasGroup.alpha = 0.5f;

		StartButton.interactable = false;
		StartButtonCanvasGroup.alpha = 0.5f;

		if ( MineBattleData.ClearDate != null ) {
			IsClear = true;
			StartButtonLabel.text = string.Format( "戦果を確認" );
			StartButtonCanvasGroup.alpha = 1.0f;
			StartButton.interactable = true;
			StartButtonCaution.SetActive( false );
		} else if ( MineBattleData.RetireDate != null || MineBattleData.TimeLimit < SingletonMonoBehaviour<NtpDateTime>.Instance.Now ) {
			IsRetire = true;
			RetireButtonLabel.text = string.Format( "撤退を確認" );
			RetireButtonCanvasGroup.alpha = 1.0f;
			RetireButton.interactable = true;
		} else {
			// A lost party blanks the start label and shows the caution; in a team, no request
			// gives "request", a live request gives "withdraw", and a cancelled one leaves the
			// request button disabled.
			if ( MineBattleMemberData.IsLose ) {
				StartButtonLabel.text = string.Empty;
				StartButtonCaution.SetActive( true );
				if ( isTeam ) {
					if ( MineBattleMemberData.RecoveryRequestDto == null ) {
						IsRequest = true;
						RequestButtonLabel.text = string.Format( "回復を依頼" );
						RequestButtonCanvasGroup.alpha = 1.0f;
						RequestButton.interactable = true;
					} else {
						IsRequest = false;
						if (!MineBattleMemberData.RecoveryRequestDto.IsCancel)
						{
							RequestButtonLabel.text = string.Format("回復依頼を{0}取り下げ", Environment.NewLine);
							RequestButtonCanvasGroup.alpha = 1.0f;
							RequestButton.interactable = true;
						}
					}
				}
			} else {
				StartButtonCaution.SetActive( false );
				StartButtonLabel.text = string.Format( "戦闘を再開" );
			}
			// In an ongoing battle the start and retire buttons are enabled whether or not the
			// party lost.
			StartButtonCanvasGroup.alpha = 1.0f;
			StartButton.interactable = true;
			RetireButtonLabel.text = string.Format( "撤退を確認" );
			RetireButtonCanvasGroup.alpha = 1.0f;
			RetireButton.interactable = true;
		}
	}

	/// <summary>
	/// Both paths call the manager's OnClickRetire; the timed-out path passes an empty cancel
	/// label, while the normal path offers a cancel choice.
	/// </summary>
	public void OnClickRetire() {
		if ( IsRetire ) {
			NoticeManager.Instance.CreateNoticeShort(
				"撤退確認",
				string.Join( Environment.NewLine, new[] {
					"時間切れのため",
					"参加中の<color=yellow>聖戦バトル</color>から",
					"撤退します。"
				} ),
				"撤退する", () => {
					SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnClickRetire( MineBattleData );
				},
				string.Empty );
		} else {
			NoticeManager.Instance.CreateNoticeShort(
				"撤退確認",
				ConfirmMessRetire,
				"撤退する", () => {
					SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnClickRetire( MineBattleData );
				},
				"撤退しない" );
		}
	}

	/// <summary>
	/// Cleared battles open the result; a lost party pays AddDiamond diamonds to restart, or is
	/// offered the shop when short; otherwise the battle restarts at once with false.
	/// </summary>
	public void OnClickHealing(){
		if ( IsRetire ) {
			return;
		}
		if ( IsClear ) {
			SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnClickResultConfirm( MineBattleData );
		} else {
			if ( MineBattleMemberData.IsLose ) {
				// Empty handlers drop the voice result and any error.
				base.gameObject.PlayVoiceAsync( Voice.ダイヤを消費してHPとスキルバーストアタックのキャストターンを, 0.0f ).Subscribe( _ => {}, ex => {} );

				if ( SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond >= AddDiamond ) {
					NoticeManager.Instance.CreateNoticeShort(
							"再戦確認",
							ConfirmMessRestart1,
							"OK", () => {
								// Manager state is set before the restart call so it acts on this
								// battle with no selected master.
								SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.SelectedMasterDto = null;
								SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.CurrentBattleDto = MineBattleData;
								SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnClickBattleRestart(true);
							},
							"キャンセル" );
				} else {
					NoticeManager.Instance.CreateNoticeShort(
							"ダイヤ不足",
							ConfirmMessRestart2,
							"ショップへ", () => {
								SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene( "ShopScene" );
							},
							"キャンセル" );
				}
			} else {
				SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.SelectedMasterDto = null;
				SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.CurrentBattleDto = MineBattleData;
				SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnClickBattleRestart(false);
			}
		}
	}

	/// <summary>
	/// IsRequest picks the title, text and button label, and is read again when the confirm action
	/// runs.
	/// </summary>
	public void OnClickRequest() {
		NoticeManager.Instance.CreateNoticeShort(
			!this.IsRequest ? "依頼取り下げ" : "回復依頼",
			!this.IsRequest ? string.Join(Environment.NewLine, new string[] {
				"チームメンバーへの回復依頼を",
				"取り下げてもよろしいですか？"
			}) : string.Join(Environment.NewLine, new string[] {
				"全滅したパーティの回復を",
				"チームメンバーに依頼しますか？"
			}),
			!this.IsRequest ? "取り下げる" : "依頼する", () => {
				SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnClickRecoveryRequest( IsRequest, MineBattleData );
			},
			"キャンセル" );
	}

	/// <summary>
	/// Unloads the asset bundle at the stored path and disposes the subscription if one was set.
	/// </summary>
	void OnDestroy() {
		AssetBundleManager.UnloadAssetBundle( _assetBundleStruct.AssetBundlePath );
		if (_disposable != null) {
			_disposable.Dispose ();
		}
	}
}
