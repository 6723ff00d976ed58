/*
 * Pools and spawns battle drops, each kind in its own queue: coins, normal and rare souls, normal
 * and rare treasures, hearts and heal effects. Spawn<T> takes an inactive object from the given
 * queue or instantiates the prefab. The Spawn methods then parent the object under ParentObject
 * and place it near the enemy. For coins, souls and treasures they also set an exit callback that
 * updates the UI counter, hides the object and puts it back in its source queue. Hearts come back
 * through AddUsedHeart from HeartController, and heal effects through the callback given to
 * SetEventAction.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;

public class ItemSpawnerController : SingletonMonoBehaviour<ItemSpawnerController>
{
    /// <summary>
    /// Uniform x/y scales set on every spawned soul and treasure; z keeps the object's own value.
    /// </summary>
    const float SoulScale = 0.85f;  // { param(0.85f) } 敵からドロップする魂の大きさ
    const float TreasureScale = 0.8f; // { param(0.8f) } 敵からドロップする宝箱の大きさ

    // Amp上で設定されるアイテム
    public GameObject CoinPrefab;
    public GameObject HeartPrefab;
    public GameObject ParentObject;

    // 回復数描画クラス
    public GameObject HealParentObject;

    public GameObject SoulDropNormal;
    public GameObject SoulDropRare;
    public GameObject TreasureDropNormal;
    public GameObject TreasureDropRare;

    /// <summary>
    /// Objects enter these queues when returned after use, and the return paths shown here hide
    /// them first; nothing is destroyed here.
    /// </summary>
    readonly Queue<DropItemController> _usedCoinQueue = new Queue<DropItemController>();
    readonly Queue<HeartController> _usedHeartQueue = new Queue<HeartController>();
    readonly Queue<BattleParticleController> _usedHealQueue = new Queue<BattleParticleController>();
    readonly Queue<DropItemController> _usedSoulQueue = new Queue<DropItemController>();
    readonly Queue<DropItemController> _usedRareSoulQueue = new Queue<DropItemController>();
    readonly Queue<DropItemController> _usedTreasureQueue = new Queue<DropItemController>();
    readonly Queue<DropItemController> _usedRareTreasureQueue = new Queue<DropItemController>();

    public void SpawnSoul(EnemyController enemy, bool isRare)
    {
        // The rare flag picks both the prefab and the queue, and the exit callback below reuses
        // it, so the object goes back to the queue it came from.
        var itemController = isRare ? Spawn<DropItemController>(_usedRareSoulQueue, SoulDropRare) : Spawn<DropItemController>(_usedSoulQueue, SoulDropNormal);

        itemController.transform.SetParent(ParentObject.transform);

        // 位置調整
        var rx = UnityEngine.Random.Range(-0.3f, 0.3f);
        // Vertical offset is 0.4 to 1.0 above the enemy's origin: a random ±0.3 around 0.7.
        var ry = UnityEngine.Random.Range(-0.3f, 0.3f) + 0.7f;
        itemController.transform.position = new Vector3(enemy.transform.position.x + rx, enemy.transform.position.y + ry, enemy.transform.position.z);

        // 大きさ調整
        itemController.transform.localScale = new Vector3(SoulScale, SoulScale, itemController.transform.localScale.z);

        // Assignment replaces the callback left by the object's previous use, so the closure
        // carries this spawn's isRare.
        itemController.AnimationExitAction = () =>
        {
            UIRootManager.Instance.UiDropRewardCountController.IncrementSoulCount();
            itemController.gameObject.SetActive(false);
            AddUsedSoul(itemController, isRare);
        };
    }

    public void SpawnTreasure(EnemyController enemy, bool isRare)
    {
        var itemController = isRare ? Spawn<DropItemController>(_usedRareTreasureQueue, TreasureDropRare) : Spawn<DropItemController>(_usedTreasureQueue, TreasureDropNormal);

        itemController.transform.SetParent(ParentObject.transform);


        // 位置調整
        var rx = UnityEngine.Random.Range(-0.3f, 0.3f);
        var ry = UnityEngine.Random.Range(-0.3f, 0.3f) + 0.7f;
        itemController.transform.position = new Vector3(enemy.transform.position.x + rx, enemy.transform.position.y + ry, enemy.transform.position.z);

        // 大きさ調整
        itemController.transform.localScale = new Vector3(TreasureScale, TreasureScale, itemController.transform.localScale.z);

        itemController.AnimationExitAction = () =>
        {
            UIRootManager.Instance.UiDropRewardCountController.IncrementTresureCount();
            itemController.gameObject.SetActive(false);
            AddUsedTreasure(itemController, isRare);
        };
    }

    public void SpawnGold(EnemyController enemy, int gold)
    {
        // No coin is spawned for zero or negative gold, so AddGold is never called with such
        // values from here.
        if (gold <= 0)
        {
            return;
        }

        var coinController = Spawn<DropItemController>(_usedCoinQueue, CoinPrefab);

        coinController.transform.SetParent(ParentObject.transform);
        // Coins appear 0.7 above the enemy's origin with no random offset, and their scale is left
        // as it is.
        coinController.transform.position = new Vector3(enemy.transform.position.x, enemy.transform.position.y + 0.7f, enemy.transform.position.z);

        coinController.AnimationExitAction = () =>
        {
            UIRootManager.Instance.UiGoldCountController.AddGold(gold);
            coinController.gameObject.SetActive(false);
            AddUsedGold(coinController);
        };
    }

    /// <summary>
    /// ハートドロップ
    /// </summary>
    /// <param name="enemy">enemy Controller</param>
    /// <param name="basePosition">basePosition</param>
    public void SpawnHeart(AbstractCharacterController enemy, Vector3 basePosition)
    {
        // 非常に小さい（0.6?-0.75?）ハートエフェクト出現
        var heartController = Spawn<HeartController>(_usedHeartQueue, HeartPrefab);
        // HealParticleがWald Heartの子供として動くのを防ぐ
        heartController.transform.SetParent(ParentObject.transform, false);

        // ハートの大きさをランダムに00.6~0.75?にする
        var targetScale = UnityEngine.Random.Range(0.6f, 0.75f);

        // 初期位置はenemyの原点　すなわち足元なので、上にあげてます
        var targetPosition = basePosition + new Vector3(0, 0.7f, 0);

        // ターゲット終点
        heartController.transform.position = targetPosition;

        // リサイズ
        heartController.transform.localScale = new Vector3(targetScale, targetScale, heartController.transform.localScale.z);

        // 吸収対象を格納する
        BattleManager.Instance.Heart.AddHeart(heartController);
        // OnDrop runs as a coroutine owned by this spawner, not by the heart, and starts only
        // after the heart is registered with BattleManager.
        StartCoroutine(heartController.OnDrop(enemy));
    }

    /// <summary>
    /// HPがアニメーションで回復する処理
    /// </summary>
    /// <param name="target">target 位置</param>
    public void SpawnHeal(Vector3 target)
    {
        BattleParticleController prefabController;

        // 回復演出用、Prefabから作る
        if (_usedHealQueue.Count > 0)
        {
            prefabController = _usedHealQueue.Dequeue();
            prefabController.gameObject.SetActive(true);
        }
        else
        {
            GameObject healParticlePrefab;
            // With no pooled effect and no loaded asset for this effect id, nothing is spawned and
            // no callback is set.
            if (!BattleEffectLoader.Instance.TryGetEffectAsset(200032, out healParticlePrefab))
            {
                return;
            }

            // A new effect is created at the target; a reused one is moved there after
            // reparenting.
            var healParticleObject = (GameObject)Instantiate(healParticlePrefab, target, Quaternion.identity);
            prefabController = healParticleObject.AddComponent<BattleParticleController>();
        }

        prefabController.transform.SetParent(HealParentObject.transform);
        prefabController.transform.position = target;
        // When SetEventAction fires this callback, it hides the effect and returns it to the heal
        // queue.
        prefabController.SetEventAction(() =>
        {
            prefabController.gameObject.SetActive(false);
            AddUsedHeal(prefabController);
        });
    }

    static T Spawn<T>(Queue<T> usedQueue, GameObject prefab) where T : MonoBehaviour
    {
        if (usedQueue.Count > 0)
        {
            var controller = usedQueue.Dequeue();
            controller.gameObject.SetActive(true);
            return controller;
        }
        // Instantiate creates the object with no parent; every caller reparents and positions it
        // afterwards. GetComponent returns null if the prefab lacks T.
        var controllerObject = Instantiate(prefab);
        return controllerObject.GetComponent<T>();
    }

    public void AddUsedHeart(HeartController usedController)
    {
        _usedHeartQueue.Enqueue(usedController);
    }

    public void AddUsedHeal(BattleParticleController usedObject)
    {
        _usedHealQueue.Enqueue(usedObject);
    }

    void AddUsedGold(DropItemController usedController)
    {
        _usedCoinQueue.Enqueue(usedController);
    }

    void AddUsedSoul(DropItemController usedController, bool isRare)
    {
        // Rare and normal objects go back to separate queues, so later spawns of each kind reuse
        // objects made from the matching prefab.
        if (isRare)
        {
            _usedRareSoulQueue.Enqueue(usedController);
        }
        else
        {
            _usedSoulQueue.Enqueue(usedController);
        }
    }

    void AddUsedTreasure(DropItemController usedController, bool isRare)
    {
        if (isRare)
        {
            _usedRareTreasureQueue.Enqueue(usedController);
        }
        else
        {
            _usedTreasureQueue.Enqueue(usedController);
        }
    }
}
