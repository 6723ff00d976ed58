/*
 * Sends the event stage to show as the first banner during a quest, along with app settings.
 * TokenProperties returns both objects unchanged, in that order.
 */
namespace Burst.Shared.Dto.Quest
{
    using Burst.Shared.Dto.Configuration;

    /// <summary>クエスト中の最初のバナー表示クラス</summary>
    public class QuestFirstBannerDto : IApiResultDto
    {
        public EventStageMasterDto EventStageMasterDto { get; set; }

        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        public object[] TokenProperties()
        {
            return new object[] {this.EventStageMasterDto, this.FlexibleAppSettingsItem};
        }
    }
}
