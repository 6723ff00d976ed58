/*
 * Posts _param to the change-nickname endpoint and calls OnSuccess; on failure, it passes itself
 * to ApiUtil.OnFail as the retry.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Home;
using UniRx;

public partial class ChangeNicknameManager
{
    /// <summary>
    /// 入力したニックネームに変更する
    /// </summary>
    private void ExecuteNicknameChange()
    {
        ObservableAPI.PostApiAsync("api/HomeApi/ChangeNickname", _param)
            .Subscribe(_ => OnSuccess(), ex => ApiUtil.OnFail(ex, ExecuteNicknameChange));
    }
}
