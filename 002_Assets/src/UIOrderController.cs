/*
 * Builds and updates the turn-order badges for a multi quest, keyed by order number rather than
 * user id. Start waits frame by frame until the battle data holder and the battle manager exist
 * and a turn is set. It then builds the badges only for multi quests. When a user leaves, the slot
 * is kept and its badge is relabelled with the host's id and name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class UIOrderController : MonoBehaviour
{
    public GameObject UiOrderPrefab;
    public GridLayoutGroup SelfGridLayoutGroup;
    private readonly Dictionary<int, UIOrderPrefabController> _prefabControllerDictionary = new Dictionary<int, UIOrderPrefabController>();

    public UIOrderPrefabController PlayUserOrderPrefabController
    {
        get { return _prefabControllerDictionary.Values.FirstOrDefault(x => x.IsMyTurn); }
    }

    IEnumerator Start()
    {
        while (!BattleDataHolder.Exists || !BattleManager.Exists || BattleManager.Instance.Turn == null)
        {
            yield return null;
        }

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
        var userInfos = MultiQuestPhotonManager
            .Instance.RoomUsers.Values.OrderByDescending(x => x.OrderNumber).Distinct(x => x.OrderNumber).ToArray();
        for (var i = 0; i < userInfos.Length; i++)
        {
            var badge = Instantiate(UiOrderPrefab, Vector3.zero,
                Quaternion.identity);
            badge.transform.SetParent(transform, false);
            var prefabController = badge.GetComponent<UIOrderPrefabController>();
            prefabController.UiOrderController = this;
            prefabController.SetData(userInfos[i].Uid, userInfos[i].OrderNumber, userInfos[i].UserName);
            // There is one entry per order number, because Distinct prevents repeated keys.
            _prefabControllerDictionary[userInfos[i].OrderNumber] = prefabController;
            if (currentPlayUid != userInfos[i].Uid)
            {
                continue;
            }

            prefabController.OnChangeMyTurn();
            prefabController.SetRestPlayTime();
        }
    }

    /// <summary>
    /// The argument is an order number, not a uid. An unknown number only clears the current
    /// highlight.
    /// </summary>
    public void OnChangePlayUser(int orderNumber)
    {
        var myTurnController = _prefabControllerDictionary.Values.FirstOrDefault(x => x.IsMyTurn);
        if (myTurnController != null)
        {
            myTurnController.OnChangeFriendTurn();
        }

        if (_prefabControllerDictionary.ContainsKey(orderNumber))
        {
            _prefabControllerDictionary[orderNumber].OnChangeMyTurn();
        }
    }

    public void OnLeaveUser(int hostUid, string hostUserName, int orderNumber, int displayOrderNumber)
    {
        if (!_prefabControllerDictionary.ContainsKey(orderNumber))
        {
            return;
        }

        var currentController = _prefabControllerDictionary[orderNumber];
        // The slot stays keyed by the leaving user's order number, while displayOrderNumber may
        // set a different shown label. The turn highlight is left as it is.
        currentController.ChangeUser(hostUid, hostUserName, orderNumber, displayOrderNumber);
    }
}
