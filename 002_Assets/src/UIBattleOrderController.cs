/*
 * Shows one turn-order badge per player in a multi-player quest and moves the turn highlight as
 * the playing user changes. Start builds the badges from the room users only in multi quests and
 * hides the object otherwise. Badges are keyed by user id, so OnChangePlayUser and OnLeaveUser
 * take a uid. When a user leaves, that badge shrinks away and the badge after it slides over, and
 * both coroutines run on the UI root manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Extensions;

public class UIBattleOrderController : MonoBehaviour
{
    public GameObject UiOrderPrefab;
    public GridLayoutGroup SelfGridLayoutGroup;
    private readonly Dictionary<int, UIBattleOrderPrefabController> _prefabControllerDictionary = new Dictionary<int, UIBattleOrderPrefabController>();

    public UIBattleOrderPrefabController PlayUserOrderPrefabController
    {
        // Returns null until a badge's my-turn animation event has fired, because IsMyTurn is set
        // only there.
        get { return _prefabControllerDictionary.Values.FirstOrDefault(x => x.IsMyTurn); }
    }

    void Start()
    {
        if (BattleDataHolder.Instance.IsMultiQuest)
        {
            gameObject.SetActive(true);
            CreateUiOrder();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void CreateUiOrder()
    {
        var currentPlayUid = BattleManager.Instance.Turn.PlayUserId;
        // Users are sorted with the highest order number first and kept to one user per order
        // number. With players 1P to 3P, the badges are added as children in the order 3P, 2P, 1P.
        var userInfos = MultiQuestPhotonManager
            .Instance.RoomUsers.Values.OrderByDescending(x => x.OrderNumber).Distinct(x => x.OrderNumber).ToArray();
        for (var i = 0; i < userInfos.Length; i++)
        {
            var badge = Instantiate(UiOrderPrefab, Vector3.zero,
                Quaternion.identity);
            badge.transform.SetParent(transform, false);
            var prefabController = badge.GetComponent<UIBattleOrderPrefabController>();
            prefabController.UiOrderController = this;
            prefabController.SetData(userInfos[i].Uid, userInfos[i].OrderNumber, userInfos[i].UserName);
            _prefabControllerDictionary[userInfos[i].Uid] = prefabController;
            if (currentPlayUid != userInfos[i].Uid)
            {
                continue;
            }

            // Only the current player's badge gets the my-turn trigger and the remaining time.
            prefabController.OnChangeMyTurn();
            prefabController.SetRestPlayTime();
        }
    }

    public void OnChangePlayUser(int newPlayUid)
    {
        // Because IsMyTurn flips only when the animation event fires, a second call made before
        // that event may find no highlighted badge. An unknown uid only clears the highlight.
        var myTurnController = _prefabControllerDictionary.Values.FirstOrDefault(x => x.IsMyTurn);
        if (myTurnController != null)
        {
            myTurnController.OnChangeFriendTurn();
        }

        if (_prefabControllerDictionary.ContainsKey(newPlayUid))
        {
            _prefabControllerDictionary[newPlayUid].OnChangeMyTurn();
        }
    }

    public void OnLeaveUser(int leaveUid)
    {
        if (!_prefabControllerDictionary.ContainsKey(leaveUid))
        {
            return;
        }

        var currentController = _prefabControllerDictionary[leaveUid];
        var orderNumber = currentController.OrderNumber;
        // With order numbers 1, 2 and 3 and the 2P user leaving, the filter keeps 2 and 3. Skip(1)
        // then drops the leaving badge itself, so the 3P badge moves. A leaving last player has no
        // next badge and only hides.
        var nextController = _prefabControllerDictionary.Values.OrderBy(x => x.OrderNumber)
            .Where(x => x.OrderNumber >= orderNumber).Skip(1).FirstOrDefault();

        var enumerator = currentController.OnHide();
        if (nextController == null)
        {
            UIRootManager.Instance.StartCoroutine(enumerator);
        }
        else
        {
            var secondEnumerator = nextController.OnMove();
            UIRootManager.Instance.StartCoroutineContinue(new IEnumerator[] { enumerator, secondEnumerator }, null);
        }

        // The entry is removed at once, before the hide animation has finished.
        _prefabControllerDictionary.Remove(leaveUid);
    }
}
