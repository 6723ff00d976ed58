/*
 * Pools and spawns battle visual effects: per-hit damage effects, burst damage effects and death
 * particles. Each kind has its own dictionary of queues, keyed by the effect id as a string or by
 * the prefab's instance id. A spawn first takes an idle instance from that key's queue; otherwise
 * it instantiates a new one (damage assets come from BattleEffectLoader) and adds the controller
 * component. It then wires callbacks on the controller, and the completion callback deactivates
 * the object and puts it back in the queue for the same key. The Destroy methods empty a key's
 * queue, destroying only the instances that are currently idle.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UnityEngine;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;


public class DamageEffectSpawner : SingletonMonoBehaviour<DamageEffectSpawner>
{

    #region Field

    /// <summary>
    /// Must be assigned before any spawn, because every damage effect and every returned death
    /// particle is re-parented under it.
    /// </summary>
    public GameObject ParentObject;
    /// <summary>
    /// Idle per-hit damage effects, keyed by DamageEffectId.ToString(). A key exists once an effect
    /// of that id has completed, and its queue may be empty.
    /// </summary>
    private readonly Dictionary<string, Queue<DamageController>> _usedDamageQueue = new Dictionary<string, Queue<DamageController>>();
    /// <summary>
    /// Follows the same scheme as the per-hit pool, but is kept apart so burst and per-hit effects
    /// never share instances, even when their ids are equal.
    /// </summary>
    private readonly Dictionary<string, Queue<DamageController>> _usedBurstDamageQueue = new Dictionary<string, Queue<DamageController>>();
    /// <summary>
    /// Texture scale chosen by the target's side. A Player target gets x = -1, which mirrors the
    /// effect horizontally, and an Enemy target keeps 1. A PlayerType not in this table throws
    /// KeyNotFoundException at the lookup.
    /// </summary>
    private readonly Dictionary<BattleConstBase.PlayerType, Vector2> _damageTextureScale = new Dictionary<BattleConstBase.PlayerType, Vector2>()
    {
        {BattleConstBase.PlayerType.Player, new Vector2(-1f, 1f)},
        {BattleConstBase.PlayerType.Enemy, new Vector2(1f, 1f)},
    };
    /// <summary>
    /// Idle death particles, keyed by the prefab's GetInstanceID so that each distinct prefab has
    /// its own queue.
    /// </summary>
    private readonly Dictionary<int, Queue<BattleParticleController>> _usedDeadParticles = new Dictionary<int, Queue<BattleParticleController>>();

    #endregion


    #region Public Method

    /// <summary>
    /// Shows one hit's effect at the target's parent position. The target's OnDamage runs only when
    /// the DamageController invokes DamageAction.
    /// </summary>
    public void SpawnDamageEffect(AttackResultDto attackResult, AbstractCharacterController characterController)
    {
        // Use Pooling Object
        DamageController controller = null;
        if (_usedDamageQueue.ContainsKey(attackResult.DamageEffectId.ToString()) && _usedDamageQueue[attackResult.DamageEffectId.ToString()].Count > 0)
        {
            controller = _usedDamageQueue[attackResult.DamageEffectId.ToString()].Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            var effectAsset = SingletonMonoBehaviour<BattleEffectLoader>.Instance.TryGetEffectAsset(attackResult.DamageEffectId, out var asset);
            // With no asset for this id, nothing is shown and DamageAction is never wired, so
            // OnDamage is not reached through this path.
            if (!effectAsset)
            {
                return;
            }

            var obj = (GameObject)Instantiate(asset, characterController.transform.parent.position, Quaternion.identity);
            obj.name = asset.name;
            controller = obj.AddComponent<DamageController>();
        }

        // Done on both branches because a reused instance keeps the position it had when it was
        // returned.
        controller.transform.SetParent(ParentObject.transform);
        controller.transform.position = characterController.transform.parent.position;
        // Both callbacks capture this call's attackResult and characterController, so they are
        // replaced on every spawn.
        controller.DamageAction = () => { characterController.OnDamage(attackResult); };
        controller.CompleteAction = () =>
        {
            controller.gameObject.SetActive(false);
            AddUsedDamage(attackResult.DamageEffectId.ToString(), controller);
        };
        // Requires the effect's first child to carry a Renderer. The scale is set on every spawn
        // because a pooled instance may serve either side.
        controller.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.mainTextureScale = _damageTextureScale[characterController.PlayerType];
    }

    /// <summary>
    /// Here the caller supplies the position and the hit logic (damageAction). An id of zero or
    /// below shows nothing and never runs damageAction.
    /// </summary>
    public void SpawnBurstDamageEffect(AbstractCharacterController characterController, int damageEffectId, int soundEffectId, Vector3 position, System.Action damageAction)
    {
        // Skip for Nothing Burst Damage Effect
        if (damageEffectId <= 0)
        {
            return;
        }

        // Use Pooling Object
        DamageController controller = null;
        var damageEffectIdString = damageEffectId.ToString();
        if (_usedBurstDamageQueue.ContainsKey(damageEffectIdString) && _usedBurstDamageQueue[damageEffectIdString].Count > 0)
        {
            controller = _usedBurstDamageQueue[damageEffectIdString].Dequeue();
            controller.gameObject.SetActive(true);
            controller.transform.position = position;
        }
        else
        {
            var effectAsset = SingletonMonoBehaviour<BattleEffectLoader>.Instance.TryGetEffectAsset(damageEffectId, out var asset);
            if (!effectAsset)
            {
                return;
            }

            var obj = (GameObject)Instantiate(asset, position, Quaternion.identity);
            controller = obj.AddComponent<DamageController>();
        }

        controller.transform.SetParent(ParentObject.transform);
        controller.BurstDamageAction = damageAction;
        controller.BurstAttackSeAction = () =>
        {
            SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayBurstAttackSe(soundEffectId);
        };
        // Runs when the burst effect finishes. It clears the character's hit count, sets the
        // background back to 基本 and clears IsExecuting before pooling the instance.
        controller.CompleteAction = () =>
        {
            if (characterController.BurstAttack != null)
            {
                characterController.BurstAttack.ResetCurrentHitCount();
            }

            SingletonMonoBehaviour<BackGroundController>.Instance.OnChangeColor(BattleConst.BackGroundColorType.基本);
            // History is reset only when the gauge is not full and fewer than two bursts have run.
            // For example, a count of 1 with a non-full gauge resets it, while a count of 2 or a
            // full gauge keeps it.
            if (!SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.BurstGauge.IsMaxBurstGauge.Value && SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.BurstAttackExecuteCount < 2)
            {
                SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.ResetHistory();
            }

            SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.IsExecuting.Value = false;
            controller.gameObject.SetActive(false);
            AddUsedBurstDamage(damageEffectIdString, controller);
        };
    }

    /// <summary>
    /// Plays a death particle under the character's ParentObject, tagged by side and drawn on the
    /// character's sorting layer.
    /// </summary>
    public void SpawnDeadParticle(AbstractCharacterController characterController, GameObject particlePrefab)
    {
        var prefabInstanceId = particlePrefab.GetInstanceID();
        BattleParticleController controller;
        if (_usedDeadParticles.ContainsKey(prefabInstanceId) && _usedDeadParticles[prefabInstanceId].Count > 0)
        {
            controller = _usedDeadParticles[prefabInstanceId].Dequeue();
        }
        else
        {
            var obj = (GameObject)Instantiate(particlePrefab, characterController.transform.parent.position, particlePrefab.transform.rotation);
            controller = obj.AddComponent<BattleParticleController>();
        }

        controller.gameObject.SetActive(true);
        // When the particle controller fires this event, the instance goes back under this
        // spawner's ParentObject at the origin, is hidden, and is queued under the prefab id.
        controller.SetEventAction(() =>
        {
            controller.transform.SetParent(ParentObject.transform, false);
            controller.transform.position = Vector3.zero;
            controller.gameObject.SetActive(false);
            AddUsedDeadParticel(prefabInstanceId, controller);
        });
        // Reassigned on every spawn because a pooled instance may have served the other side last
        // time.
        controller.tag = characterController.PlayerType == BattleConstBase.PlayerType.Player ? "Player" : "Enemy";
        controller.name = particlePrefab.name;
        controller.transform.SetParent(characterController.ParentObject.transform);
        controller.transform.position = characterController.transform.parent.position;
        // Each Renderer under each child that BattleSortingLayer allows to be reset is moved to
        // the character's current sorting layer name.
        foreach (var child in controller.gameObject.GetChildren(true))
        {
            var childRenderers = child.GetComponentsInChildren<Renderer>();
            if (!childRenderers.Any())
            {
                return;
            }

            for (int i = 0, length = childRenderers.Length; i < length; i++)
            {
                if (SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.CanResetSortingLayer(childRenderers[i]))
                {
                    SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.SetSortingLayerName(childRenderers[i], characterController.SortingLayerName.Value);
                }
            }
        }

        // Here return leaves only the lambda, so a child without renderers is skipped and the
        // remaining children are still processed.
        controller.gameObject.GetChildren(true).ForEach(x =>
        {
            var renderers = x.GetComponentsInChildren<Renderer>();
            if (!renderers.Any())
            {
                return;
            }

            for (int i = 0, length = renderers.Length; i < length; i++)
            {
                if (SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.CanResetSortingLayer(renderers[i]))
                {
                    SingletonMonoBehaviour<BattleManager>.Instance.BattleSortingLayer.SetSortingLayerName(renderers[i], characterController.SortingLayerName.Value);
                }
            }
        });
    }

    /// <summary>
    /// The queue for an id is created on the first return of that id. The other two Add methods
    /// follow the same shape for their own dictionaries.
    /// </summary>
    private void AddUsedDamage(string assetName, DamageController controller)
    {
        if (_usedDamageQueue.ContainsKey(assetName))
        {
            _usedDamageQueue[assetName].Enqueue(controller);
        }
        else
        {
            var queue = new Queue<DamageController>();
            queue.Enqueue(controller);
            _usedDamageQueue.Add(assetName, queue);
        }
    }

    private void AddUsedBurstDamage(string assetName, DamageController controller)
    {
        if (_usedBurstDamageQueue.ContainsKey(assetName))
        {
            _usedBurstDamageQueue[assetName].Enqueue(controller);
        }
        else
        {
            var queue = new Queue<DamageController>();
            queue.Enqueue(controller);
            _usedBurstDamageQueue.Add(assetName, queue);
        }
    }

    private void AddUsedDeadParticel(int prefabInstanceId, BattleParticleController controller)
    {
        if (_usedDeadParticles.ContainsKey(prefabInstanceId))
        {
            _usedDeadParticles[prefabInstanceId].Enqueue(controller);
        }
        else
        {
            var queue = new Queue<BattleParticleController>();
            queue.Enqueue(controller);
            _usedDeadParticles.Add(prefabInstanceId, queue);
        }
    }

    /// <summary>
    /// 指定Idのダメージエフェクトを削除
    /// </summary>
    /// <param name="effectId"></param>
    public void DestroyDamageEffect(int effectId)
    {
        // Only idle instances are destroyed. Effects still playing are not in the queue and are
        // enqueued again when they complete. The key stays with an empty queue, so the next spawn
        // of that id instantiates a new object.
        string effectIdString = effectId.ToString();
        if (!_usedDamageQueue.ContainsKey(effectIdString))
        {
            return;
        }

        while (_usedDamageQueue[effectIdString].Count > 0)
        {
            var controller = _usedDamageQueue[effectIdString].Dequeue();
            Destroy(controller.gameObject);
        }
    }

    /// <summary>
    /// 指定Idのバーストダメージエフェクトを削除
    /// </summary>
    /// <param name="effectId"></param>
    public void DestroyBurstDamageEffect(int effectId)
    {
        string effectIdString = effectId.ToString();
        if (!_usedBurstDamageQueue.ContainsKey(effectIdString))
        {
            return;
        }

        while (_usedBurstDamageQueue[effectIdString].Count > 0)
        {
            var controller = _usedBurstDamageQueue[effectIdString].Dequeue();
            Destroy(controller.gameObject);
        }
    }

    #endregion
}
