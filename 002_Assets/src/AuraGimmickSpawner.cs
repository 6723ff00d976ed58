/*
 * Pools particle objects for character auras, aura effects and id-based battle effects so they are
 * reused rather than instantiated again. SpawnAura and SpawnAuraEffect pick a prefab by category
 * and take a pooled instance or create one through Spawn. They then move its renderers onto the
 * target's sorting layer and register an action that deactivates the instance and returns it to
 * the queue it came from. SpawnEffect does the same for effects looked up by id in
 * BattleEffectLoader, with its pools built per id on first release. Every spawned object is
 * parented under ParentTransform.
 */
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;

public class AuraGimmickSpawner : SingletonMonoBehaviour<AuraGimmickSpawner>
{
    public Transform ParentTransform;

    /// <summary>
    /// Read by category value minus one, so the array order must follow the listed categories.
    /// </summary>
    [Tooltip("1:Blue/2:Green/3:Purple/4:Red")]
    public GameObject[] AuraPrefabs;

    [Tooltip("1:Blue/2:Green/3:Purple/4:Red")]
    public GameObject[] AuraEffectPrefabs;

    /// <summary>
    /// One queue of free instances per category, filled only by the release action set in
    /// SpawnAura; a category not listed here makes Spawn throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<BattleConstBase.AuraGimmickCategory, Queue<BattleParticleController>>
        _usedAuraQueue = new Dictionary<BattleConstBase.AuraGimmickCategory, Queue<BattleParticleController>>
        {
            {BattleConstBase.AuraGimmickCategory.Blue, new Queue<BattleParticleController>()},
            {BattleConstBase.AuraGimmickCategory.Green, new Queue<BattleParticleController>()},
            {BattleConstBase.AuraGimmickCategory.Purple, new Queue<BattleParticleController>()},
            {BattleConstBase.AuraGimmickCategory.Red, new Queue<BattleParticleController>()}
        };

    private readonly Dictionary<BattleConstBase.AuraGimmickCategory, Queue<BattleParticleController>>
        _usedAuraEffectQueue = new Dictionary<BattleConstBase.AuraGimmickCategory, Queue<BattleParticleController>>
        {
            {BattleConstBase.AuraGimmickCategory.Blue, new Queue<BattleParticleController>()},
            {BattleConstBase.AuraGimmickCategory.Green, new Queue<BattleParticleController>()},
            {BattleConstBase.AuraGimmickCategory.Purple, new Queue<BattleParticleController>()},
            {BattleConstBase.AuraGimmickCategory.Red, new Queue<BattleParticleController>()}
        };

    /// <summary>
    /// Free effect instances keyed by effect id; AddUsedEffect adds an id's queue on its first
    /// release, so an id has no entry until one of its effects has been released.
    /// </summary>
    private readonly Dictionary<int, Queue<BattleParticleController>> _usedEffect =
        new Dictionary<int, Queue<BattleParticleController>>();

    private GameObject GetAuraPrefab(BattleConstBase.AuraGimmickCategory category)
    {
        // A category whose value is 3 reads element 2; a value of 0, or one above the array
        // length, throws IndexOutOfRangeException.
        return AuraPrefabs[(int) category - 1];
    }

    private GameObject GetAuraEffectPrefab(BattleConstBase.AuraGimmickCategory category)
    {
        return AuraEffectPrefabs[(int) category - 1];
    }

    /// <summary>
    /// エフェクトだけ生成したいときはこちらを利用してください
    /// </summary>
    /// <param name="effectId"></param>
    /// <param name="targetCharacterController"></param>
    public BattleParticleController SpawnEffect(int effectId, AbstractCharacterController targetCharacterController)
    {
        BattleParticleController controller;
        // The effect is placed at the parent of the character's transform, not at the character
        // itself.
        var position = targetCharacterController.transform.parent.position;
        // Both checks are needed because an id only gets its queue after a first release.
        if (_usedEffect.ContainsKey(effectId) && _usedEffect[effectId].Count > 0)
        {
            controller = _usedEffect[effectId].Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            GameObject prefab;
            if (SingletonMonoBehaviour<BattleEffectLoader>.Instance.TryGetEffectAsset(effectId,
                out prefab))
            {
                var g = (GameObject) Instantiate(prefab, position, Quaternion.identity);
                // The controller is added at runtime, so effect prefabs need not carry one.
                controller = g.AddComponent<BattleParticleController>();
            }
            else
            {
                // Neither a pooled instance nor a loaded asset exists for this id, so callers must
                // handle null.
                return null;
            }
        }

        controller.transform.position = position;
        // With worldPositionStays false the object keeps its local transform values, not its world
        // placement, when it is moved under ParentTransform.
        controller.transform.SetParent(ParentTransform, false);
        // Release action: hides the instance and enqueues it for this id, so a later SpawnEffect
        // call with the same id reuses it.
        controller.SetEventAction(() =>
        {
            controller.gameObject.SetActive(false);
            AddUsedEffect(effectId, controller);
        });
        return controller;
    }

    /// <summary>
    /// 指定したキャラチップにオーラを表示します。
    /// スポーン時に親オブジェクトの位置へ同期されるので、移動する場合には再度こちらのメソッドを呼んでください。
    /// </summary>
    /// <param name="auraCategory"></param>
    /// <param name="targetCharacterController"></param>
    /// <returns></returns>
    public BattleParticleController SpawnAura(BattleConstBase.AuraGimmickCategory auraCategory,
        AbstractCharacterController targetCharacterController)
    {
        var position = targetCharacterController.transform.parent.position;
        var auraPrefab = GetAuraPrefab(auraCategory);
        var controller =
            Spawn(_usedAuraQueue, auraCategory, auraPrefab, position);
        // Includes inactive child renderers, and puts each one the sorting-layer helper allows
        // onto the target character's current layer so the aura draws with that character.
        controller.GetComponentsInChildren<Renderer>(true).ForEach(x =>
        {
            if (SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.CanResetSortingLayer(x))
            {
                SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.SetSortingLayerName(x,
                    targetCharacterController.SortingLayerName.Value);
            }
        });

        // Release returns the instance to the aura queue of the same category.
        controller.SetEventAction(() =>
        {
            controller.gameObject.SetActive(false);
            AddUsedAura(auraCategory, controller);
        });
        return controller;
    }

    /// <summary>
    /// 指定したキャラチップにオーラエフェクトを表示します。
    /// スポーン時に親オブジェクトの位置へ同期されるので、移動する場合には再度こちらのメソッドを呼んでください。
    /// </summary>
    /// <param name="auraCategory"></param>
    /// <param name="targetCharacterController"></param>
    /// <returns></returns>
    public BattleParticleController SpawnAuraEffect(BattleConstBase.AuraGimmickCategory auraCategory,
        AbstractCharacterController targetCharacterController)
    {
        var position = targetCharacterController.transform.parent.position;
        var auraEffectPrefab = GetAuraEffectPrefab(auraCategory);
        var controller =
            Spawn(_usedAuraEffectQueue, auraCategory, auraEffectPrefab, position);
        controller.GetComponentsInChildren<Renderer>(true).ForEach(x =>
        {
            if (SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.CanResetSortingLayer(x))
            {
                SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.SetSortingLayerName(x,
                    targetCharacterController.SortingLayerName.Value);
            }
        });

        // Release goes to the aura-effect queue, kept apart from the aura queue because the two
        // use different prefab arrays.
        controller.SetEventAction(() =>
        {
            controller.gameObject.SetActive(false);
            AddUsedAuraEffect(auraCategory, controller);
        });
        return controller;
    }

    /// <summary>
    /// Shared pooling step: dequeues a free instance of the category and reactivates it at the
    /// position, or instantiates the prefab there and adds a T component; either way the result is
    /// reparented under ParentTransform.
    /// </summary>
    private T Spawn<T>(Dictionary<BattleConstBase.AuraGimmickCategory, Queue<T>> usedObjectQueue,
        BattleConstBase.AuraGimmickCategory auraCategory, GameObject prefab, Vector3 position) where T : MonoBehaviour
    {
        T controller;
        if (usedObjectQueue[auraCategory].Count > 0)
        {
            controller = usedObjectQueue[auraCategory].Dequeue();
            controller.gameObject.SetActive(true);
            controller.transform.position = position;
        }
        else
        {
            var g = (GameObject) Instantiate(prefab, position, Quaternion.identity);
            controller = g.AddComponent<T>();
        }

        controller.transform.SetParent(ParentTransform, false);
        return controller;
    }

    private void AddUsedAura(BattleConstBase.AuraGimmickCategory auraGimmickCategory,
        BattleParticleController controller)
    {
        _usedAuraQueue[auraGimmickCategory].Enqueue(controller);
    }

    private void AddUsedAuraEffect(BattleConstBase.AuraGimmickCategory auraGimmickCategory,
        BattleParticleController controller)
    {
        _usedAuraEffectQueue[auraGimmickCategory].Enqueue(controller);
    }

    private void AddUsedEffect(int effectId, BattleParticleController controller)
    {
        // Also replaces an existing entry that holds null with a new queue before enqueuing.
        if (_usedEffect.ContainsKey(effectId))
        {
            if (_usedEffect[effectId] == null)
            {
                _usedEffect[effectId] = new Queue<BattleParticleController>();
            }

            _usedEffect[effectId].Enqueue(controller);
        }
        else
        {
            _usedEffect.Add(effectId, new Queue<BattleParticleController>());
            _usedEffect[effectId].Enqueue(controller);
        }
    }
}
