/*
 * Runs the tutorial character-select screen. Start passes TopManager's tutorial characters to the
 * carousel and sets the button to open an OK/Cancel confirmation notice whose OK callback is
 * SelectCharacter. OnSuccess copies a returned TopDto into GlobalObject and moves to the tutorial
 * start, Dispose turns off the system voice panel, and OnFail passes the exception to ApiUtil
 * together with SelectCharacter.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Top;
using UniRx;
using UnityEngine;

public partial class TutorialCharacterSelectController : TopAbstractController
{
    #region ViewController

    public TutorialCharactersPrefabController TutorialCharactersPrefabController;
    public UnityEngine.UI.Button Button;

    #endregion

    public override TopAbstractController CurrentController
    {
        get { return this; }
    }

    public override TopAbstractController NextController
    {
        get { return null; }
    }

    public override string Title
    {
        get { return "キャラクター選択"; }
    }

    #region MonoBehaviour methods

    private void Start()
    {
        // The carousel binds one DTO per card by index, so this array needs at least as many
        // entries as the carousel has cards.
        var tutorialCharacters = SingletonMonoBehaviour<TopManager>.Instance.TutorialCharacters;

        TutorialCharactersPrefabController.Set(tutorialCharacters);

        Button.OnClickResistOverlapAction(
            () =>
            {
                // TopManager is reset before the notice is shown, so the reset also happens when
                // the player picks Cancel, which has no callback.
                SingletonMonoBehaviour<TopManager>.Instance.DisposeAndNew();
                NoticeManager.Instance.CreateNotice("キャラ確認"
                    , string.Join(System.Environment.NewLine, "このキャラクターで決定します。", "よろしいですか？")
                    , "OK", SelectCharacter
                    , "キャンセル", null
                );
            }, 2f);
    }

    #endregion

    #region Private methods

    private static void OnSuccess(TopDto data)
    {
        var gameManager = SingletonMonoBehaviour<GlobalObject>.Instance;

        // The player state and level masters are stored on the GlobalObject singleton before
        // GoToTutorialStart runs.
        gameManager.Set(data.TutorialUser, data.UserInfo, data.UserDecks, data.UserEquipCharacters);
        gameManager.LevelMasters = data.LevelMasters;

        SingletonMonoBehaviour<TopManager>.Instance.GoToTutorialStart();
    }

    private static void Dispose(Unit unit)
    {
        SingletonMonoBehaviour<TopManager>.Instance.SwitchSystemVoicePanel(false);
    }

    private void OnFail(System.Exception ex)
    {
        ApiUtil.OnFail(ex, SelectCharacter);
    }

    #endregion
}
