using System.Linq;
using Assets.Scripts.Components.Common;
using UniRx;

public partial class UIGvGFirstRoundPartySelectController
{
    /// <summary>
    /// 選択中のパーティの名前とステータスを表示する
    /// </summary>
    private void SetUserStatusAndName()
    {
        // _currentContent must be a valid index into the decks, or ElementAt throws.
        var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.ElementAt(_currentContent);
        PartyName.text = userDeck.Name;
        StartCoroutine(DeckStatusPrefabController.IncrementStatusAsync(Observer.Create<Unit>(_ => { }, ex => { }), new CancellationToken(), userDeck.UserDeckDetails));
    }
}
