/*
 * Nickname step of the tutorial top flow: its title is the nickname entry heading, and the step
 * after it is the download controller. On enable it calls Init and starts its enable coroutine.
 * OnDownloaded copies the user fields into the shared global object before advancing, and
 * GoToTransfer swaps this panel for the transfer panel.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Top;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class TutorialNicknameController : TopAbstractController
{
    public TutorialTransferController TutorialTransferController;

    public Button Button;
    public InputField InputField;

    public Button TransferButton;

    private GlobalObject _globalObject;
    private bool _isClickOK;

    public override TopAbstractController CurrentController
    {
        get { return this; }
    }

    public override TopAbstractController NextController
    {
        get { return SingletonMonoBehaviour<TopManager>.Instance.TutorialDownloadController; }
    }

    public override string Title
    {
        get { return "ニックネームの入力"; }
    }

    private void OnEnable()
    {
        Init();
        StartCoroutine(OnEnableCoroutine());
    }

    private void OnDownloaded(TopDto data)
    {
        // These four fields are stored before GoToNext, so the following step can read them from
        // the global object.
        _globalObject.TutorialUser = data.TutorialUser;
        _globalObject.UserInfo = data.UserInfo;
        _globalObject.UserDecks = data.UserDecks;
        _globalObject.UserEquipCharacters = data.UserEquipCharacters;

        SingletonMonoBehaviour<TopManager>.Instance.GoToNext();
    }

    private void GoToTransfer()
    {
        // Goes through the manager's SwitchPanel with the transfer controller's title instead of
        // advancing to NextController.
        StartCoroutine(SingletonMonoBehaviour<TopManager>.Instance.SwitchPanel(
                       new[] { gameObject },
                       new[] { TutorialTransferController.gameObject },
                       TutorialTransferController.Title));
    }
}
