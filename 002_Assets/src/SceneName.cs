/// <summary>
/// Gathers scene names as string constants, each value spelled exactly like its identifier, so
/// callers can use the name without typing the literal. Because these are const, the compiler
/// copies each value into every place that uses it, so editing a value only takes effect in code
/// rebuilt against this class.
/// </summary>
public static class SceneName
{
	/// <summary>
	/// Startup has no "Scene" suffix in its identifier or its value, and neither do StoryMovie,
	/// LegalText, InductionBanner and PushNotificationSettings, so not every value ends in "Scene".
	/// </summary>
	public const string Startup = "Startup";
	public const string TopScene = "TopScene";
	public const string HomeScene = "HomeScene";
	public const string BattleScene = "BattleScene";
	public const string PartyDeckScene = "PartyDeckScene";
	public const string PartyCharacterListScene = "PartyCharacterListScene";
	public const string ShopScene = "ShopScene";
	public const string GachaScene = "GachaScene";
	public const string GachaResultScene = "GachaResultScene";
	public const string PartyFusionScene = "PartyFusionScene";
	public const string PartyItemScene = "PartyItemScene";
	public const string PartySellScene = "PartySellScene";
	public const string InviteScene = "InviteScene";
	public const string QuestSelectScene = "QuestSelectScene";
	public const string TradeScene = "TradeScene";
	public const string QuestResultScene = "QuestResultScene";
	public const string PartyPlusScene = "PartyPlusScene";
	public const string PartyMemberChangeScene = "PartyMemberChangeScene";
	public const string HelpScene = "HelpScene";
	public const string NewsScene = "NewsScene";
	public const string PresentBoxScene = "PresentBoxScene";
	public const string FriendListScene = "FriendListScene";
	public const string FriendSearchScene = "FriendSearchScene";
	/// <summary>
	/// TalkListScene and TalkScene, like TimelineListScene and TimelineScene, pair a name with its
	/// List variant.
	/// </summary>
	public const string TalkListScene = "TalkListScene";
	public const string TalkScene = "TalkScene";
	public const string TimelineListScene = "TimelineListScene";
	public const string TeamMemberScene = "TeamMemberScene";
	public const string TimelineScene = "TimelineScene";
	public const string TeamShareBingoScene = "TeamShareBingoScene";
	public const string ProfileScene = "ProfileScene";
	public const string RaidModeScene = "RaidModeScene";
	public const string RaidExchangeScene = "RaidExchangeScene";
	public const string RaidResultScene = "RaidResultScene";
	public const string SettingsScene = "SettingsScene";
	public const string DataTransferScene = "DataTransferScene";
	public const string ContactScene = "ContactScene";
	public const string StoryMovie = "StoryMovie";
	public const string TeamBoxGachaScene = "TeamBoxGachaScene";
	/// <summary>
	/// PreBattleScene and BattleScene are two different strings, so an equality check against one
	/// never matches the other.
	/// </summary>
	public const string PreBattleScene = "PreBattleScene";
	public const string LegalText = "LegalText";
	/// <summary>
	/// GvGTopScene, GvGFirstRoundScene and GvGSecondRoundScene share the GvG prefix in their values
	/// too, as do the two GvG result names at the end.
	/// </summary>
	public const string GvGTopScene = "GvGTopScene";
	public const string TeamChangeNameScene = "TeamChangeNameScene";
	public const string TeamRecruitScene = "TeamRecruitScene";
	public const string TeamSearchScene = "TeamSearchScene";
	public const string ChangeNicknameScene = "ChangeNicknameScene";
	public const string ResetPlayerScene = "ResetPlayerScene";
	public const string PushNotificationSettings = "PushNotificationSettings";
	public const string LimitedShopScene = "LimitedShopScene";
	public const string QuestTicketShopScene = "QuestTicketShopScene";
	public const string AutoSellSettingsScene = "AutoSellSettingsScene";
	public const string ArenaTopScene = "ArenaTopScene";
	public const string ArenaResultScene = "ArenaResultScene";
	public const string CharacterExchangeScene = "CharacterExchangeScene";
	public const string PartyEvolutionRebirthScene = "PartyEvolutionRebirthScene";
	public const string GvGFirstRoundScene = "GvGFirstRoundScene";
	public const string GvGSecondRoundScene = "GvGSecondRoundScene";
	/// <summary>
	/// SanctuaryQuestSelectScene ends with QuestSelectScene, so an EndsWith test would match both
	/// names, while an equality check tells them apart.
	/// </summary>
	public const string SanctuaryQuestSelectScene = "SanctuaryQuestSelectScene";
	public const string InductionBanner = "InductionBanner";
	public const string RecruitmentBoardScene = "RecruitmentBoardScene";
	/// <summary>
	/// The result names put "Result" just before the "Scene" suffix, as QuestResultScene,
	/// RaidResultScene and ArenaResultScene do.
	/// </summary>
	public const string GvGFirstRoundResultScene = "GvGFirstRoundResultScene";
	public const string GvGSecondRoundResultScene = "GvGSecondRoundResultScene";
}
