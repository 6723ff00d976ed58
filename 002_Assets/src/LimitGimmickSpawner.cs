/*
 * Pools particle-effect controllers by effect id. Spawn reuses a hidden controller for that id or
 * instantiates the loaded asset, places it under ParenTransform, and adds a completion step that
 * hides it and returns it to that id's queue. DestroyEffect destroys the controllers currently
 * pooled for an id.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using UnityEngine;

public class LimitGimmickSpawner : SingletonMonoBehaviour<LimitGimmickSpawner>
{
    public Transform ParenTransform;

    readonly Dictionary<int, Queue<BattleParticleController>> _usedQueues = new Dictionary<int, Queue<BattleParticleController>>();

    public BattleParticleController Spawn(int effectId, Vector3 position, System.Action fireAction = null, System.Action completeAction = null)
    {
        BattleParticleController controller;
        if (_usedQueues.ContainsKey(effectId) && _usedQueues[effectId].Count > 0)
        {
            controller = _usedQueues[effectId].Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            GameObject prefab;
            if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out prefab))
            {
                // Returns null when no controller is pooled for this id and the asset is not
                // loaded, so callers must check the result.
                return null;
            }

            var controllerObject = (GameObject)Instantiate(prefab, position, Quaternion.identity);
            controller = controllerObject.AddComponent<BattleParticleController>();
        }

        // With +=, the caller's completeAction runs first, then the pooling step; a null
        // completeAction just becomes that step.
        completeAction += () =>
        {
            controller.gameObject.SetActive(false);
            AddUsedEffect(effectId, controller);
        };

        controller.transform.SetParent(ParenTransform);
        controller.transform.position = position;
        controller.SetEventAction(completeAction, null, null, fireAction);

        return controller;
    }

    void AddUsedEffect(int effectId, BattleParticleController controller)
    {
        if (!_usedQueues.ContainsKey(effectId))
        {
            _usedQueues.Add(effectId, new Queue<BattleParticleController>());
        }
        _usedQueues[effectId].Enqueue(controller);
    }

    /// <summary>
    /// Only controllers already returned are destroyed; ones still playing go back into the queue
    /// later.
    /// </summary>
    public void DestroyEffect(int effectId)
    {
        if (!_usedQueues.ContainsKey(effectId))
        {
            return;
        }

        while (_usedQueues[effectId].Count > 0)
        {
            var controller = _usedQueues[effectId].Dequeue();
            Destroy(controller.gameObject);
        }
    }
}
