/*
 * Relays events from a damage effect to callbacks set by its owner and to the camera controller,
 * and reports when the effect's particles have all stopped. Completion is checked each frame in
 * two places: a subscription made in OnEnable, which fires CompleteAction and then drops the
 * particle array, and Update, which checks only while that array is still set. OnAnimationEnd can
 * also report completion directly.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using static Assets.Scripts.Core.Battle.BattleCore.CameraAnimation;
using UniRx;
using UnityEngine;

public class DamageController : MonoBehaviour
{
    // パーティクル・システム
    ParticleSystem[] _particleSystems;
    /// <summary>
    /// ダメージ発生時に発火
    /// </summary>
    public Action DamageAction { get; set; }

    /// <summary>
    /// バーストダメージ発生時に発火
    /// </summary>
    public Action BurstDamageAction { get; set; }

    /// <summary>
    /// 演出終了時に発火
    /// </summary>
    public Action CompleteAction { get; set; }

    // バーストアタック中の演出SE再生時に発火
    public Action BurstAttackSeAction { get; set; }

    void OnEnable()
    {
        // The array is rebuilt on each enable; GetComponentsInChildren without includeInactive
        // skips inactive children.
        _particleSystems = GetComponentsInChildren<ParticleSystem>();

        // パーティクルシステムがついていなかったら終了
        if (_particleSystems.Length <= 0)
        {
            // With no particle systems the watch is skipped, and Update also returns early, so
            // only OnAnimationEnd can report completion.
            return;
        }

        // Runs once per frame until this component is disabled.
        Observable.EveryUpdate().TakeUntilDisable(this)
            .Subscribe(x =>
            {
                // パーティクルが全て止まっていなかったら終了
                if (!_particleSystems.All(p => p.isStopped))
                {
                    return;
                }

                // 所属しているオブジェクトが無効だったら終了
                if (!gameObject.activeSelf)
                {
                    return;
                }

                // 処理があれば終了通知を出す
                if (CompleteAction != null)
                {
                    CompleteAction();

                    // 参照を切る
                    _particleSystems = null;
                }
            }, ex =>
            {
                // 参照を切る
                _particleSystems = null;
            });
    }

    void Update()
    {
        // Any exception raised by the checks below or by CompleteAction is discarded here.
        try
        {
            // パーティクルが無かったら終了
            if (_particleSystems == null)
            {
                return;
            }

            if (_particleSystems.Length <= 0)
            {
                return;
            }

            // Completion requires every particle system to be stopped, not just one.
            if (!_particleSystems.All(x => x.isStopped))
            {
                return;
            }

            // 所属しているオブジェクトが無効だったら終了
            if (!gameObject.activeSelf)
            {
                return;
            }

            // 処理があれば終了通知を出す
            if (CompleteAction != null)
            {
                CompleteAction();
            }
        }
        catch (Exception)
        {
        }
    }

    void OnDamage()
    {
        // The callbacks are optional, so a null one turns the event into a no-op.
        if (DamageAction != null)
        {
            DamageAction();
        }
    }

    void OnBurstDamage()
    {
        if (BurstDamageAction != null)
        {
            BurstDamageAction();
        }
    }

    void OnBurstAttackEffectSeAnimationEvent()
    {
        if (BurstAttackSeAction!= null)
        {
            BurstAttackSeAction();
        }
    }

    public void OnCameraHorizontalFixedShake()
    {
        SingletonMonoBehaviour<CameraController>.Instance.OnHorizontalFixedShake();
    }

    public void OnCameraVerticalFixedShake()
    {
        SingletonMonoBehaviour<CameraController>.Instance.OnVerticalFixedShake();
    }


    void OnCameraHorizontalShake(int playType)
    {
        // A playType of 0 passes true, and any other value passes false.
        SingletonMonoBehaviour<CameraController>.Instance.OnHorizontalShake(playType == 0);
    }

    void OnCameraVerticalShake(int playType)
    {
        SingletonMonoBehaviour<CameraController>.Instance.OnVerticalShake(playType == 0);
    }

    void OnVerticalHorizontalFixedShake(int shakeType)
    {
        // The integer from the event is cast straight to ShakeType without a range check.
        SingletonMonoBehaviour<CameraController>.Instance.OnVerticalHorizontalFixedShake((ShakeType)shakeType);
    }

    /// <summary>
    /// アニメーションイベントから発火
    /// </summary>
    void OnAnimationEnd()
    {
        if (CompleteAction != null)
        {
            CompleteAction();
        }
    }
}
