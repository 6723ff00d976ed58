/*
 * Sends the cancel-recruit GET request, calls OnSuccess on success, and passes this method to
 * ApiUtil.OnFail as the retry.
 */
using Assets.Scripts.Core.Utility;
using UniRx;

public partial class CandidateBoardController
{
    /// <summary>
    /// 出している募集を取り下げる
    /// </summary>
    private void ExecuteCancelRecruit()
    {
        ObservableAPI.GetApiAsync("api/RecruitmentBoardApi/CancelRecruit")
            .Subscribe(_ => OnSuccess(), ex => ApiUtil.OnFail(ex, ExecuteCancelRecruit));
    }
}
