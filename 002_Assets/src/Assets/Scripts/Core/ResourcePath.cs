/*
 * Resource path strings for tutorial prefabs and battle abnormal-state icons.
 */
namespace Assets.Scripts.Core
{
    /// <summary>
    /// リソースパス情報処理
    /// </summary>
    public class ResourcePath
    {
        public static string TutorialStateManager = "Common/Prefabs/Tutorial/TutorialStateManager";
        public static string TutorialPanelPrefab = "Common/Prefabs/Tutorial/TutorialPanelPrefab";
        public static string TutorialArrowPrefab = "Common/Prefabs/Tutorial/TutorialArrowPrefab";

        /// <summary>
        /// The id becomes the last path segment, so stateId 5 gives
        /// "BattleScene/Sprites/AbnormalStateIcon/5".
        /// </summary>
        public static string AbnormalStateIcon(long stateId)
        {
            return string.Format("BattleScene/Sprites/AbnormalStateIcon/{0}", stateId);
        }
    }
}
