// Stand-in for the Mobage SDK's action log (MobageAdSDK.Unity): the record of a player action and
// the constants naming its resources. The record only holds its values; nothing is sent here.
namespace MobageAdSDK.Unity
{
    public class ActionLog
    {
        public string ResourceType { get; set; }
        public string ResourceSubType { get; set; }
        public string ResourceId { get; set; }
        public string ActionsId { get; set; }
    }

    public static class MobageSdkConst
    {
        public static class Resource
        {
            public const string Battle = "battle";
        }

        public static class ResourceSubType
        {
            public const string StartBattle = "start_battle";
        }
    }
}
