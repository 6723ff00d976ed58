/*
 * Pools and spawns the battle stage gimmick visuals: link lines and rings between enemies, link
 * effect rings, countdowns, marking lines and rings, and generic particle effects. Every Spawn
 * method first reuses an idle instance from its pool queue and reactivates it. Only when that pool
 * is empty does it load the asset through BattleEffectLoader, instantiate it and attach the
 * controller, returning null if no asset exists for the effectId. Idle instances come back through
 * the matching AddUsed method. Particle effects and link effect rings instead requeue themselves
 * from their completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;

public class StageGimmickSpawner : SingletonMonoBehaviour<StageGimmickSpawner>
{
    /// <summary>
    /// Parent for world-space visuals; recycled particle effects are also moved back under it.
    /// </summary>
    public Transform ParentTransform;
    /// <summary>
    /// Parent for countdown visuals, which are placed under a canvas rather than ParentTransform.
    /// </summary>
    public Transform ParentCanvasTransform;

    /// <summary>
    /// A single pool for all link lines, so a reused line may have been built from a different
    /// effectId or gimmick type than the one requested.
    /// </summary>
    private readonly Queue<EnemyLinkLineController> _usedEnemyLinkLineQueue = new Queue<EnemyLinkLineController>();
    /// <summary>
    /// Ring pools are kept per gimmick effect type, so a reused ring always came back under the
    /// same type it is requested for.
    /// </summary>
    private readonly Dictionary<BattleConstBase.StageGimmickEffectType, Queue<EnemyLinkRingController>> _usedEnemyLinkRingQueue = new Dictionary<BattleConstBase.StageGimmickEffectType, Queue<EnemyLinkRingController>>(); 
    private readonly Dictionary<BattleConstBase.StageGimmickEffectType, Queue<BattleParticleController>> _usedEnemyLinkEffectRingQueue = new Dictionary<BattleConstBase.StageGimmickEffectType, Queue<BattleParticleController>>(); 
    private readonly Queue<GimmickCountDownController> _usedCountDownQueue = new Queue<GimmickCountDownController>();
    private readonly Queue<MarkingLineController> _usedMarkingLineQueue = new Queue<MarkingLineController>();
    private readonly Queue<MarkingRingController> _usedMarkingRingQueue = new Queue<MarkingRingController>();

    /// <summary>
    /// Generic effect pools keyed by effectId, so a reused effect is always built from the
    /// requested asset.
    /// </summary>
    private readonly Dictionary<int, Queue<BattleParticleController>> _usedEffectQueue = new Dictionary<int, Queue<BattleParticleController>>();

    /// <summary>
    /// Every spawned line and ring is added to these lists; this class only adds to them and never
    /// removes from them.
    /// </summary>
    public List<EnemyLinkLineController> EnemyLinkLines { get; private set; }
    public List<EnemyLinkRingController> EnemyLinkRings { get; private set; }
    public List<MarkingLineController> MarkingLines { get; private set; }
    public List<MarkingRingController> MarkingRings { get; private set; }

    /// <summary>
    /// Loaded lazily by the first line spawn of either kind and shared by link and marking lines;
    /// it can also be assigned from outside.
    /// </summary>
    public Material[] LinkLineMaterials { get; set; }

    private void Awake()
    {
        // Runs the base singleton setup before the lists are created.
        base.Awake();

        EnemyLinkLines = new List<EnemyLinkLineController>();
        EnemyLinkRings = new List<EnemyLinkRingController>();
        MarkingLines = new List<MarkingLineController>();
        MarkingRings = new List<MarkingRingController>();
    }

    public EnemyLinkLineController SpawnEnemyLinkLine(BattleConstBase.StageGimmickEffectType gimmickEffectType, int effectId, AbstractCharacterController masterController, AbstractCharacterController stackholderController)
    {
        // Loads the three line materials once; later calls skip this while the array is non-null.
        if(LinkLineMaterials == null) {
            var material1 = Resources.Load<Material>("BattleScene/Materials/LinkLine1");
            var material2 = Resources.Load<Material>("BattleScene/Materials/LinkLine2");
            var material3 = Resources.Load<Material>("BattleScene/Materials/LinkLine3");
            LinkLineMaterials = new[] {
                material1, material2, material3
            };
        }

        Vector3 spawnPosition = Vector3.zero;

        EnemyLinkLineController controller;

        if (_usedEnemyLinkLineQueue.Count > 0)
        {
            // Pooled lines are reused regardless of effectId, so effectId is only consulted when
            // the pool is empty.
            controller = _usedEnemyLinkLineQueue.Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            GameObject effectAsset;

            if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out effectAsset))
            {
                return null;
            }

            var effectObject = Instantiate(effectAsset, Vector3.zero, Quaternion.identity);
            controller = effectObject.AddComponent<EnemyLinkLineController>();
        }

        // The line runs from the stackholder to the master, so Start and End are the reverse of
        // the parameter order.
        controller.StartCharacterController = stackholderController;
        controller.EndCharacterController = masterController;
        // Looked up again on reuse as well, so a line always has its renderer set even if it was
        // pooled without one.
        controller.SelfLineRenderer = controller.GetComponent<LineRenderer>();
        controller.GimmickEffectType = gimmickEffectType;

        // A line is placed at the origin, not at a character.
        controller.transform.SetParent(ParentTransform);
        controller.transform.position = spawnPosition;

        EnemyLinkLines.Add(controller);

        return controller;
    }

    public void AddUsedEnemyLinkLine(EnemyLinkLineController controller)
    {
        _usedEnemyLinkLineQueue.Enqueue(controller);
    }

    public EnemyLinkRingController SpawnEnemyLinkRing(BattleConstBase.StageGimmickEffectType gimmickEffectType, int effectId, AbstractCharacterController masterController)
    {
        // Raised by 0.9 unless IsGvGFirst is set. For example, a character whose parent is at (2,
        // 0, 0) gets a ring at (2, 0.9, 0), or at (2, 0, 0) when the flag is set.
        var basePosition = !BattleDataHolder.Instance.IsGvGFirst
            ? new Vector3(0f, 0.9f)
            : Vector3.zero;
        var spawnPosition = masterController.transform.parent.position + basePosition;

        EnemyLinkRingController controller;

        // Reuses a ring only when a pool for this exact type exists and holds at least one
        // instance.
        if (_usedEnemyLinkRingQueue.ContainsKey(gimmickEffectType) && _usedEnemyLinkRingQueue[gimmickEffectType].Count > 0)
        {
            controller = _usedEnemyLinkRingQueue[gimmickEffectType].Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            GameObject effectAsset;

            if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out effectAsset))
            {
                return null;
            }

            var effectObject = Instantiate(effectAsset, spawnPosition, Quaternion.identity);
            controller = effectObject.AddComponent<EnemyLinkRingController>();
        }

        controller.CharacterController = masterController;
        controller.GimmickEffectType = gimmickEffectType;

        // Position is set before reparenting. Because SetParent keeps the world position by
        // default, the ring stays at spawnPosition.
        controller.transform.position = spawnPosition;
        controller.transform.SetParent(ParentTransform);

        EnemyLinkRings.Add(controller);

        return controller;
    }

    public void AddUsedEnemyLinkRing(EnemyLinkRingController controller)
    {
        // Creates the type's queue on first return, so the pool keys come from the returned rings'
        // own types.
        if (!_usedEnemyLinkRingQueue.ContainsKey(controller.GimmickEffectType)) {
            _usedEnemyLinkRingQueue.Add(controller.GimmickEffectType, new Queue<EnemyLinkRingController>());
        }
        _usedEnemyLinkRingQueue[controller.GimmickEffectType].Enqueue(controller);
    }

    public BattleParticleController SpawnEnemyLinkEffectRing(BattleConstBase.StageGimmickEffectType gimmickEffectType, int effectId, AbstractCharacterController masterController)
    {
        BattleParticleController controller;

        var basePosition = !BattleDataHolder.Instance.IsGvGFirst
            ? new Vector3(0f, 0.9f)
            : Vector3.zero;
        var spawnPosition = masterController.transform.parent.position + basePosition;

        if (_usedEnemyLinkEffectRingQueue.ContainsKey(gimmickEffectType) && _usedEnemyLinkEffectRingQueue[gimmickEffectType].Count > 0) {
            controller = _usedEnemyLinkEffectRingQueue[gimmickEffectType].Dequeue();
            controller.gameObject.SetActive(true);
        } else {
            GameObject effectAsset;

            if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out effectAsset)) {
                return null;
            }

            var effectObject = Instantiate(effectAsset, spawnPosition, Quaternion.identity);
            controller = effectObject.AddComponent<BattleParticleController>();
        }

        controller.transform.SetParent(ParentTransform);
        controller.transform.position = spawnPosition;

        // Includes inactive children, so renderers that are switched on later also get the
        // master's sorting layer, unless CanResetSortingLayer rejects them.
        var renderers = controller.GetComponentsInChildren<Renderer>(true);
        renderers.ForEach(x =>
        {
            if (BattleManager.Instance.BattleSortingLayer.CanResetSortingLayer(x))
            {
                BattleManager.Instance.BattleSortingLayer.SetSortingLayerName(x, masterController.SortingLayerName.Value);
            }
        });

        // This callback recycles the ring itself, so callers do not need to return it. It rebinds
        // on every spawn, so it always captures the current type.
        controller.SetEventAction(() =>
        {
            controller.gameObject.SetActive(false);
            AddUsedEnemyLinkEffectRing(controller, gimmickEffectType);
        }, null, null, null);

        return controller;
    }

    public void AddUsedEnemyLinkEffectRing(BattleParticleController controller, BattleConstBase.StageGimmickEffectType gimmickEffectType)
    {
        if (!_usedEnemyLinkEffectRingQueue.ContainsKey(gimmickEffectType)) {
            _usedEnemyLinkEffectRingQueue.Add(gimmickEffectType, new Queue<BattleParticleController>());
        }
        _usedEnemyLinkEffectRingQueue[gimmickEffectType].Enqueue(controller);
    }

    public GimmickCountDownController SpawnCountDown(AbstractCharacterController targetCharacterController,
                                                     int effectId)
    {
        // A countdown sits higher than a ring, 1.8 up instead of 0.9, unless IsGvGFirst is set.
        var basePosition = !BattleDataHolder.Instance.IsGvGFirst
            ? new Vector3(0f, 1.8f)
            : Vector3.zero;
        var spawnPosition = targetCharacterController.transform.parent.position + basePosition;

        GimmickCountDownController controller;

        // Plain and marking countdowns share this one pool, whatever their effectId.
        if (_usedCountDownQueue.Count > 0)
        {
            controller = _usedCountDownQueue.Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            GameObject effectAsset;

            if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out effectAsset))
            {
                return null;
            }

            var effectObject = Instantiate(effectAsset, spawnPosition, Quaternion.identity);
            controller = effectObject.AddComponent<GimmickCountDownController>();
        }

        controller.transform.SetParent(ParentCanvasTransform);
        controller.transform.position = spawnPosition;

        var renderers = controller.GetComponentsInChildren<Renderer>(true);
        renderers.ForEach(x =>
        {
            if (BattleManager.Instance.BattleSortingLayer.CanResetSortingLayer(x))
            {
                BattleManager.Instance.BattleSortingLayer.SetSortingLayerName(x,
                                                                              targetCharacterController.SortingLayerName.Value);
            }
        });

        return controller;
    }

    public void AddUsedCountDown(GimmickCountDownController controller)
    {
        // Compares GameObject instance IDs, so returning the same countdown twice queues it only
        // once. Otherwise two later spawns could receive the same object.
        if (_usedCountDownQueue.Any(x => x.gameObject.GetInstanceID() == controller.gameObject.GetInstanceID()))
        {
            return;
        }

        _usedCountDownQueue.Enqueue(controller);
    }

    public GimmickCountDownController SpawnMarkingCountDown(BattleConstBase.StageGimmickEffectType gimmickEffectType, int effectId, AbstractCharacterController targetCharacterController)
    {
        var basePosition = !BattleDataHolder.Instance.IsGvGFirst
            ? new Vector3(0f, 1.8f)
            : Vector3.zero;
        var spawnPosition = targetCharacterController.transform.parent.position + basePosition;

        GimmickCountDownController controller;

        // Uses the same pool and placement as SpawnCountDown, including the canvas parent and the
        // 1.8 offset.
        if (_usedCountDownQueue.Count > 0)
        {
            controller = _usedCountDownQueue.Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            GameObject effectAsset;

            if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out effectAsset))
            {
                return null;
            }

            var effectObject = Instantiate(effectAsset, spawnPosition, Quaternion.identity);
            controller = effectObject.AddComponent<GimmickCountDownController>();
        }

        controller.transform.SetParent(ParentCanvasTransform);
        controller.transform.position = spawnPosition;

        var renderers = controller.GetComponentsInChildren<Renderer>(true);
        renderers.ForEach(x =>
        {
            if (BattleManager.Instance.BattleSortingLayer.CanResetSortingLayer(x))
            {
                BattleManager.Instance.BattleSortingLayer.SetSortingLayerName(x,
                                                                              targetCharacterController.SortingLayerName.Value);
            }
        });

        return controller;
    }

    public MarkingLineController SpawnMarkingLine(AbstractCharacterController startController, AbstractCharacterController endController, int effectId)
    {
        if (LinkLineMaterials == null)
        {
            var material1 = Resources.Load<Material>("BattleScene/Materials/LinkLine1");
            var material2 = Resources.Load<Material>("BattleScene/Materials/LinkLine2");
            var material3 = Resources.Load<Material>("BattleScene/Materials/LinkLine3");
            LinkLineMaterials = new[] {
                material1, material2, material3
            };
        }

        // Like link lines, marking lines start at the origin under ParentTransform and share a
        // single pool whatever their effectId.
        Vector3 spawnPosition = Vector3.zero;

        MarkingLineController controller;

        if (_usedMarkingLineQueue.Count > 0)
        {
            controller = _usedMarkingLineQueue.Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            GameObject effectAsset;

            if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out effectAsset))
            {
                return null;
            }

            var effectObject = Instantiate(effectAsset, spawnPosition, Quaternion.identity);
            controller = effectObject.AddComponent<MarkingLineController>();
        }

        // Unlike link lines, the start and end characters are kept in parameter order.
        controller.StartCharacterController = startController;
        controller.EndCharacterController = endController;
        controller.SelfLineRenderer = controller.GetComponent<LineRenderer>();


        controller.transform.SetParent(ParentTransform);
        controller.transform.position = spawnPosition;

        MarkingLines.Add(controller);

        return controller;
    }

    public void AddUsedMarkingLine(MarkingLineController controller)
    {
        _usedMarkingLineQueue.Enqueue(controller);
    }

    public MarkingRingController SpawnMarkingRing(BattleConstBase.StageGimmickEffectType gimmickEffectType, AbstractCharacterController masterController, int effectId)
    {
        var basePosition = !BattleDataHolder.Instance.IsGvGFirst
            ? new Vector3(0f, 0.9f)
            : Vector3.zero;
        var spawnPosition = masterController.transform.parent.position + basePosition;

        MarkingRingController controller;

        // One pool for all marking rings, so effectId is only used when nothing is pooled.
        if (_usedMarkingRingQueue.Count > 0)
        {
            controller = _usedMarkingRingQueue.Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            GameObject effectAsset;

            if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out effectAsset))
            {
                return null;
            }

            var effectObject = Instantiate(effectAsset, spawnPosition, Quaternion.identity);
            controller = effectObject.AddComponent<MarkingRingController>();
        }

        controller.CharacterController = masterController;

        // Set before reparenting, as with link rings; the world position still ends up at
        // spawnPosition.
        controller.transform.position = spawnPosition;
        controller.transform.SetParent(ParentTransform);

        MarkingRings.Add(controller);

        return controller;
    }

    public void AddUsedMarkingRing(MarkingRingController controller)
    {
        _usedMarkingRingQueue.Enqueue(controller);
    }

    public BattleParticleController SpawnEffect(int effectId, AbstractCharacterController targetCharacterController)
    {
        // Always uses a 0.9 upward offset, whatever IsGvGFirst says, and places the effect under
        // ParentTransform.
        return SpawnEffect(effectId, targetCharacterController, new Vector3(0f, 0.9f), ParentTransform);
    }

    public BattleParticleController SpawnEffect(int effectId,
                                                AbstractCharacterController targetCharacterController,
                                                Vector3 offset, Transform parentTransform)
    {
        // Positions are taken from the target's parent transform, and the target's sorting layer
        // is applied to the effect.
        return SpawnEffect(effectId,
                           targetCharacterController.transform.parent.position + offset,
                           parentTransform,
                           targetCharacterController.SortingLayerName.Value,
                           null,
                           null);
    }

    public BattleParticleController SpawnEffect(int effectId,
                                                AbstractCharacterController targetCharacterController,
                                                Vector3 offset)
    {
        return SpawnEffect(effectId,
                           targetCharacterController.transform.parent.position + offset,
                           ParentTransform,
                           targetCharacterController.SortingLayerName.Value,
                           null,
                           null);
    }

    /// <summary>
    /// Passes a null sorting layer, so the effect's renderers keep their own layers. fireAction and
    /// completeAction are forwarded to the particle controller.
    /// </summary>
    public BattleParticleController SpawnEffect(int effectId, Vector3 position, Action fireAction, Action completeAction)
    {
        return SpawnEffect(effectId, position, ParentTransform, null, fireAction, completeAction);
    }

    /// <summary>
    /// Shared implementation behind every SpawnEffect overload. It reuses or creates an instance by
    /// effectId, places it, optionally applies a sorting layer, and wires the recycle callback.
    /// </summary>
    private BattleParticleController SpawnEffect(int effectId,
                                                 Vector3 position,
                                                 Transform parenTransform,
                                                 string sortingLayerName,
                                                 Action fireAction,
                                                 Action completeAction)
    {
        BattleParticleController controller;

        if (_usedEffectQueue.ContainsKey(effectId) && _usedEffectQueue[effectId].Count > 0)
        {
            controller = _usedEffectQueue[effectId].Dequeue();
            controller.gameObject.SetActive(true);
        }
        else
        {
            GameObject effectAsset;

            if (!BattleEffectLoader.Instance.TryGetEffectAsset(effectId, out effectAsset))
            {
                return null;
            }

            var effectObject = Instantiate(effectAsset, position, Quaternion.identity);
            controller = effectObject.AddComponent<BattleParticleController>();
        }

        controller.transform.SetParent(parenTransform);
        controller.transform.position = position;

        // An empty or null layer name leaves all renderers unchanged.
        if (!string.IsNullOrEmpty(sortingLayerName))
        {
            var renderers = controller.GetComponentsInChildren<Renderer>(true);
            renderers.ForEach(x =>
            {
                if (BattleManager.Instance.BattleSortingLayer.CanResetSortingLayer(x))
                {
                    BattleManager.Instance.BattleSortingLayer.SetSortingLayerName(x,
                                                                                  sortingLayerName);
                }
            });
        }

        // On completion the effect returns under ParentTransform, because it may have been spawned
        // under a caller-supplied parent. It is then hidden and pooled under its effectId.
        var actions = new Action(() =>
                                 {
                                     controller.transform.SetParent(ParentTransform);
                                     controller.gameObject.SetActive(false);
                                     AddUsedEffect(effectId, controller);
                                 });
        if (completeAction != null)
        {
            // The caller's completeAction is appended to the delegate, so it runs after the effect
            // has already been recycled.
            actions += completeAction;
        }

        // The recycle chain goes in the first slot and fireAction in the fourth. The middle two
        // slots are always null here.
        controller.SetEventAction(actions, null, null, fireAction);

        return controller;
    }

    public void AddUsedEffect(int effectId, BattleParticleController controller)
    {
        // Creates the queue for a new effectId on the first return.
        if (!_usedEffectQueue.ContainsKey(effectId))
        {
            _usedEffectQueue.Add(effectId, new Queue<BattleParticleController>());
        }
        _usedEffectQueue[effectId].Enqueue(controller);
    }

    /// <summary>
    /// 何回も使われないeffectIdの場合に消す メモリ解放
    /// </summary>
    /// <param name="effectId"></param>
    public void DestroyEffect(int effectId)
    {
        // Does nothing for an effectId that was never returned to the pool.
        if (!_usedEffectQueue.ContainsKey(effectId))
        {
            return;
        }

        // Destroys only the idle instances in the pool; effects still playing are untouched and
        // will be queued again when they complete. The key stays in the dictionary, holding an
        // empty queue.
        while (_usedEffectQueue[effectId].Count > 0)
        {
            var controller = _usedEffectQueue[effectId].Dequeue();
            Destroy(controller.gameObject);
        }
    }
}
