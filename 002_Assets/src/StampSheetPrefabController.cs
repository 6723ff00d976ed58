/*
 * Builds one page of ten stamp buttons for a category and sends a click as a stamp message through
 * whichever Photon battle manager exists. SetData stores the stamp view and the category, creates
 * each button under Parent, and subscribes to its clicks. A click passes only while the view's
 * CanExecute is true.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using static Assets.Scripts.Core.BattleConst;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class StampSheetPrefabController : MonoBehaviour
{
    public GameObject StampPrefab;
    public Transform Parent;

    private UIStampViewController StampView { get; set; }
    private StampCategoryType Category;

    public void SetData(UIStampViewController stampView, StampCategoryType category)
    {
        StampView = stampView;
        Category = category;
        // One stamp button is made under Parent per id from 1 to 10; a click sends that id.
        Enumerable.Range(1, 10).ForEach(id =>
        {
            // スタンプ数は10個固定
            var stamp = Instantiate(StampPrefab, Parent, false);
            Sprite sprite;
            // If the view has no sprite for this category and id, the button keeps the prefab's
            // own sprite.
            if (StampView.TryGetStamp(Category, id, out sprite))
            {
                stamp.GetComponent<Image>().sprite = sprite;
            }

            stamp.GetComponent<Button>().OnClickAsObservable()
                .Where(_ => StampView.CanExecute)
                .Subscribe(_ =>
                {
                    // スタンプ表示中 or 連打判定中の連打は送らない
                    if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Exists &&
                        !SingletonMonoBehaviour<RaidBattlePhotonManager>.Exists &&
                        !SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Exists)
                    {
                        // Nothing is sent unless at least one of the multi-quest, raid, or GvG
                        // first-round Photon managers exists.
                        return;
                    }

                    var userId = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;

                    // BattleDataHolder flags are checked in the order multi-quest, raid, GvG first
                    // round, and only the first match sends. Multi-quest reads the name from the
                    // room user whose Uid matches, while the other modes use the local nickname.
                    if (SingletonMonoBehaviour<BattleDataHolder>.Instance.IsMultiQuest)
                    {
                        var userName = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.RoomUsers.Values
                            .First(x => x.Uid == userId)
                            .UserName.ToString();
                        SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendStampMessage(userId, userName,
                            Category, id);
                        return;
                    }

                    if (SingletonMonoBehaviour<BattleDataHolder>.Instance.IsRaidBattle)
                    {
                        var userName = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname;
                        SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.Events.SendStampMessage(userId,
                            userName,
                            Category, id);
                        return;
                    }

                    if (SingletonMonoBehaviour<BattleDataHolder>.Instance.IsGvGFirst)
                    {
                        var userName = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname;
                        SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Instance.Events.SendStampMessage(userId,
                            userName,
                            Category, id);
                    }
                }, ex => { });
        });
    }
}
