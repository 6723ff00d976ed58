/// <summary>
/// タイムラインリストタイプ
/// </summary>
public enum TimelineListType
{
    /// <summary>
    /// The order of these values is the index into UITimelineListManager's Buttons and
    /// ListPanelControllers, so reordering them changes which button shows which panel.
    /// </summary>
    人気,
    フレンドとチーム,
    新着
}
