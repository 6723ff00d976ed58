/*
 * Keeps app-wide state alive across scene loads in one persistent component: the loaded user's
 * data, decks, per-mode selections, cached device info and the filter and sort settings for the
 * owned-character list. Most of the logic centres on the owned-character array. Assigning it
 * re-sorts it by the current direction and display key and publishes its count. The filter, sort,
 * page and group methods then read it through the three reactive filter properties. Start must run
 * before the array is assigned, because it creates the count property. GvG notice changes are
 * saved to PlayerPrefs only while notifications are enabled, and resuming the app may show a
 * forced-update notice or return to the top scene.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Arena;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.User;
using Mobage;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Home = Burst.Shared.Dto.Home;
using Team = Burst.Shared.Dto.Team;
using FlexibleAppSettingsItem = Burst.Shared.Dto.Configuration.FlexibleAppSettingsItem;

/// <summary>
/// アプリのグローバルに使用するオブジェクト.シーン間で維持したい情報.
/// </summary>
[DisallowMultipleComponent]
public class GlobalObject : SingletonMonoBehaviour<GlobalObject> {
	/// <summary>
	/// Deck id reported by CurrentDeckId until something assigns it; starts at 1.
	/// </summary>
	private int _currentDeckId = 1;
	/// <summary>
	/// Lazily cached device values: null means not yet read, and the first property access fills
	/// them.
	/// </summary>
	private static string _deviceModel;
	private static string _operatingSystem;
	private static RuntimePlatform? _platform;
	private static int? _androidApiLevel;
	private GvGNoticeDto _gvgNotice;
	private bool _isGvGNotificationEnabled;
    private UserEquipCharacterDto[] _userEquipCharacters;
	/// <summary>
	/// Static, so it can be read and written without going through the singleton instance.
	/// </summary>
	public static bool IsOpenedFromCustomUrl;
	public static string OpenedFromCustomUrlPath;
	public static System.Collections.Generic.Dictionary<string, string> OpenedFromCustomUrlQuery;
	/// <summary>
	/// Filter and sort inputs read by TrimedByConditionCharacters and the sort methods. Nothing in
	/// this class subscribes to them, so a change only takes effect on the next read, assignment or
	/// explicit sort call.
	/// </summary>
	public ReactiveProperty<ElementType> ElementTypeConditionReactiveProperty = new ReactiveProperty<ElementType>(ElementType.なし);
	public ReactiveProperty<SortCondition> SortConditionReactiveProperty = new ReactiveProperty<SortCondition>(SortCondition.なし);
	public ReactiveProperty<SortDisplay> SortDisplayReactiveProperty = new ReactiveProperty<SortDisplay>(SortDisplay.属性);

	private void Start() {
		// Keeps this object, and so all state held here, alive across scene loads.
		DontDestroyOnLoad(gameObject);
		MyUploadVideoIds = new System.Collections.Generic.List<int>();
		MyVideoThumbnails = new System.Collections.Generic.List<string>();
        // Must exist before UserEquipCharacters is first assigned, because that setter writes
        // UserEquipCharacterCount.Value.
        UserEquipCharacterCount = new ReactiveProperty<int>();
        VoiceDisposable = new CompositeDisposable();
		// Restores the last saved GvG notice straight into the field, bypassing the setter, so
		// loading does not trigger a save.
		_gvgNotice = PlayerPrefsExtensions.GetClass<GvGNoticeDto>("Np2!MXbmTz#-j-r#");
		// Goes through the property. When the stored flag is true, the setter calls
		// SetGvGPushNotification, which writes the notice loaded on the line above back to the
		// same key.
		IsGvGNotificationEnabled = PlayerPrefs.HasKey("8u9gDdY83/mYR8a3") && PlayerPrefs.GetInt("8u9gDdY83/mYR8a3").ToBool();
	}
	
	/// <summary>
	/// Clears per-user state. Device credentials, the GvG notice and flag, and the filter and sort
	/// settings are left as they are. The lists, count property and voice container are replaced by
	/// new instances, so subscribers to the previous UserEquipCharacterCount stop receiving values.
	/// </summary>
	public void Reset() {
		MyUploadVideoIds = new System.Collections.Generic.List<int>();
		MyVideoThumbnails = new System.Collections.Generic.List<string>();
        UserEquipCharacterCount = new ReactiveProperty<int>();
        VoiceDisposable = new CompositeDisposable();
		
		TutorialUser = null;
		UserInfo = null;
		UserDecks = null;
		// A null assignment returns before sorting or counting, so the fresh count property stays
		// at 0.
		UserEquipCharacters = null;
		UseRaidBattleDeck = null;
		UseArenaDeck = null;
        UseGvGBattleDeck = null;
        Team = null;
        HomeShowMenu = false;
        TransitionFromContact = TransitionFromContact.None;
        ContactShowInquiry = false;
	}

	/// <summary>
	/// The character array goes through the property, so it is sorted and counted here. Any raid,
	/// arena or GvG deck chosen earlier is cleared, because it may not belong to the new deck set.
	/// </summary>
	public void Set(TutorialUserDto tutorialUser, UserInfoDto userInfo, UserDeckDto[] userDecks, UserEquipCharacterDto[] userEquipCharacters) {
		TutorialUser = tutorialUser;
		UserInfo = userInfo;
		UserDecks = userDecks;
		UserEquipCharacters = userEquipCharacters;
		UseRaidBattleDeck = null;
		UseArenaDeck = null;
        UseGvGBattleDeck = null;
	}

	#region 静的プロパティ

	/// <summary>
	/// 端末の情報
	/// </summary>
	public static string DeviceModel { get { return _deviceModel ?? (_deviceModel = SystemInfo.deviceModel); } }

	/// <summary>
	/// OSのバージョン
	/// </summary>
	public static string OperatingSystem { get { return _operatingSystem ?? (_operatingSystem = SystemInfo.operatingSystem); } }

	/// <summary>
	/// アプリが動いているプラットフォーム、iOS・Android等
	/// </summary>
	public static RuntimePlatform Platform { get { return _platform ?? (_platform = Application.platform).Value; } }

	/// <summary>
	/// AndroidのAPIレベル
	/// </summary>
	public static int AndroidApiLevel {
		get {
			// Reads Build.VERSION.SDK_INT through Java interop only on the first access and
			// returns the cached value afterwards.
			if (_androidApiLevel == null) {
				_androidApiLevel = new AndroidJavaClass("android.os.Build$VERSION").GetStatic<int>("SDK_INT");
			}
			return _androidApiLevel.Value;
		}
	}
	#endregion

	public string DeviceGuid { get; set; }
	public string DevicePassword { get; set; }

	public bool IsTutorial {
		get {
			// True while no tutorial record is loaded, or while its status has not reached End.
			return TutorialUser == null || TutorialUser.TutorialStatus != TutorialState.End;
		}
	}
	public TutorialUserDto TutorialUser { get; set; }
	public UserInfoDto UserInfo { get; set; }
	public int[] FriendUids { get; set; }
	public int? Uid {
		get {
			// UserInfo wins over TutorialUser. The result is null only when neither is loaded.
			if (UserInfo != null) {
				return UserInfo.Uid;
			}
			if (TutorialUser != null) {
				return TutorialUser.Uid;
			}
			return null;
		}
	}
	/// <summary>
	/// 対象年齢区分
	/// </summary>
	public AgeCategory AgeCategory { get; set; }
	public Team.TeamDto Team { get; set; }
	public int CurrentDeckId { get { return _currentDeckId; } set { _currentDeckId = value; } }

	public UserDeckDto[] UserDecks { get; set; }
	public UserDeckDto UseRaidBattleDeck { get; set; }
	public Burst.Shared.Dto.Quest.QuestHelperDto CurrentQuestHelperDto { get; set; }
	public Burst.Shared.Dto.Quest.QuestHelperDto CurrentRaidQuestHelperDto { get; set; }
	public UserDeckDto UseArenaDeck { get; set; }
    /// <summary>
    /// GvG Id
    /// </summary>
    public int GvGId { get; set; }

    /// <summary>
    /// GvG Notice
    /// </summary>
    public GvGNoticeDto GvGNotice
    {
        get { return _gvgNotice; }
        set
        {
            // Two non-null notices with the same NoticeDate count as the same notice, so the
            // assignment is dropped and nothing is written. A null value, or the first non-null
            // one, is always stored.
            if (_gvgNotice != null && value != null)
            {
                if (_gvgNotice.NoticeDate.CompareTo(value.NoticeDate) == 0)
                {
                    return;
                }
            }

            _gvgNotice = value;
            // Saves only when notifications are enabled. Setting null stores null here but leaves
            // the earlier saved notice in PlayerPrefs, because SetGvGPushNotification returns
            // early on null.
            SetGvGPushNotification();
        }
    }

    /// <summary>
    /// GvG通知設定
    /// </summary>
    public bool IsGvGNotificationEnabled
    {
        get { return _isGvGNotificationEnabled; }
        set
        {
            // Repeated values are ignored. Turning the flag on saves the current notice; turning
            // it off writes nothing, and the flag itself is not saved by this setter.
            if (_isGvGNotificationEnabled == value)
            {
                return;
            }

            _isGvGNotificationEnabled = value;
            SetGvGPushNotification();
        }
    }
	public UserDeckDto UseGvGBattleDeck { get; set; }
	public int ProfileTargetUid { get; set; }
	/// <summary>
	/// ガチャを引くときのタイプ
	/// 無料・ジェム・チケットのどれか
	/// </summary>
	private GachaType _gachaType = GachaType.Diamond;
	public GachaType GachaType { get { return _gachaType; } set { _gachaType = value; } }

	public TimelineListType? TimelineListType { get; set; }

	/// <summary>
	/// 経験値マスター
	/// </summary>
	public System.Collections.Generic.Dictionary<Rarity, LevelMasterDto[]> LevelMasters { get; set; }

	/// <summary>
	/// ユーザのり所有キャラ数
	/// </summary>
	public ReactiveProperty<int> UserEquipCharacterCount { get; private set; }

	public SortType NowSortType { get; set; }

	/// <summary>
	/// Single entry point for replacing the owned list. Every assignment here is sorted and counted
	/// before anyone reads it back.
	/// </summary>
	public UserEquipCharacterDto[] UserEquipCharacters
	{
		get { return _userEquipCharacters; }
		set
		{
			_userEquipCharacters = value;
			// Null is stored as-is and skips sorting and counting, so the count keeps its previous
			// value.
			if (_userEquipCharacters == null) return;

			// The sort methods write _userEquipCharacters directly instead of this property, which
			// keeps them from re-entering this setter.
			SortUserEquipCharacters();

			// Counted after sorting; the count is the full unfiltered number, not the filtered
			// view.
			UserEquipCharacterCount.Value = _userEquipCharacters.Count();
		}
	}

	/// <summary>
	/// Builds a filtered view in three stages: element, then display mode, then use condition. Each
	/// read re-runs the filters and allocates a new array; the stored array is never changed.
	/// </summary>
	public UserEquipCharacterDto[] TrimedByConditionCharacters
	{
		get
		{
			// ElementType.なし means no element filter, so every character passes this stage.
			var result = ElementTypeConditionReactiveProperty.Value == ElementType.なし
				? _userEquipCharacters
				: _userEquipCharacters.Where(x => x.CharacterMasterDto.Element == ElementTypeConditionReactiveProperty.Value);

			// Only the スキル and パッシブスキル display modes filter here. They keep characters that have a
			// skill master or a passive-skill list; every other display mode passes everything
			// through.
			switch (SortDisplayReactiveProperty.Value)
			{
				case SortDisplay.スキル:
					result = result.Where(x => x.CharacterMasterDto.SkillMasterDto != null);
					break;
				case SortDisplay.パッシブスキル:
					result = result.Where(x => x.CharacterMasterDto.PassiveSkillMasters != null);
					break;
			}
			
			// The default branch covers なし and any unlisted condition and returns the result
			// unfiltered. For example, 鍵つき with a fire element filter keeps only locked fire
			// characters.
			switch (SortConditionReactiveProperty.Value)
			{
				default:
					return result.ToArray();
				case SortCondition.強化用:
					return result.Where(x => x.CharacterMasterDto.CharacterUseType == CharacterUseType.Fusion).ToArray();
				case SortCondition.売却用:
					return
						result.Where(x => x.CharacterMasterDto.CharacterUseType == CharacterUseType.Sell).ToArray();
				case SortCondition.鍵つき:
					return result.Where(x => x.Lock).ToArray();
			}
		}
	}

	/// <summary>
	/// スキルでソートしたキャラ情報
	/// 現在の条件検索結果に則る
	/// </summary>
	public UserEquipCharacterDto[] GetSortedBySkillCharacters()
	{
		// Primary key is the skill DispOrder in the chosen direction. Ties go by element
		// ascending, then rarity, level and instance Id descending, so the order is deterministic.
		// Every filtered character's SkillMasterDto is read, and the スキル display filter is what
		// keeps those non-null.
		if (NowSortType == SortType.昇順)
		{
			return TrimedByConditionCharacters
				.OrderBy(x => x.CharacterMasterDto.SkillMasterDto.DispOrder)
				.ThenBy(x => x.CharacterMasterDto.Element)
				.ThenByDescending(x => x.CharacterMasterDto.Rarity)
				.ThenByDescending(x => x.Level)
				.ThenByDescending(x => x.Id)
				.ToArray();
		}
		return TrimedByConditionCharacters
			.OrderByDescending(x => x.CharacterMasterDto.SkillMasterDto.DispOrder)
			.ThenBy(x => x.CharacterMasterDto.Element)
			.ThenByDescending(x => x.CharacterMasterDto.Rarity)
			.ThenByDescending(x => x.Level)
			.ThenByDescending(x => x.Id)
			.ToArray();
	}

	public CharacterIconGroupingStruct[] PaginateAndGroupSkillCharacters(int pageSize, int currentPage, long[] targetIds = null)
	{
		var sortedCharacters = GetSortedBySkillCharacters();

		// The target filter runs before paging, so pages are counted over matching characters
		// only. targetIds.Contains scans the array once per character.
		var targetCharacters = targetIds != null ? sortedCharacters.Where(x => targetIds.Contains(x.Id)).ToArray() : sortedCharacters;

		// Grouping runs after paging, so one skill can be split across two pages, each with its
		// own group. GroupBy keeps first-appearance order, which follows the sorted order. Tuple
		// keys compare by value, so equal DispOrder and Name fall into one group.
		return targetCharacters
				.Paginate(pageSize, currentPage)
				.GroupBy(x => Tuple.Create(x.CharacterMasterDto.SkillMasterDto.DispOrder, x.CharacterMasterDto.SkillMasterDto.Name))
				.Select(x =>
				{
					var request = new CharacterIconGroupingStruct();
					request.Order = x.Key.Item1;
					request.Name = x.Key.Item2;
					request.EquipCharacters = x.ToArray();
					return request;
				})
				.ToArray();
	}

	/// <summary>
	/// パッシブスキルでソートしたキャラ情報です
	/// 2つスキルが設定されているキャラが最初に来るのでイケてないです
	/// </summary>
	public PrepareGroupingPassiveSkillStruct[] GetSortedByPassiveSkillCharacters()
	{
		// Every filtered character's PassiveSkillMasters is read; the パッシブスキル display filter is
		// what keeps that list non-null.
		var allCharacters = TrimedByConditionCharacters;

		// Characters with exactly two passives are emitted once per skill, so they appear in both
		// skill groups. Those with exactly one are emitted once. Those with zero or more than two
		// are dropped.
		var doubleSkillCharacters = allCharacters.Where(x => x.CharacterMasterDto.PassiveSkillMasters.Count() == 2).ToArray();
		var singleSkillCharacters = allCharacters.Where(x => x.CharacterMasterDto.PassiveSkillMasters.Count() == 1).ToArray();

		// Pairs each character with one of its passives so the sort and grouping can key on the
		// passive rather than on the character. For example, a character with passives at
		// DispOrder 3 and 1 shows up under group 1 and again under group 3.
		var psms = doubleSkillCharacters.Select(x => new PrepareGroupingPassiveSkillStruct()
		{
			PassiveSkillMaster = x.CharacterMasterDto.PassiveSkillMasters[0],
			EquipCharacter = x,
		}).Concat(doubleSkillCharacters.Select(x => new PrepareGroupingPassiveSkillStruct()
		{
			PassiveSkillMaster = x.CharacterMasterDto.PassiveSkillMasters[1],
			EquipCharacter = x,
		})).Concat(singleSkillCharacters.Select(x => new PrepareGroupingPassiveSkillStruct()
		{
			PassiveSkillMaster = x.CharacterMasterDto.PassiveSkillMasters[0],
			EquipCharacter = x,
		}));

		// Uses the same tie-breakers as the skill sort, keyed on each entry's own passive. Two
		// entries for one character differ only in DispOrder, so they never collide in the
		// tie-breakers.
		if (NowSortType == SortType.昇順)
		{
			return psms.OrderBy(x => x.PassiveSkillMaster.DispOrder)
				.ThenBy(x => x.EquipCharacter.CharacterMasterDto.Element)
				.ThenByDescending(x => x.EquipCharacter.CharacterMasterDto.Rarity)
				.ThenByDescending(x => x.EquipCharacter.Level)
				.ThenByDescending(x => x.EquipCharacter.Id)
				.ToArray();
		}

		return psms.OrderByDescending(x => x.PassiveSkillMaster.DispOrder)
			.ThenBy(x => x.EquipCharacter.CharacterMasterDto.Element)
			.ThenByDescending(x => x.EquipCharacter.CharacterMasterDto.Rarity)
			.ThenByDescending(x => x.EquipCharacter.Level)
			.ThenByDescending(x => x.EquipCharacter.Id)
			.ToArray();
	}

	public CharacterIconGroupingStruct[] PaginateAndGroupPassiveSkillCharacters(int pageSize, int currentPage, long[] targetIds = null)
	{
		var sortedCharacters = GetSortedByPassiveSkillCharacters();

		// Matches on EquipCharacter.Id, so both entries of a two-passive character are kept or
		// dropped together.
		var targetCharacters = targetIds != null ? sortedCharacters.Where(x => targetIds.Contains(x.EquipCharacter.Id)).ToArray() : sortedCharacters;

		return targetCharacters
				.Paginate(pageSize, currentPage)
				.GroupBy(x => Tuple.Create(x.PassiveSkillMaster.DispOrder, x.PassiveSkillMaster.Name))
				.Select(x =>
				{
					var request = new CharacterIconGroupingStruct();
					request.Order = x.Key.Item1;
					request.Name = x.Key.Item2;
					// Unwraps the pairs back to characters, so callers get the same group shape as
					// the skill variant.
					request.EquipCharacters = x.Select(xx => xx.EquipCharacter).ToArray();
					return request;
				})
				.ToArray();
	}

    /// <summary>
    /// UserEquipCharactersに所持キャラを足す
    /// </summary>
    /// <param name="characters">足したいキャラ</param>
    public void AddUserEquipCharacters(UserEquipCharacterDto[] characters)
    {
        // An empty input returns without reassigning. Otherwise the existing array must be
        // non-null for Concat, and the result goes through the setter, so new characters are
        // merged into the current sort order and the count is updated.
        if (!characters.Any()) return;

        UserEquipCharacters = UserEquipCharacters.Concat(characters).ToArray();
    }

    /// <summary>
    /// UserEquipCharactersから消したいidを引数として、所持キャラを引く
    /// </summary>
    /// <param name="ids">消したいキャラのId群</param>
    public void RemoveUserEquipCharacters(System.Collections.Generic.List<long> ids)
    {
        // A null or empty id list leaves the array untouched. A real removal also re-sorts and
        // recounts through the setter.
        if (ids == null) return;
        if (!ids.Any()) return;

        UserEquipCharacters = UserEquipCharacters.Where(x => !ids.Contains(x.Id)).ToArray();
    }

    /// <summary>所持キャラを現在の並び順でソートする</summary>
    public void SortUserEquipCharacters()
    {
        // Only the two directions are handled; any other NowSortType value leaves the array in its
        // current order.
        switch (NowSortType)
        {
            case SortType.昇順:
                SortOrderByUserEquipCharacters();
                break;
            case SortType.降順:
                SortOrderByDecendingUserEquipCharacters();
                break;
        }
    }

    /// <summary>
    /// userequipcherarctersの並び順を降順にする
    /// </summary>
    public void SortOrderByDecendingUserEquipCharacters()
    {
		// The direction is recorded before the empty check, so even an empty or null list
		// remembers it for the next assignment.
		NowSortType = SortType.降順;
        if (_userEquipCharacters == null || !_userEquipCharacters.Any())
        {
            return;
        }
        IOrderedEnumerable<UserEquipCharacterDto> resChara;
        // The display key picks the primary key. Most cases break ties by element ascending, then
        // rarity, master Id, level and instance Id descending. The Lv case leaves out the level
        // tie-break and the バーストゲージ回復 case leaves out master Id.
        switch (SortDisplayReactiveProperty.Value)
        {
            // Descending 入手順 orders by AddTime, newest first; the default branch falls back to the
            // same order.
            case SortDisplay.入手順:
                resChara = UserEquipCharacters.OrderByDescending(x => x.AddTime);
                break;
            case SortDisplay.レア度:
                resChara = UserEquipCharacters.OrderByDescending(x => x.CharacterMasterDto.Rarity)
                                .ThenBy(x => x.CharacterMasterDto.Element).ThenByDescending(x => x.CharacterMasterDto.Cost)
                                .ThenByDescending(x => x.CharacterMasterDto.Id).ThenByDescending(x => x.Level)
                                .ThenByDescending(x => x.Id);
                break;
            case SortDisplay.攻撃力:
                // Stats add the base and bonus values, for example AttackPower 1200 plus
                // PlusAttack 50 sorts as 1250.
                resChara = UserEquipCharacters.OrderByDescending(x => x.AttackPower + x.PlusAttack)
                                .ThenBy(x => x.CharacterMasterDto.Element)
                                .ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
                                .ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
                break;
            case SortDisplay.防御力:
                resChara = UserEquipCharacters.OrderByDescending(x => x.Defense + x.PlusDefense)
                                .ThenBy(x => x.CharacterMasterDto.Element)
                                .ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
                                .ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
                break;
            case SortDisplay.HP:
                resChara = UserEquipCharacters.OrderByDescending(x => x.HitPoint + x.PlusHitPoint)
                                .ThenBy(x => x.CharacterMasterDto.Element)
                                .ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
                                .ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
                break;
            case SortDisplay.Cost:
                resChara = UserEquipCharacters.OrderByDescending(x => x.CharacterMasterDto.Cost)
                                .ThenBy(x => x.CharacterMasterDto.Element)
                                .ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
                                .ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
                break;
            case SortDisplay.Lv:
                resChara = UserEquipCharacters.OrderByDescending(x => x.Level)
                                .ThenBy(x => x.CharacterMasterDto.Element)
                                .ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
                                .ThenByDescending(x => x.Id);
                break;
            case SortDisplay.属性:
                // 属性 uses cost descending as its first tie-break instead of element.
                resChara = UserEquipCharacters.OrderByDescending(x => x.CharacterMasterDto.Element)
                                .ThenByDescending(x => x.CharacterMasterDto.Cost)
                                .ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
                                .ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
                break;
            case SortDisplay.Luck:
                resChara = UserEquipCharacters.OrderByDescending(x => x.PlusLuck)
                                .ThenBy(x => x.CharacterMasterDto.Element)
                                .ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
                                .ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
                break;
            case SortDisplay.バーストゲージ回復:
                // Reads BurstAttackMasterDto of every character.
                resChara = UserEquipCharacters.OrderByDescending(x => x.CharacterMasterDto.BurstAttackMasterDto.AdditionalBurstGauge)
                                .ThenBy(x => x.CharacterMasterDto.Element)
                                .ThenByDescending(x => x.CharacterMasterDto.Rarity)
                                .ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
                break;
            default:
                resChara = UserEquipCharacters.OrderByDescending(x => x.AddTime);
                break;
        }

        // Writes the field directly, so the setter's count update does not run again here.
        _userEquipCharacters = resChara.ToArray();
    }


	/// <summary>
	/// userequipcherarctersの並び順を昇順にする
	/// </summary>
	public void SortOrderByUserEquipCharacters()
	{
		// Records the ascending direction even when the list is empty.
		NowSortType = SortType.昇順;
		if (_userEquipCharacters == null || !_userEquipCharacters.Any())
		{
			return;
		}
		IOrderedEnumerable<UserEquipCharacterDto> resChara;
		switch (SortDisplayReactiveProperty.Value)
		{
			// Ascending 入手順 orders by instance Id rather than AddTime; the default branch falls
			// back to the same order.
			case SortDisplay.入手順:
				resChara = UserEquipCharacters.OrderBy(x => x.Id);
				break;
			case SortDisplay.レア度:
				// Only the primary key flips direction. The tie-breakers keep the directions of
				// the descending method, so equal rarities are still ordered by cost descending.
				resChara = UserEquipCharacters.OrderBy(x => x.CharacterMasterDto.Rarity)
								.ThenBy(x => x.CharacterMasterDto.Element).ThenByDescending(x => x.CharacterMasterDto.Cost)
								.ThenByDescending(x => x.CharacterMasterDto.Id).ThenByDescending(x => x.Level)
								.ThenByDescending(x => x.Id);
				break;
			case SortDisplay.攻撃力:
				resChara = UserEquipCharacters.OrderBy(x => x.AttackPower + x.PlusAttack)
								.ThenBy(x => x.CharacterMasterDto.Element)
								.ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
								.ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
				break;
			case SortDisplay.防御力:
				resChara = UserEquipCharacters.OrderBy(x => x.Defense + x.PlusDefense)
								.ThenBy(x => x.CharacterMasterDto.Element)
								.ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
								.ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
				break;
			case SortDisplay.HP:
				resChara = UserEquipCharacters.OrderBy(x => x.HitPoint + x.PlusHitPoint)
								.ThenBy(x => x.CharacterMasterDto.Element)
								.ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
								.ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
				break;
			case SortDisplay.Cost:
				resChara = UserEquipCharacters.OrderBy(x => x.CharacterMasterDto.Cost)
								.ThenBy(x => x.CharacterMasterDto.Element)
								.ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
								.ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
				break;
			case SortDisplay.Lv:
				resChara = UserEquipCharacters.OrderBy(x => x.Level)
								.ThenBy(x => x.CharacterMasterDto.Element)
								.ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
								.ThenByDescending(x => x.Id);
				break;
			case SortDisplay.属性:
				resChara = UserEquipCharacters.OrderBy(x => x.CharacterMasterDto.Element)
								.ThenByDescending(x => x.CharacterMasterDto.Cost)
								.ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
								.ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
				break;
			case SortDisplay.Luck:
				resChara = UserEquipCharacters.OrderBy(x => x.PlusLuck)
								.ThenBy(x => x.CharacterMasterDto.Element)
								.ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.CharacterMasterDto.Id)
								.ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
				break;
			case SortDisplay.バーストゲージ回復:
				resChara = UserEquipCharacters.OrderBy(x => x.CharacterMasterDto.BurstAttackMasterDto.AdditionalBurstGauge)
								.ThenBy(x => x.CharacterMasterDto.Element)
								.ThenByDescending(x => x.CharacterMasterDto.Rarity)
								.ThenByDescending(x => x.Level).ThenByDescending(x => x.Id);
				break;
			default:
				resChara = UserEquipCharacters.OrderBy(x => x.Id);
				break;
		}

		_userEquipCharacters = resChara.ToArray();
	}

	/// <summary>
	/// マイビデオのID
	/// </summary>
	public System.Collections.Generic.List<int> MyUploadVideoIds { get; set; }

	/// <summary>
	/// マイビデオのサムネイルURL
	/// </summary>
	public System.Collections.Generic.List<string> MyVideoThumbnails { get; set; }

	public TimelineSceneParams TimelineSceneParams { get; set; }

	public bool HomeShowMenu { get; set; }

    /// <summary>
    /// デッキ編成画面で味方パーティを表示する際にデッキ変更の遷移に使用する
    /// 味方パーティの際は別途BattleParticipationPartyDeckPositionを参照する
    /// </summary>
    public DeckPosition? PartyMemberChangeSelectDeckPosition { get; set; }

	/// <summary>
	/// アリーナのマスターデータ
	/// </summary>
	public ArenaMasterDto ArenaMasterDto { get; set; }

	/// <summary>
	/// フリーフュージョンで合成を続ける対象合成素材 編集と装備
	/// </summary>
	public long? ContinueFusionEquipId { get; set; }

	/// <summary>
	/// 音声再生設定を行ったクラスを貯めておくやつ
	/// </summary>
	public CompositeDisposable VoiceDisposable { get; set; }

	/// <summary>
	/// 前に読み込んでいるVoiceの解放
	/// </summary>
	public void VoiceDisposeAndNew()
	{
		// Clear disposes every registered item and empties the container, which stays usable for
		// new registrations. An empty container is skipped.
		if (VoiceDisposable.Count == 0) return;
		VoiceDisposable.Clear();
	}

	/// <summary>
	/// 前回に選択したクエストのモード/タイプ
	/// </summary>
	public string LastSelectedQuestMode { get; set; }
	public string LastSelectedQuestType { get; set; }
	/// <summary>
	/// 前回タップしたクエスト/エリアの名前
	/// </summary>
	public string LastSelectedStageName { get; set; }
	public string LastSelectedAreaName { get; set; }

	public FlexibleAppSettingsItem SettingsItem { get; set; }

	/// <summary>
	/// クエスト終了時にレビューを誘導するかどうか
	/// </summary>
	public bool ShouldRecommendReviewForQuest { get; set; }

	/// <summary>
	/// レビューを書く際に必要になるストアURL
	/// </summary>
	public string StoreUrl { get; set; }


    public TransitionFromContact TransitionFromContact { get; set; }
    public bool ContactShowInquiry { get; set; }

	public Home.EventNoticeDto EventNotice { get; set; }

	private System.Collections.Generic.Stack<UnityAction> _homeNoticeActions;
	/// <summary>
	/// Created on first access. Being a stack, the action pushed last is popped first.
	/// </summary>
	public System.Collections.Generic.Stack<UnityAction> HomeNoticeActions { get { return _homeNoticeActions ?? (_homeNoticeActions = new System.Collections.Generic.Stack<UnityAction>()); } set { _homeNoticeActions = value; } }

	public bool IsRedirectTop { get; set; }

	/// <summary>
	/// GPS回避フラグ
	/// </summary>
	public bool UseDummyLocation { get; set; }


    /// <summary>
    /// リストのソート条件部分のリセット処理
    /// </summary>
    public void ResetSortConditions()
    {
        // Resets only the element and use-condition filters; the sort display mode and direction
        // are kept.
        ElementTypeConditionReactiveProperty.Value = ElementType.なし;
        SortConditionReactiveProperty.Value = SortCondition.なし;
    }

    /// <summary>
    /// サーバーと同期した現在時刻
    /// </summary>
    public DateTime ServerTime { get { return NtpDateTime.Instance.Now; } }

    /// <summary>
    /// 端末の現在時刻
    /// </summary>
    public DateTime AppTime { get { return DateTime.Now; } }

    /// <summary>
    /// Returns the time left until action points are full, or zero when no user is loaded or points
    /// are already at the maximum.
    /// </summary>
    public TimeSpan CalcHealActionPointTimeSpan()
    {
        if (UserInfo == null)
        {
            return TimeSpan.Zero;
        }

        // If ActionPoint ever exceeds MaxActionPoint, diff is negative, the product below is
        // negative, and the clamp returns zero.
        var diff = UserInfo.MaxActionPoint - UserInfo.ActionPoint;
        if (diff == 0)
        {
            return TimeSpan.Zero;
        }

        var healed = UserInfo.ActionPointLastHealTime;
        var now = NtpDateTime.Instance.Now;
        // Full refill time minus time since the last heal, using NTP-synced time rather than the
        // device clock. For example, 3 missing points at a 5-minute interval with the last heal 4
        // minutes ago gives 15 − 4 = 11 minutes.
        var healTimeSpan = TimeSpan.FromTicks(Burst.Shared.Common.AppCode.ActionPointHealIntervalTimeSpan.Ticks * diff) - (now - healed);
        // Clamped so a refill time that has already passed reads as zero, never negative.
        return healTimeSpan <= TimeSpan.Zero ? TimeSpan.Zero : healTimeSpan;
    }

    private void SetGvGPushNotification()
    {
        // Writes only when a notice exists and notifications are enabled; this method never
        // removes the saved key.
        if (GvGNotice == null || !IsGvGNotificationEnabled)
        {
            return;
        }

        PlayerPrefsExtensions.SetClass("Np2!MXbmTz#-j-r#", this.GvGNotice);
    }

    /// <summary>
    /// Unity calls this with false when the app resumes. Both branches act only on resume, and the
    /// forced-update notice takes precedence over the top-scene redirect.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause && ApiUtil.IsForceUpdate)
        {
            ApiUtil.ShowNoticeForcedUpdate();
        }
        else if (!pause && IsRedirectTop)
        {
			// Cleared before loading so the redirect happens once per request and not again on
			// later resumes.
			IsRedirectTop = false;
			SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TopScene");
		}
    }
}
