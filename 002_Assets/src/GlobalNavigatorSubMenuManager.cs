/*
 * Drives the footer sub-menus of a global navigator. Each footer button toggles one of five panels
 * (Party, Shop, Gacha, Friends, Team) through SwitchSubMenu, while other buttons load scenes or
 * set values on GlobalObject. SwitchSubMenu first closes a different open menu. It then picks the
 * target panel, its animators, its tint and its voice, and runs ShowSubMenu or HideSubMenu. Those
 * two fire staggered Show or Hide triggers and fade a dimming background in or out. The fields
 * _currentEnabledMenu, _isActive, _targetPanel, _targetAnimators and _voice carry state between
 * these coroutines, and _isMoving drops new switches while one runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using Assets.Scripts.EnumValues;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UniRx.Triggers;
using UnityEngine.EventSystems;

/// <summary>
/// グローバルナビゲーターサブメニュー管理クラス
/// </summary>
[DisallowMultipleComponent]
public class GlobalNavigatorSubMenuManager : SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>
{
	/// <summary>
	/// Seconds each background fade loop lasts; the fades compute progress as elapsed time divided
	/// by this, so 0.1 s elapsed gives 0.5.
	/// </summary>
	private const float AnimationSpeed = 0.2f;
	/// <summary>
	/// Seconds waited between triggering consecutive animators of one panel, which staggers their
	/// Show or Hide animations.
	/// </summary>
	private const float AnimationDelay = 0.05f;
	/// <summary>
	/// Final alpha of Background when shown; BackgroundImage fades to a full 1 instead.
	/// </summary>
	private const float ShowBackgroundAlpha = 0.8f;

	public Image PartyButtonImage;
	public Image ShopButtonImage;
	public Image GachaButtonImage;
	public Image FriendButtonImage;
	public Image TeamButtonImage;
	/// <summary>
	/// Set true at the end of ShowBackgroundCoroutine and false when either hide fade finishes;
	/// HideSubMenu only fades the background out while this is true.
	/// </summary>
	public bool IsActiveBackground { get; set; }

	public Image Background;
	public Image BackgroundImage;
	
	public GameObject PartyPanel;
	public Animator[] PartyAnimators;

	public GameObject ShopPanel;
	public Animator[] ShopAnimators;

	public GameObject GachaPanel;
	public Animator[] GachaAnimators;

	public GameObject FriendsPanel;
	public Animator[] FriendsAnimators;

	public GameObject TeamPanel;
	public Animator[] TeamAnimators;

	public Button FooterHomeButton;
	public Button FooterPartyButton;
	public Button FooterShopButton;
	public Button FooterGachaButton;
	public Button FooterFriendButton;
	public Button FooterTeamButton;

	public Button PartyDeckButton;
	public Button PartyCharacterListButton;
	public Button PartyFusionButton;
	public Button PartyPlusButton;
	public Button PartyEvolutionButton;
	public Button PartyItemButton;
	public Button PartySellButton;
	public Button PartyCharacterExchangeButton;

	public Button ShopDiamondButton;
	public Button ShopLimitedButton;
	public Button ShopQuestTicketButton;
	public Button DiamondGachaButton;
	public Button FriendPointGachaButton;

	public Button InviteButton;
	public Button TradeButton;
	public Button ProfileButton;
	public Button TimelineButton;
	public Button FriendListButton;
	public Button TalkButton;
	public Button FriendSearchButton;

	public Button RecruitMemberButton;
	public Button SearchTeamButton;
	public Button MemberListButton;
	public Button TeamTimelineButton;
	public Button TeamChangeNameButton;

	/// <summary>
	/// 聖域クエストボタン
	/// </summary>
	public Button SanctuaryQuestButton;

	/// <summary>
	/// BOXガチャボタン
	/// </summary>
	public Button BoxGachaButton;

	/// <summary>
	/// ビンゴ共有ボタン
	/// </summary>
	public Button ShareBingoButton;

	public Button RecruitmentBoardButton;

	/// <summary>
	/// Menu last passed to SwitchSubMenu, including when it closed that menu; Home means no menu
	/// since the last reset. CloseBeforeSubMenu and HideCurrentSubMenu use it to find which panel
	/// to act on.
	/// </summary>
	private GlobalMenu _currentEnabledMenu;
	/// <summary>
	/// Held true for the whole of a SwitchSubMenu run, so taps that arrive during an animation are
	/// ignored rather than queued.
	/// </summary>
	private bool _isMoving;
	/// <summary>
	/// Whether the last switch opened (true) or closed (false) its panel; computed as the inverse
	/// of that panel's activeSelf.
	/// </summary>
	private bool _isActive;
	private GameObject _targetPanel;
	private Animator[] _targetAnimators;

	/// <summary>
	/// White tint for footer buttons whose menu is closed; _buttonActiveColor marks the open one.
	/// </summary>
	private Color _buttonBaseColor;
	private Color _buttonActiveColor;

	/// <summary>
	/// Voice that ShowSubMenu plays once the panel has animated in; chosen per menu in
	/// SwitchSubMenu.
	/// </summary>
	private Voice _voice;

	/// <summary>
	/// After each scene load, returns the navigator to a closed state: background object off, all
	/// five panels inactive, all footer tints white, and the flags cleared so the next footer tap
	/// can switch again.
	/// </summary>
	private void OnLevelWasLoaded()
	{
		this.Background.gameObject.SetActive(false);

		PartyPanel.SetActive(false);
		ShopPanel.SetActive(false);
		GachaPanel.SetActive(false);
		FriendsPanel.SetActive(false);
		TeamPanel.SetActive(false);

		PartyButtonImage.color = TeamButtonImage.color = FriendButtonImage.color = GachaButtonImage.color = ShopButtonImage.color = _buttonBaseColor;

		_currentEnabledMenu = GlobalMenu.Home;
		_isActive = false;
		_isMoving = false;
		IsActiveBackground = false;
	}

	private void Awake()
	{
		_buttonBaseColor = Color.white;
		// The highlight tint is the Background color made fully opaque; it is read here, before
		// any fade changes Background's alpha.
		_buttonActiveColor = new Color(this.Background.color.r, this.Background.color.g, this.Background.color.b, 1f);
		// Calls the base class Awake after the colors are set.
		base.Awake();
	}

	private IEnumerator Start()
	{
		// Home clears HomeShowMenu on GlobalObject before loading HomeScene.
		FooterHomeButton.OnClickAsObservable().Subscribe(a =>
		{
			GlobalObject.Instance.HomeShowMenu = false;
			GlobalNavigatorController.Instance.LoadScene("HomeScene");
		});

		// Each footer menu button starts a new SwitchSubMenu coroutine on this component; repeated
		// taps are dropped by the _isMoving check inside it.
		FooterPartyButton.OnClickAsObservable().Subscribe(a => StartCoroutine(SwitchSubMenu(GlobalMenu.Party)));

		FooterShopButton.OnClickAsObservable().Subscribe(a => StartCoroutine(SwitchSubMenu(GlobalMenu.Shop)));

		FooterGachaButton.OnClickAsObservable().Subscribe(a => StartCoroutine(SwitchSubMenu(GlobalMenu.Gacha)));

		FooterFriendButton.OnClickAsObservable().Subscribe(a => StartCoroutine(SwitchSubMenu(GlobalMenu.Friends)));

		FooterTeamButton.OnClickAsObservable().Subscribe(a => StartCoroutine(SwitchSubMenu(GlobalMenu.Team)));

		// The diamond and limited shops open the age verification panel with the scene name
		// instead of loading the scene directly.
		ShopDiamondButton.OnClickAsObservable().Subscribe(a => GlobalNavigatorOverlayManager.Instance.SetActiveAgeVerificationPanel(true, "ShopScene"));

		ShopLimitedButton.OnClickAsObservable().Subscribe(a => GlobalNavigatorOverlayManager.Instance.SetActiveAgeVerificationPanel(true, "LimitedShopScene"));

		ShopQuestTicketButton.OnClickAsObservable().Subscribe(a => GlobalNavigatorController.Instance.LoadScene("QuestTicketShopScene"));

		// Both gacha buttons only record the chosen gacha type on GlobalObject; no scene is loaded
		// here.
		DiamondGachaButton.OnClickAsObservable().Subscribe(a => GlobalObject.Instance.GachaType = GachaType.Diamond);

		FriendPointGachaButton.OnClickAsObservable().Subscribe(a => GlobalObject.Instance.GachaType = GachaType.FriendPoint);

		// Trading is gated on rank. With TradeCanRank 20 and a user rank of 15, a short notice
		// names rank 20. A rank of 20 or more loads TradeScene.
		TradeButton.OnClickAsObservable().Subscribe(a =>
		{
			int tradeCanRank = GlobalObject.Instance.SettingsItem.TradeCanRank;
			if (GlobalObject.Instance.UserInfo.Rank < GlobalObject.Instance.SettingsItem.TradeCanRank)
			{
				NoticeManager.Instance.CreateNoticeShort("トレード制限中", 
					string.Join(Environment.NewLine, new [] { $"ランクが{tradeCanRank}になるまで", "トレードを利用することはできません。"}));
			}
			else
			{
				GlobalNavigatorController.Instance.LoadScene("TradeScene");
			}
		});

		ProfileButton.OnClickAsObservable().Subscribe(a =>
		{
			// Setting the target uid to the current user's own uid makes ProfileScene show the
			// user's own profile.
			GlobalObject.Instance.ProfileTargetUid = GlobalObject.Instance.UserInfo.Uid;
			GlobalNavigatorController.Instance.LoadScene("ProfileScene");
		});

		TimelineButton.OnClickAsObservable().Subscribe(a => GlobalNavigatorController.Instance.LoadScene("TimelineListScene"));

		FriendListButton.OnClickAsObservable().Subscribe(a => GlobalNavigatorController.Instance.LoadScene("FriendListScene"));

		TalkButton.OnClickAsObservable().Subscribe(a => GlobalNavigatorController.Instance.LoadScene("TalkListScene"));

		FriendSearchButton.OnClickAsObservable().Subscribe(a => GlobalNavigatorController.Instance.LoadScene("FriendSearchScene"));

		TeamTimelineButton.OnClickAsObservable().Subscribe(a =>
		{
			// Stores timeline parameters with IsTeam set and a back action that returns to
			// HomeScene; this handler loads no scene itself.
			GlobalObject.Instance.TimelineSceneParams = new TimelineSceneParams()
			{
				IsTeam = true,
				BackAction = () => GlobalNavigatorController.Instance.LoadScene("HomeScene")
			};
		});

		// Tapping the dimmed background re-switches the current menu, which toggles it closed;
		// taps are ignored during the tutorial.
		Background.OnPointerClickAsObservable().Subscribe(a =>
		{
			if (!GlobalObject.Instance.IsTutorial)
			{
				StartCoroutine(SwitchSubMenu(_currentEnabledMenu));
			}
		});

		yield return null;
	}

	/// <summary>
	/// Toggles the panel for menu. For example, with Party open and Shop tapped, the latest history
	/// entry is removed and CloseBeforeSubMenu hides Party. Because ShopPanel is then inactive,
	/// _isActive becomes true, the Shop tint turns active and ShowSubMenu opens it. Tapping Party
	/// again while it is open makes _isActive false and hides it.
	/// </summary>
	public IEnumerator SwitchSubMenu(GlobalMenu menu)
	{
		if (_isMoving) yield break;
		_isMoving = true;

		// The pre-close only runs when another real menu was last opened. Tapping the same menu
		// skips it and falls through to toggle that menu closed.
		if (_currentEnabledMenu != GlobalMenu.Home && _currentEnabledMenu != menu && _isActive)
		{
			GlobalSceneHistory.DeleteLatestHistory();
			yield return StartCoroutine(CloseBeforeSubMenu());
		}

		try
		{
			// For a menu outside these five cases, such as Home, nothing here runs. The previous
			// _isActive, target panel and animators are then reused by the show or hide below.
			switch (menu)
			{
				case GlobalMenu.Party:
					_isActive = !PartyPanel.activeSelf;
					_targetPanel = PartyPanel;
					_targetAnimators = PartyAnimators;
					PartyButtonImage.color = _isActive ? _buttonActiveColor : _buttonBaseColor;
					_voice = Voice.パーティメニューを展開します;
					break;
				case GlobalMenu.Shop:
					_isActive = !ShopPanel.activeSelf;
					_targetPanel = ShopPanel;
					_targetAnimators = ShopAnimators;
					ShopButtonImage.color = _isActive ? _buttonActiveColor : _buttonBaseColor;
					_voice = Voice.ショップメニューを展開します;
					break;
				case GlobalMenu.Gacha:
					_isActive = !GachaPanel.activeSelf;
					_targetPanel = GachaPanel;
					_targetAnimators = GachaAnimators;
					GachaButtonImage.color = _isActive ? _buttonActiveColor : _buttonBaseColor;
					_voice = Voice.ガチャメニューを展開します;
					break;
				case GlobalMenu.Friends:
					_isActive = !FriendsPanel.activeSelf;
					_targetPanel = FriendsPanel;
					_targetAnimators = FriendsAnimators;
					FriendButtonImage.color = _isActive ? _buttonActiveColor : _buttonBaseColor;
					_voice = Voice.フレンドメニューを展開します;
					break;
				case GlobalMenu.Team:
					_isActive = !TeamPanel.activeSelf;
					_targetPanel = TeamPanel;
					_targetAnimators = TeamAnimators;
					TeamButtonImage.color = _isActive ? _buttonActiveColor : _buttonBaseColor;
					_voice = Voice.チームメニューを展開します;
					break;
			}

			// Turns both background Image components on before the show or hide runs its fade.
			this.Background.enabled = BackgroundImage.enabled = true;
		}
		catch (Exception ex)
		{
		}

		// Waits for the whole show or hide, fade included, so _isMoving stays true until it ends.
		yield return StartCoroutine(_isActive ? ShowSubMenu(_targetPanel, _targetAnimators) : HideSubMenu(_targetPanel, _targetAnimators));

		// Recorded even when the menu was just closed, so a later tap on another menu still
		// triggers the pre-close check.
		_currentEnabledMenu = menu;

		_isMoving = false;
	}

	/// <summary>
	/// Sets each listed button's enabled state from its flag. Disabled diamond shop and diamond
	/// gacha buttons are dimmed through a CanvasGroup alpha. The limited shop, quest ticket and
	/// exchange buttons are tinted grey (100 of 255) instead. The limited shop, fusion and plus
	/// buttons must carry a ButtonBalloonController, and their balloon text is set to an empty
	/// string when the flag is off.
	/// </summary>
	public void SwitchButtons(
		bool isOpenShop,
		bool isOpenGacha,
		bool isOpenLimitedShop,
		bool isOpenQuestTicketShop,
		bool isOpenCharacterExchange,
		bool isFusionProbabilityUp,
		bool isPlusProbabilityUp)
	{
		ShopDiamondButton.enabled = isOpenShop;
		ShopDiamondButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = isOpenShop ? ClientConst.EnabledAlpha : ClientConst.DisabledAlpha;

		DiamondGachaButton.enabled = isOpenGacha;
		DiamondGachaButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = isOpenGacha ? ClientConst.EnabledAlpha : ClientConst.DisabledAlpha;

		ShopLimitedButton.enabled = isOpenLimitedShop;
		ShopLimitedButton.gameObject.GetOrAddComponent<Image>().color = isOpenLimitedShop ? new Color32(255, 255, 255, 255) : new Color32(100, 100, 100, 255);
		ButtonBalloonController balloonController = ShopLimitedButton.GetComponent<ButtonBalloonController>();
		balloonController.Set(isOpenLimitedShop ? "期間限定" : string.Empty);

		ShopQuestTicketButton.enabled = isOpenQuestTicketShop;
		ShopQuestTicketButton.gameObject.GetOrAddComponent<Image>().color = isOpenQuestTicketShop ? new Color32(255, 255, 255, 255) : new Color32(100, 100, 100, 255);

		PartyCharacterExchangeButton.enabled = isOpenCharacterExchange;
		PartyCharacterExchangeButton.gameObject.GetOrAddComponent<Image>().color = isOpenCharacterExchange ? new Color32(255, 255, 255, 255) : new Color32(100, 100, 100, 255);

		ButtonBalloonController fusionButtonController = PartyFusionButton.GetComponent<ButtonBalloonController>();
		fusionButtonController.Set(isFusionProbabilityUp ? string.Join(System.Environment.NewLine, new[] { "大成功", "確率UP!" }) : string.Empty);

		ButtonBalloonController plusButtonController = PartyPlusButton.GetComponent<ButtonBalloonController>();
		plusButtonController.Set(isPlusProbabilityUp ? string.Join(System.Environment.NewLine, new[] { "大成功", "確率UP!" }) : string.Empty);
	}

	/// <summary>
	/// Closes the panel of _currentEnabledMenu without touching the background, so the dimming
	/// stays up for the menu about to open. For Home, no case matches and it returns at once.
	/// </summary>
	private IEnumerator CloseBeforeSubMenu()
	{
		GameObject targetPanel = null;
		Image targetButtonImage = null;
		Animator[] targetAnimators = null;
		switch (_currentEnabledMenu)
		{
			case GlobalMenu.Party:
				targetButtonImage = PartyButtonImage;
				targetAnimators = PartyAnimators;
				targetPanel = PartyPanel;

				break;
			case GlobalMenu.Shop:
				targetButtonImage = ShopButtonImage;
				targetAnimators = ShopAnimators;
				targetPanel = ShopPanel;
				break;
			case GlobalMenu.Gacha:
				targetButtonImage = GachaButtonImage;
				targetAnimators = GachaAnimators;
				targetPanel = GachaPanel;
				break;
			case GlobalMenu.Friends:
				targetButtonImage = FriendButtonImage;
				targetAnimators = FriendsAnimators;
				targetPanel = FriendsPanel;
				break;
			case GlobalMenu.Team:
				targetButtonImage = TeamButtonImage;
				targetAnimators = TeamAnimators;
				targetPanel = TeamPanel;
				break;
		}

		if (targetButtonImage == null || targetAnimators == null)
		{
			yield break;
		}

		targetButtonImage.color = _buttonBaseColor;

		// Null entries are dropped and the rest are ordered by name, descending. Hide fires on
		// each AnimationDelay apart, so three animators take 0.15 s before the extra 0.1 s wait.
		targetAnimators = targetAnimators.Where(x => x != null).OrderByDescending(x => x.name).ToArray();
			foreach ( var targetAnimator in targetAnimators )
			{
				targetAnimator.SetTrigger(
					GlobalNavigatorSubMenuManager.AnimatorParameter.Hide.ToString());
				yield return new WaitForSeconds(AnimationDelay);
			}

		yield return new WaitForSeconds(0.1f);

		// Deactivating the panel makes its activeSelf false, which SwitchSubMenu reads on the next
		// toggle.
		targetPanel.SetActive(false);
	}

	/// <summary>
	/// Activates the panel, waits 0.15 s, then enables each non-null animator and fires Show in the
	/// same descending name order. After another 0.15 s it plays the voice unless it is AZ_Empty
	/// and sets the alpha of the first child Canvas's CanvasGroup to 1. It then waits for the
	/// background fade-in.
	/// </summary>
	private IEnumerator ShowSubMenu(GameObject targetObj, Animator[] targetAnimators)
	{
		targetObj.SetActive(true);

		yield return new WaitForSeconds(0.15f);

		var nonNullTargetAnimators = targetAnimators.Where(x => x != null).OrderByDescending(x => x.name);
		foreach ( var targetAnimator in nonNullTargetAnimators )
		{
			// Animators are re-enabled here because HideCurrentSubMenuCoroutine disables them.
			targetAnimator.enabled = true;
			targetAnimator.SetTrigger(GlobalNavigatorSubMenuManager.AnimatorParameter.Show.ToString());
			yield return new WaitForSeconds(AnimationDelay);
		}

		yield return new WaitForSeconds(0.15f);

		if (_voice != Voice.AZ_Empty) {
			// Subscribing starts the voice without waiting for it to finish.
			gameObject.PlayVoiceAsync(_voice).Subscribe();
		}

		var canvas = targetObj.GetComponentInChildren<Canvas>();
		if ( null != canvas ) { canvas.gameObject.GetOrAddComponent<CanvasGroup>().alpha = 1; }

		yield return StartCoroutine(ShowBackgroundCoroutine());
	}

	/// <summary>
	/// Fades Background from 0 to 0.8 and BackgroundImage from 0 to 1 linearly over AnimationSpeed,
	/// with time advanced by summed deltaTime. At 0.05 s in, progress is 0.25, giving 0.2 and 0.25.
	/// The loop stops before progress reaches 1, so the exact final alphas are set afterwards.
	/// </summary>
	private IEnumerator ShowBackgroundCoroutine()
	{
		this.Background.gameObject.SetActive(true);
		Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 0);
		BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, 0f);

		var linear = EasingFunctionFactory.Create(EaseType.Linear);
		var startTime = Time.time;
		var currentTime = Time.time;
		while (currentTime < startTime + AnimationSpeed)
		{
			var percentage = (currentTime - startTime) / AnimationSpeed;

			var backgroundAlpha = linear.Calculate(0, ShowBackgroundAlpha, percentage);
			var backgroundImageAlpha = linear.Calculate(0, 1f, percentage);
			Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, backgroundAlpha);
			BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, backgroundImageAlpha);

			currentTime += Time.deltaTime;
			yield return null;
		}

		Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, ShowBackgroundAlpha);
		BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, 1f);

		IsActiveBackground = true;
	}

	/// <summary>
	/// Fires Hide on the non-null animators, fades the background out if it is shown, then
	/// deactivates the panel and removes the latest scene history entry.
	/// </summary>
	private IEnumerator HideSubMenu(GameObject targetObj, Animator[] targetAnimators)
	{
		var nonNullTargetAnimators = targetAnimators.Where(x => x != null).OrderByDescending(x => x.name);
		foreach (var targetAnimator in nonNullTargetAnimators)
		{
			targetAnimator.SetTrigger(AnimatorParameter.Hide.ToString());
			yield return new WaitForSeconds(AnimationDelay);
		}

		if (IsActiveBackground)
		{
			StopCoroutine(ShowBackgroundCoroutine());
			yield return StartCoroutine(HideBackgroundCoroutine());
		}

		targetObj.SetActive(false);
		GlobalSceneHistory.DeleteLatestHistory();
	}

	/// <summary>
	/// Mirror of the show fade: Background goes from 0.8 to 0 and BackgroundImage from 1 to 0 over
	/// AnimationSpeed. The final zero alphas are set explicitly and the background object is turned
	/// off.
	/// </summary>
	private IEnumerator HideBackgroundCoroutine()
	{
		var linear = EasingFunctionFactory.Create(EaseType.Linear);
		var startTime = Time.time;
		var currentTime = Time.time;
		while(currentTime < startTime + AnimationSpeed)
		{
			var percentage = (currentTime - startTime) / AnimationSpeed;

			var backgroundAlpha = linear.Calculate(ShowBackgroundAlpha, 0, percentage);
			var backgroundImageAlpha = linear.Calculate(1f, 0, percentage);
			Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, backgroundAlpha);
			BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, backgroundImageAlpha);

			currentTime += Time.deltaTime;
			yield return null;
		}

		Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 0);
		BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, 0f);

		IsActiveBackground = false;
		this.Background.gameObject.SetActive(false);
	}

	/// <summary>
	/// Fades out the animators of the last-switched menu together with the background, and does
	/// nothing for Home. It leaves the panel active and does not change _currentEnabledMenu,
	/// _isActive or the footer tints.
	/// </summary>
	public IEnumerator HideCurrentSubMenu()
	{
		switch (_currentEnabledMenu)
		{
			case GlobalMenu.Party:
				yield return StartCoroutine(HideCurrentSubMenuCoroutine(PartyAnimators));
				break;
			case GlobalMenu.Shop:
				yield return StartCoroutine(HideCurrentSubMenuCoroutine(ShopAnimators));
				break;
			case GlobalMenu.Gacha:
				yield return StartCoroutine(HideCurrentSubMenuCoroutine(GachaAnimators));
				break;
			case GlobalMenu.Friends:
				yield return StartCoroutine(HideCurrentSubMenuCoroutine(FriendsAnimators));
				break;
			case GlobalMenu.Team:
				yield return StartCoroutine(HideCurrentSubMenuCoroutine(TeamAnimators));
				break;
		}
	}

	/// <summary>
	/// Each animator's GameObject needs a CanvasGroup, since its alpha is driven here. The
	/// animators are disabled before the fade and re-enabled by ShowSubMenu. The CanvasGroups then
	/// follow BackgroundImage from 1 to 0 while Background goes from 0.8 to 0, and all end at
	/// exactly 0.
	/// </summary>
	private IEnumerator HideCurrentSubMenuCoroutine(Animator[] animators)
	{
		var canvasGroups = animators.Select(x => x.GetComponent<CanvasGroup>()).ToArray();
		animators.ForEach(x => x.enabled = false);

		var linear = EasingFunctionFactory.Create(EaseType.Linear);
		var startTime = Time.time;
		var currentTime = Time.time;
		while (currentTime < startTime + AnimationSpeed)
		{
			var percentage = (currentTime - startTime) / AnimationSpeed;

			var backgroundAlpha = linear.Calculate(ShowBackgroundAlpha, 0, percentage);
			var backgroundImageAlpha = linear.Calculate(1f, 0, percentage);
			Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, backgroundAlpha);
			BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, backgroundImageAlpha);

			canvasGroups.ForEach(x => x.alpha = backgroundImageAlpha);

			currentTime += Time.deltaTime;
			yield return null;
		}

		Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 0);
		BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, 0f);

		canvasGroups.ForEach(x => x.alpha = 0f);

		IsActiveBackground = false;
		this.Background.gameObject.SetActive(false);
	}

	/// <summary>
	/// Passed to SetTrigger through ToString, so each panel's Animator controllers need triggers
	/// named Show and Hide.
	/// </summary>
	private enum AnimatorParameter
	{
		Show,
		Hide
	}
}
