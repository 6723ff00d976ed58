/*
 * Sets up the nickname screen's buttons and posts the entered nickname for the tutorial user.
 * _isClickOK blocks resending while a request is out: it is set before the post and cleared only
 * when the post fails, so a failed attempt can be made again.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Top;
using Burst.Shared.Dto.User;
using UniRx;

public partial class TutorialNicknameController
{
    private IEnumerator OnEnableCoroutine()
    {
        _globalObject = SingletonMonoBehaviour<GlobalObject>.Instance;
        _isClickOK = false;

        Button.OnClickResistOverlapAction(() =>
        {
            // 送っている間は押せない。空のニックネームは送らない
            if (_isClickOK || string.IsNullOrEmpty(InputField.text))
            {
                return;
            }

            _isClickOK = true;
            SingletonMonoBehaviour<TopManager>.Instance.DisposeAndNew();
            UpdateNickname();
        });

        TransferButton.OnClickResistOverlapAction(GoToTransfer);

        yield break;
    }

    /// <summary>
    /// 入力したニックネームを送り、チュートリアルのユーザーを受け取る
    /// </summary>
    private void UpdateNickname()
    {
        var param = new UpdateNicknameParameter
        {
            Uid = _globalObject.TutorialUser.Uid,
            Nickname = InputField.text
        };

        // On failure the flag is cleared before ApiUtil.OnFail, whose retry action calls
        // UpdateNickname again with the field's current text.
        ObservableAPI.PostApiAsync<UpdateNicknameParameter, TopDto>("api/TopApi/UpdateNickname", param)
            .Subscribe(OnDownloaded, ex =>
            {
                _isClickOK = false;
                ApiUtil.OnFail(ex, UpdateNickname);
            });
    }
}
