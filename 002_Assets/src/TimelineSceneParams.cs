/// <summary>
/// タイムラインのパラメーター
/// </summary>
public class TimelineSceneParams
{
    /// <summary>
    /// 指定ユーザーID;
    /// </summary>
    public int? TargetUid { get; set; }

    /// <summary>
    /// 背景ダブルクリック時の動作
    /// </summary>
    public UnityEngine.Events.UnityAction BackAction { get; set; }

    /// <summary>
    /// チームタイムラインの場合は、true
    /// </summary>
    public bool IsTeam { get; set; }
}
