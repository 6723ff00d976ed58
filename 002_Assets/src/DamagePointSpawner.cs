/*
 * Keeps three pools of damage and heal number objects and places them under a character's
 * transform on request. Start waits for BattleManager to exist, then prebuilds 15 per-hit objects
 * and 10 total objects, all inactive. Heal objects are only created on demand. Spawn takes an idle
 * instance or instantiates the prefab, and objects come back through the AddUsed methods once
 * their display ends. A pool therefore grows only when more objects are shown at once than are
 * idle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Core;
using Assets.Scripts.Components.Common;


public class DamagePointSpawner : SingletonMonoBehaviour<DamagePointSpawner>
{
    #region Field

    public GameObject DamagePointEachPrefab;
    public GameObject DamagePointTotalPrefab;
    public GameObject HealPointPrefab;
    private readonly Queue<DamagePointEachController> _usedPointEachQueue = new Queue<DamagePointEachController>();
    private readonly Queue<DamagePointTotalController> _usedPointTotalQueue = new Queue<DamagePointTotalController>();
    private readonly Queue<HealPointController> _usedHealPointQueue = new Queue<HealPointController>();

    #endregion


    #region Unity Life Cycle

    private IEnumerator Start()
    {
        while (!BattleManager.Exists)
        {
            yield return null;
        }

        // 3 × 5 = 15 per-hit objects, parked under the enemy-side parent until a spawn reparents
        // them.
        for (int i = 0; i < 3; i++)
        {
            Enumerable.Range(0, 5).ForEach(x =>
            {
                var obj = (GameObject)Instantiate(DamagePointEachPrefab, Vector3.zero, Quaternion.identity);
                var controller = obj.GetComponent<DamagePointEachController>();
                controller.transform.SetParent(BattleManager.Instance.DamagePointEachEnemyParentObject.transform, false);
                controller.gameObject.SetActive(false);
                _usedPointEachQueue.Enqueue(controller);
            });
        }

        // 2 × 5 = 10 total objects, parked the same way.
        for (int i = 0; i < 2; i++)
        {
            Enumerable.Range(0, 5).ForEach(x =>
            {
                var obj = (GameObject)Instantiate(DamagePointTotalPrefab, Vector3.zero, Quaternion.identity);
                var controller = obj.GetComponent<DamagePointTotalController>();
                controller.transform.SetParent(BattleManager.Instance.DamagePointTotalEnemyParentObject.transform, false);
                controller.gameObject.SetActive(false);
                _usedPointTotalQueue.Enqueue(controller);
            });
        }
    }

    #endregion


    #region Public Method

    /// <summary>
    /// The character's parent world position plus a fixed offset, which Spawn applies as a local
    /// position under DamagePointTotalParent.
    /// </summary>
    public DamagePointTotalController SpawnPointTotal(AbstractCharacterController characterController)
    {
        var position = characterController.transform.parent.position + BattleConst.DamagePointTotalAdjustedPosition;
        var controller = Spawn(_usedPointTotalQueue, DamagePointTotalPrefab, position, characterController.DamagePointTotalParent);
        return controller;
    }

    public DamagePointEachController SpawnPointEach(AbstractCharacterController characterController, Vector3 position)
    {
        var controller = Spawn(_usedPointEachQueue, DamagePointEachPrefab, position, characterController.DamagePointEachParent);
        return controller;
    }

    public HealPointController SpawnHealPoint(AbstractCharacterController characterController)
    {
        // 1.2 units above the character's own position, applied as a local position under
        // DamagePointTotalParent.
        var position = characterController.transform.position + new Vector3(0f, 1.2f, 0f);
        var controller = Spawn(_usedHealPointQueue, HealPointPrefab, position, characterController.DamagePointTotalParent);
        controller.transform.SetParent(characterController.DamagePointTotalParent, false);
        // Assigned on every spawn so that the instance returns itself to this pool when it
        // finishes hiding.
        controller.HideCompleteAction = () =>
        {
            controller.gameObject.SetActive(false);
            AddUsedHealPoint(controller);
        };
        return controller;
    }

    #endregion


    #region private Method

    /// <summary>
    /// The pooled branch sets the local position before SetParent with worldPositionStays false; the
    /// parent change then keeps that value as the local position, as for new instances.
    /// </summary>
    private static T Spawn<T>(Queue<T> usedQueue, GameObject prefab, Vector3 position, Transform parent) where T : MonoBehaviour
    {
        T controller;
        // One pool serves all characters, so any idle instance may be used for any target.
        if (usedQueue.Count > 0)
        {
            controller = usedQueue.Dequeue();
            controller.gameObject.SetActive(true);
            controller.transform.localPosition = position;
        }
        else
        {
            var obj = (GameObject)Instantiate(prefab, position, Quaternion.identity);
            // The prefab must carry a T component; otherwise controller is null and the next line
            // throws.
            controller = obj.GetComponent<T>();
            controller.gameObject.SetActive(true);
        }

        controller.transform.SetParent(parent, false);

        return controller;
    }

    /// <summary>
    /// Public so that controllers can return themselves, as DamagePointEachController does after
    /// deactivating its object at the end of DrawDamagePoint.
    /// </summary>
    public void AddUsedPointEach(DamagePointEachController controller)
    {
        _usedPointEachQueue.Enqueue(controller);
    }

    public void AddUsedPointTotal(DamagePointTotalController controller)
    {
        _usedPointTotalQueue.Enqueue(controller);
    }

    private void AddUsedHealPoint(HealPointController controller)
    {
        _usedHealPointQueue.Enqueue(controller);
    }

    #endregion
}
