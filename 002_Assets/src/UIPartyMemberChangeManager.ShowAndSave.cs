using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.User;
using UniRx;

public partial class UIPartyMemberChangeManager
{
    /// <summary>
    /// 編成中のメンバーとキャラクター一覧を表示する
    /// </summary>
    private IEnumerator OnSuccess()
    {
        var userDeck = ArenaMemberChange
            ? SingletonMonoBehaviour<GlobalObject>.Instance.UseArenaDeck
            : SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == DeckId);

        // The screen edits copies, so the stored deck stays as it was until the change is saved.
        foreach (var detail in (userDeck.UserDeckDetails ?? new UserDeckDetailDto[0]).Where(x => x.EquipCharacterId != 0))
        {
            CurrentUserDeckDetails.Add(new UserDeckDetailDto
            {
                Uid = detail.Uid,
                DeckId = DeckId,
                DeckPositionId = detail.DeckPositionId,
                EquipCharacterId = detail.EquipCharacterId,
                UserEquipCharacter = detail.UserEquipCharacter
            });
        }

        CurrentCost = CurrentUserDeckDetails.Sum(x => x.UserEquipCharacter.CharacterMasterDto.Cost);
        PartyNameText.text = userDeck.Name;
        _currentPanel = MemberChangePanel;

        PartyMemberSelectListManager.Set(CurrentUserDeckDetails.ToArray());
        PartyMemberSelectListManager.SwitchCoverPanel(true);

        _incrementDisposable = Observable.FromCoroutine<Unit>((observer, cancel) =>
                UserDeckStatusPrefabController.IncrementStatusAsync(observer, cancel, CurrentUserDeckDetails, MaxDeckCost))
            .Subscribe(_ => { }, ex => { })
            .AddTo(this);

        yield return StartCoroutine(Display());
        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());

        // A long press on a slot of the deck screen opens this screen with that slot already
        // picked.
        var selectDeckPosition = SingletonMonoBehaviour<GlobalObject>.Instance.PartyMemberChangeSelectDeckPosition;
        if (selectDeckPosition.HasValue)
        {
            SingletonMonoBehaviour<GlobalObject>.Instance.PartyMemberChangeSelectDeckPosition = null;
            PartyMemberSelectListManager.PartyMemberPrefabControllers[(int)selectDeckPosition.Value - 1].Select();
        }
    }

    /// <summary>
    /// 保存済みのメンバーから変わっていれば保存ボタンを点滅させ、ステータスを更新する
    /// </summary>
    public void CheckBlinkSaveButton()
    {
        if (_incrementDisposable != null)
        {
            _incrementDisposable.Dispose();
        }

        _incrementDisposable = Observable.FromCoroutine<Unit>((observer, cancel) =>
                UserDeckStatusPrefabController.ChangeStatusAsync(observer, cancel, CurrentUserDeckDetails, MaxDeckCost))
            .Subscribe(_ => { }, ex => { })
            .AddTo(this);

        var isChanged = IsChangeMember();

        // The blink coroutine is created once, so stopping and starting it resumes the same cycle.
        StopCoroutine(_blinkCoroutine);
        if (isChanged)
        {
            StartCoroutine(_blinkCoroutine);
        }
        else
        {
            SaveButtonBackgroundImage.color = BlinkColorways[false].Item1;
            SaveButtonImage.color = BlinkColorways[false].Item2;
        }

        SaveButtonCanvasGroup.alpha = isChanged ? 1f : 0.5f;
    }

    /// <summary>
    /// メンバー変更を送信する
    /// </summary>
    private void ChangeMemerRequestApi()
    {
        // A retry resends the same _param, so it is not rebuilt between attempts.
        ObservableAPI.PostApiAsync("api/PartyApi/ChangeMember", _param)
            .Subscribe(_ => ChangeMemberOnSuccess(), ex => ApiUtil.OnFail(ex, ChangeMemerRequestApi))
            .AddTo(this);
    }
}
