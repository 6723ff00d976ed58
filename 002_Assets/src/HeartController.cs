/*
 * Runs one pooled heart pickup through its life. The spawner starts OnDrop, which launches the
 * bounce fall of the Heart child as a UniRx coroutine held in _disposables and meanwhile scales
 * the root in with OnFadeIn. OnAbsorbed or OnHide disposes that subscription to stop any fall
 * still running. Either one then deactivates the object, zeroes both positions and hands the heart
 * back to ItemSpawnerController's heart queue. OnAbsorbed and HealHitPoint read Target, so
 * SetTarget must come before them.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

public partial class HeartController : MonoBehaviour
{
    /// <summary>
    /// Durations in seconds for the flight to the target, the bounce fall and the scale-in.
    /// </summary>
    const float AbsorbTime = 0.6f;   // { param(0.6f) } 吸収モーションの所要時間
    const float DropTime = 0.42f;    // { param(0.42f) } ドロップ時間
    /// <summary>
    /// Heal percentage: HealHitPoint adds MaxHitPoint * 2 / 100, multiplying before dividing, so a
    /// maximum of 1500 heals 30.
    /// </summary>
    const int HealHeartRate = 2;     // { param(2) } 回復量計算の際のかける数
    const float FadeTime = 0.15f;    // { param(0.15f) } フェードイン時間

    readonly CompositeDisposable _disposables = new CompositeDisposable();
    readonly Vector3 _showScale = new Vector3(1.0f, 1.0f, 1.0f);
    /// <summary>
    /// The scale-in eases from this x to _showScale.y, that is from 0 to 1.
    /// </summary>
    readonly Vector3 _hideScale = new Vector3(0.0f, 0.0f, 1.0f);

    public SpriteRenderer SpriteRenderer;

    public AbstractCharacterController Target { get; private set; }

    public GameObject Heart;

    public ParticleSystem KiraKira;

    public void SetTarget(AbstractCharacterController target)
    {
        Target = target;
    }

    /// <summary>
    /// ハートが吸収された際の処理
    /// </summary>
    public IEnumerator OnAbsorbed()
    {
        // Stops the drop coroutine if the heart is absorbed mid-fall, so the fall and the flight
        // do not both write Heart.transform.position.
        _disposables.Dispose();  // ハート生成後無条件ハート移動を中止する

        KiraKira.gameObject.SetActive(true);

        // Draws in the target's sorting layer at order 100, above lower orders in that layer.
        SpriteRenderer.sortingLayerName = Target.SortingLayerName.Value; // enemyの前または後に設定
        SpriteRenderer.sortingOrder = 100;

        // wait delay time for random
        var delay = 0.0f;
        // Waits a random 0 to 0.25 s, counted in frame deltas, before the flight starts.
        var rnd = Random.Range(0.0f, 0.25f);
        while (delay <= rnd)
        {
            delay += Time.deltaTime;
            yield return null;
        }

        var startTime = Time.time;
        var currentTime = Time.time;

        // X座標のイージング関数はlinearで固定
        var easingFunctionX = EasingFunctionFactory.Create(EaseType.Linear);

        // Y座標のイージング関数は設定された関数を利用
        var easingFunctionY = EasingFunctionFactory.Create(EaseType.EaseInOutBack);

        // スピードを調整するイージング関数
        var speedFunction = EasingFunctionFactory.Create(EaseType.EaseInOutCubic);

        var startPosition = transform.position;
        var endPosition = Target.transform.parent.position + new Vector3(0.0f, 0.7f, 0.0f);

        // The loop does not snap to the end point; the heart is hidden and reset right after it
        // instead.
        while (currentTime < startTime + AbsorbTime)
        {
            // Elapsed time is first mapped through EaseInOutCubic and that result drives both
            // axes: x moves linearly, y follows EaseInOutBack, which overshoots past its ends.
            var percentage = speedFunction.Calculate(0.0f, 1.0f, (currentTime - startTime) / AbsorbTime);
            var positionX = easingFunctionX.Calculate(startPosition.x, endPosition.x, percentage);
            var positionY = easingFunctionY.Calculate(startPosition.y, endPosition.y, percentage);

            Heart.transform.position = new Vector3(positionX, positionY);

            currentTime += Time.deltaTime;
            yield return null;
        }

        // Deactivation and position resets come before AddUsedHeart, so a heart taken from the
        // queue starts at the origin.
        gameObject.SetActive(false);
        transform.position = Vector3.zero;
        Heart.transform.position = Vector3.zero;
        KiraKira.gameObject.SetActive(false);

        ItemSpawnerController.Instance.AddUsedHeart(this);
    }

    /// <summary>
    /// ハートドロップ演出途中からアイテムが削除された場合の処理
    /// </summary>
    public void OnHide()
    {
        _disposables.Dispose();

        gameObject.SetActive(false);
        transform.position = Vector3.zero;
        Heart.transform.position = Vector3.zero;
        KiraKira.gameObject.SetActive(false);

        ItemSpawnerController.Instance.AddUsedHeart(this);
    }

    /// <summary>
    /// ハートドロップ演出：敵の足元へ落ちる動きを始め、続けてフェードインする
    /// </summary>
    /// <param name="enemy">ハートを落とした敵</param>
    public IEnumerator OnDrop(AbstractCharacterController enemy)
    {
        var startPosition = Heart.transform.position;
        // Lands within ±0.6 in x and up to 0.3 below the enemy parent's position.
        var endPosition = enemy.transform.parent.position + new Vector3(Random.Range(-0.6f, 0.6f), Random.Range(-0.3f, 0.0f));
        // The fall runs detached with an error handler that does nothing; its subscription sits in
        // _disposables so OnAbsorbed, OnHide or OnDestroy can stop it.
        Observable.FromCoroutine<Unit>((observer, cancel) => DropAsync(observer, cancel, startPosition, endPosition))
            .Subscribe(_ => { }, ex => { })
            .AddTo(_disposables);

        // OnDrop returns when the 0.15 s scale-in ends, while the 0.42 s fall may still be
        // running.
        yield return StartCoroutine(OnFadeIn());
    }

    /// <summary>
    /// ドロップ演出1番目の落下演出
    /// </summary>
    private IEnumerator DropAsync(System.IObserver<Unit> observer, CancellationToken cancel, Vector3 startPosition, Vector3 endPosition)
    {
        var startTime = Time.time;
        var currentTime = Time.time;

        var easingFunctionX = EasingFunctionFactory.Create(EaseType.Linear);
        var easingFunctionY = EasingFunctionFactory.Create(EaseType.EaseOutBounce);

        while (currentTime < startTime + DropTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            var percentage = (currentTime - startTime) / DropTime;
            Heart.transform.position = new Vector3(
                easingFunctionX.Calculate(startPosition.x, endPosition.x, percentage),
                easingFunctionY.Calculate(startPosition.y, endPosition.y, percentage));

            currentTime += Time.deltaTime;
            yield return null;
        }

        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        Heart.transform.position = endPosition;
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// ドロップ演出2番目のフェードイン演出
    /// </summary>
    /// <returns>Task</returns>
    public IEnumerator OnFadeIn()
    {
        // Plays every active ParticleSystem on this object and its children as the scale-in
        // starts.
        var particleSystems = GetComponentsInChildren<ParticleSystem>();
        particleSystems.ForEach(x => x.Play());

        SpriteRenderer.sortingLayerName = "Particle"; // 他プレハブに侵食しないParticle中で一番優先度の高いものを指定

        var startTime = Time.time;
        var currentTime = Time.time;

        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutCubic);

        while (currentTime < startTime + FadeTime)
        {
            var percentage = (currentTime - startTime) / FadeTime;
            var scale = easingFunction.Calculate(_hideScale.x, _showScale.y, percentage);

            // The two-argument Vector3 sets z to 0 during the scale-in; the snap afterwards
            // restores _showScale with z at 1.
            transform.localScale = new Vector3(scale, scale);

            currentTime += Time.deltaTime;
            yield return null;
        }

        transform.localScale = _showScale;
    }

    /// <summary>
    /// ハートを吸収した際に 回復量を計算する
    /// </summary>
    /// <returns>回復済みHP数</returns>
    public int HealHitPoint()
    {
        bool maxHit; // 突破

        return Target.Character.AddHitPoint(Target.Character.MaxHitPoint.Get() * HealHeartRate / 100, out maxHit);
    }

    void OnDestroy() { _disposables.Dispose(); }
}
