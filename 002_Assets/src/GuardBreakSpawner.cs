/*
 * Pools the guard attack and guard break effects by type. Spawn takes a used object from the
 * type's queue or instantiates the prefab, places it under ParentObject, and gives it a completion
 * callback that deactivates it and queues it again. Start waits for BattleManager to be ready,
 * then warms the pool with one object of each type.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using UnityEngine;

public class GuardBreakSpawner : SingletonMonoBehaviour<GuardBreakSpawner> {

    public GameObject ParentObject;
    public GameObject GuardBreak;
    public GameObject GuardAttack;
    public GameObject Guard;

    /// <summary>
    /// Only these two types have queues; AddUsedObject ignores any other type.
    /// </summary>
    private readonly Dictionary<GuardBreakType, Queue<GuardBreakController>> _usedObjectQueue = 
        new Dictionary<GuardBreakType, Queue<GuardBreakController>>
        {
            {GuardBreakType.GuardBreak, new Queue<GuardBreakController>()},
            {GuardBreakType.GuardAttack, new Queue<GuardBreakController>()}
        };

    #region MonoBehaviour Method

    private IEnumerator Start()
    {
        while (!SingletonMonoBehaviour<BattleManager>.Exists 
            || !SingletonMonoBehaviour<BattleManager>.Instance.IsReady)
        {
            yield return null;
        }

        // Both queues are empty here, so these two calls instantiate the prefabs.
        Spawn(GuardAttack, Vector3.zero, GuardBreakType.GuardAttack);
        Spawn(GuardBreak, Vector3.zero, GuardBreakType.GuardBreak);

        // 次のフレームを飛ばすと初期化が終わらないうちに非アクティブになってしまい、
        // Updateが走らず、正常に動かないのでここで非アクティブ化する
        yield return null;
        // Every GuardBreakController under ParentObject, inactive ones included, is hidden and
        // queued under the type set during Spawn.
        ParentObject.GetComponentsInChildren<GuardBreakController>(true).ForEach(x =>
        {
            x.gameObject.SetActive(false);
            AddUsedObject(x);
        });
    }

    #endregion

    public void Spawn(AbstractCharacterController targetCharacterController, Vector3 position, GuardBreakType guardBreakType)
    {
        // Any type other than GuardAttack uses the guard break prefab.
        var asset = guardBreakType == GuardBreakType.GuardAttack ? GuardAttack : GuardBreak;
        var controller = Spawn(asset, position, guardBreakType);
        if (controller == null)
        {
            return;
        }

        if (guardBreakType == GuardBreakType.GuardAttack)
        {
            // Faces the effect the same way as the target, for example 180 degrees about y for an
            // enemy.
            controller.transform.localRotation = Quaternion.Euler(0, targetCharacterController.Direction, 0);
        }
        else if (guardBreakType == GuardBreakType.GuardBreak)
        {
            // Replaces the default callback, so the target's shield break text appears before the
            // object returns to the pool.
            controller.SetEventAction(() =>
            {
                targetCharacterController.CharacterMotion.ShowShieldBreakText();

                // アニメーション終了後、ガードブレイクオブジェクトを消す
                controller.gameObject.SetActive(false);
                AddUsedObject(controller);
            });
        }
    }

    private GuardBreakController Spawn(GameObject asset, Vector3 position, GuardBreakType guardBreakType)
    {
        // 使用済みのアニメーションオブジェクトがあったらそれを使う
        GuardBreakController controller;
        if (_usedObjectQueue.ContainsKey(guardBreakType) && _usedObjectQueue[guardBreakType].Count > 0)
        {
            controller = _usedObjectQueue[guardBreakType].Dequeue();
            controller.gameObject.SetActive(true);
        }
        // なかったらInstantiateする
        else
        {
            var spawnedObject = (GameObject)Instantiate(asset, position, Quaternion.identity);
            controller = spawnedObject.GetComponent<GuardBreakController>();
        }

        // 親を設定
        controller.transform.SetParent(ParentObject.transform, false);
        controller.transform.position = position;
        controller.GuardBreakType = guardBreakType;

        // アニメーション終了後、ガードブレイクオブジェクトを消す
        controller.SetEventAction(() =>
        {
            controller.gameObject.SetActive(false);
            AddUsedObject(controller);
        });

        return controller;
    }

    public void AddUsedObject(GuardBreakController usedController)
    {
        if (!_usedObjectQueue.ContainsKey(usedController.GuardBreakType))
        {
            return;
        }
        _usedObjectQueue[usedController.GuardBreakType].Enqueue(usedController);
    }

    public enum GuardBreakType
    {
        GuardBreak,
        GuardAttack,
    }
}
