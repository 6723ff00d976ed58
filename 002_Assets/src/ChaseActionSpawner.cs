/*
 * Pools four kinds of chase-action effects in four separate queues and places them in the scene. A
 * spawn call reuses a queued instance if one is waiting; otherwise it instantiates the prefab. It
 * then reparents the instance and sets its world position. AddUsedObject and AddUsedSuccess return
 * instances to the queues, and so does the end callback that SpawnParticle installs on each
 * particle. A prefab is cloned only when its queue is empty, so the number of copies created
 * equals the largest number out of the queue at once.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using UnityEngine;
using UniRx;

/// <summary>
/// 特別チェイスアクションスポーン経路
/// </summary>
public class ChaseActionSpawner : SingletonMonoBehaviour<ChaseActionSpawner>
{
    /// <summary>
    /// The exclamation, particle and success prefabs must carry the component that Spawn&lt;T&gt;
    /// fetches with GetComponent; otherwise that call returns null and the following transform
    /// access throws.
    /// </summary>
    public GameObject ChaseExclamation;
    public GameObject Trail;
    public GameObject ChaseAttackParticle;
    public GameObject Success;

    /// <summary>
    /// Pooled exclamations, particles and success effects are placed under this parent, while
    /// trails go under the character itself.
    /// </summary>
    public Transform ParentTransform;

    // どのオブジェクトがどのパーティクル・オブジェクトを利用しているかわからないのでキューに詰めて使い回す
    readonly Queue<ChaseExclamationController> _usedObjectQueue = new Queue<ChaseExclamationController>();
    readonly Queue<BattleParticleController> _usedParticleQueue = new Queue<BattleParticleController>();
    /// <summary>
    /// Trails are plain GameObjects with no controller component, so they go through the
    /// non-generic Spawn overload.
    /// </summary>
    readonly Queue<GameObject> _usedTrailQueue = new Queue<GameObject>();
    readonly Queue<ChaseSuccessController> _usedSuccessQueue = new Queue<ChaseSuccessController>();

    /// <summary>
    /// ビックリマークスポーン
    /// </summary>
    /// <param name="targetCharacterController"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public ChaseExclamationController SpawnExclamation(AbstractCharacterController targetCharacterController, Vector3 position)
    {
        return Spawn(_usedObjectQueue, ChaseExclamation, ParentTransform, position);
    }

    /// <summary>
    /// The trail is parented to the character's own transform but positioned, in world space, 0.7
    /// units above the character's parent.
    /// </summary>
    public GameObject SpawnTrail(AbstractCharacterController characterController)
    {
        // 表現による調整の位置
        var spawnPosition = characterController.transform.parent.position + new Vector3(0, 0.7f);
        var trail = Spawn(_usedTrailQueue, Trail, characterController.transform, spawnPosition);
        var trailRenderer = trail.GetComponent<TrailRenderer>();
        // The character's sorting layer is copied only when the battle sorting-layer helper allows
        // resetting this renderer; the sorting order of 100 below is applied in either case.
        if (SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.CanResetSortingLayer(trailRenderer))
        {
            SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.SetSortingLayerName(trailRenderer, characterController.SortingLayerName.Value);
        }

        trailRenderer.sortingOrder = 100;

        return trail;
    }

    /// <summary>
    /// チェイス成功のパーティクルスポーン
    /// </summary>
    /// <param name="characterController"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public ChaseSuccessController SpawnSuccess(AbstractCharacterController characterController, Vector3 position)
    {
        return Spawn(_usedSuccessQueue, Success, ParentTransform, position);
    }

    /// <summary>
    /// パーティクルスポーン
    /// </summary>
    /// <param name="characterController"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public BattleParticleController SpawnParticle(AbstractCharacterController characterController, Vector3 position)
    {
        var controller = Spawn(_usedParticleQueue, ChaseAttackParticle, ParentTransform, position);
        // The end callback hides the particle and queues it for reuse. It captures this
        // controller, and it is set again on every spawn, whether the instance is new or reused.
        controller.SetEventAction(() =>
                {
                    controller.gameObject.SetActive(false);

                    AddUsedParticle(controller);
                });

        return controller;
    }

    /// <summary>
    /// オブジェクトスポーン
    /// </summary>
    /// <param name="usedQueue"></param>
    /// <param name="prefab"></param>
    /// <param name="parent"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    static GameObject Spawn(Queue<GameObject> usedQueue, GameObject prefab, Transform parent, Vector3 position)
    {
        GameObject cloneObject;
        if (usedQueue.Count > 0)
        {
            cloneObject = usedQueue.Dequeue();
            cloneObject.gameObject.SetActive(true);
            cloneObject.transform.SetParent(parent, false);
            cloneObject.transform.position = position;
        }
        else
        {
            // With worldPositionStays false, the position given to Instantiate is read as local to
            // the new parent after SetParent, so the world position is set again as in the reused branch.
            cloneObject = Instantiate(prefab, position, Quaternion.identity);
            cloneObject.transform.SetParent(parent, false);
            cloneObject.transform.position = position;
        }

        return cloneObject;
    }

    /// <summary>
    /// コンポーネント付きオブジェクトスポーン
    /// </summary>
    /// <param name="usedQueue"></param>
    /// <param name="prefab"></param>
    /// <param name="parent"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    static T Spawn<T>(Queue<T> usedQueue,GameObject prefab, Transform parent, Vector3 position) where T : MonoBehaviour
    {
        T controller;
        // A pooled instance is only reactivated here; its parent and position are reset below, the
        // same as for a fresh clone.
        if (usedQueue.Count > 0)
        {
            controller = usedQueue.Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            var targetObject = Instantiate(prefab, position, Quaternion.identity);
            // The component is read from the clone's root object, not from its children.
            controller = targetObject.GetComponent<T>();
        }

        // Reparenting with worldPositionStays false and then writing the world position puts the
        // instance exactly at position whatever the parent's transform is, so the position passed
        // to Instantiate is overwritten.
        controller.transform.SetParent(parent, false);
        controller.transform.position = position;

        return controller;
    }

    /// <summary>
    /// スポーンした成功パーティクル終了待ち
    /// </summary>
    /// <param name="controller"></param>
    public void AddUsedSuccess(ChaseSuccessController controller)
    {
        // Both callers deactivate the effect before returning it, and Spawn<T> reactivates it on
        // reuse.
        _usedSuccessQueue.Enqueue(controller);
    }

    /// <summary>
    /// スポーンしたビックリマーク終了待ち
    /// </summary>
    /// <param name="controller"></param>
    public void AddUsedObject(ChaseExclamationController controller)
    {
        // Before the exclamation waits in the queue, it is moved back under the shared parent
        // while keeping its world position.
        controller.transform.parent = ParentTransform;
        _usedObjectQueue.Enqueue(controller);
    }

    /// <summary>
    /// スポーンしたパーティクル終了待ち
    /// </summary>
    /// <param name="controller"></param>
    void AddUsedParticle(BattleParticleController controller)
    {
        // Called only from the end callback set in SpawnParticle, after the particle has been
        // hidden.
        _usedParticleQueue.Enqueue(controller);
    }
}
