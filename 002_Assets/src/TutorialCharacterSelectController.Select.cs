/*
 * Initializes the tutorial character picker whenever it is enabled, and posts the id of the
 * character currently in front, handing the returned top data to OnSuccess or the error to OnFail.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Top;
using UniRx;

public partial class TutorialCharacterSelectController
{
    private void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// 正面に出ているキャラクターで決める
    /// </summary>
    private void SelectCharacter()
    {
        var param = new TutorialSelectCharacterParameter
        {
            CharacterId = TutorialCharactersPrefabController.CurrentCharacter.CharacterMaster.Id
        };

        ObservableAPI.PostApiAsync<TutorialSelectCharacterParameter, TopDto>("api/TopApi/SelectCharacter", param)
            .Subscribe(OnSuccess, OnFail);
    }
}
