/*
 * Asks the server to skip the tutorial and passes the returned user info or the error to the
 * handlers.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.User;
using UniRx;

public partial class TutorialStartController
{
    /// <summary>
    /// チュートリアルを飛ばす
    /// </summary>
    private void SkipTutorial()
    {
        ObservableAPI.GetApiAsync<UserInfoDto>("api/UserInfoApi/SkipTutorial")
            .Subscribe(OnSuccessSkipTutorial, OnFailSkipTutorial);
    }
}
