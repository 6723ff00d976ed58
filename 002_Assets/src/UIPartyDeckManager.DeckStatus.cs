/*
 * Shows the name of the deck whose id is CurrentDeckId and counts its stats up through
 * UserDeckStatusPrefabController; First throws if no deck has that id.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using UniRx;

public partial class UIPartyDeckManager
{
    /// <summary>
    /// 表示中デッキのパーティ名とステータスを表示する
    /// </summary>
    private void SetUserStatus()
    {
        var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == CurrentDeckId.Value);
        PartyNameText.text = PartyName.Value = userDeck.Name;

        // A swipe during the count-up restarts it for the deck now shown.
        if (_incrementDisposable != null)
        {
            _incrementDisposable.Dispose();
        }

        // Errors from the count-up are ignored, and the subscription is also disposed with this
        // component.
        _incrementDisposable = Observable.FromCoroutine<Unit>((observer, cancel) =>
                UserDeckStatusPrefabController.IncrementStatusAsync(observer, cancel, userDeck.UserDeckDetails))
            .Subscribe(_ => { }, ex => { })
            .AddTo(this);
    }
}
