/*
 * Calls the user reset endpoint, then OnSuccess. A failure retries through ApiUtil.
 */
using Assets.Scripts.Core.Utility;
using UniRx;

public partial class ResetPlayerManager
{
    /// <summary>
    /// サーバのプレイデータを初期化する
    /// </summary>
    private void Execute()
    {
        ObservableAPI.GetApiAsync("api/UserInfoApi/ResetUser")
            .Subscribe(_ => OnSuccess(), ex => ApiUtil.OnFail(ex, Execute));
    }
}
