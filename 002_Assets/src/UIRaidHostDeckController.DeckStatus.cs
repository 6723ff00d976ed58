/*
 * Fills the raid party-select panel. It shows the name and animated status of the deck at
 * _currentContent, then the quest title and difficulty of the chosen raid. This is the last panel,
 * so asking for a next panel throws.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using UniRx;

public partial class UIRaidHostDeckController
{
    /// <summary>
    /// パーティ選択はレイドの最後のパネルで、スタートでバトルへ進む
    /// </summary>
    public override UIAbstractRaidModeController NextController
    {
        // Any attempt to move forward from this panel fails at once with NotSupportedException.
        get { throw new NotSupportedException(); }
    }

    /// <summary>
    /// 選択中のパーティの名前とステータス、クエスト名と難易度を表示する
    /// </summary>
    private void SetUserStatusAndName()
    {
        // _currentContent must be a valid index into the decks, or ElementAt throws.
        var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.ElementAt(_currentContent);
        PartyName.text = userDeck.Name;
        // The status coroutine gets an observer that ignores everything and a fresh token, so
        // nothing here can cancel it.
        StartCoroutine(DeckStatusPrefabController.IncrementStatusAsync(Observer.Create<Unit>(_ => { }, ex => { }), new CancellationToken(), userDeck.UserDeckDetails));

        var manager = SingletonMonoBehaviour<UIRaidModeManager>.Instance;
        // A raid already in progress decides the master. Otherwise the master is looked up by the
        // chosen StageId, TypeId and AreaId.
        var master = manager.CurrentRaidBattleDto != null
            ? manager.CurrentRaidBattleDto.RaidMasterDto
            : manager.RaidMasterList == null
                ? null
                : manager.RaidMasterList.FirstOrDefault(x => x.StageId == manager.StageId && x.TypeId == manager.TypeId && x.AreaId == manager.AreaId);
        // With no master, for example when the list is not loaded or nothing matches, the titles
        // keep their previous text.
        if (master != null)
        {
            StageTitle.text = master.Name;
            QuestTitle.text = manager.GetDifficultText(master.AreaId);
        }
    }
}
