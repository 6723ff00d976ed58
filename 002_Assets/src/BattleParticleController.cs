/*
 * Watches the particle systems under its GameObject and runs the callbacks given through
 * SetEventAction. Once every child particle system has stopped, it runs any pending fire action
 * and then the completion action. The other On methods run the damage, burst-damage and fire
 * actions at most once each, or pass camera shakes on to CameraController.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using UnityEngine;
using UniRx;
using Object = System.Object;

public class BattleParticleController : MonoBehaviour
{
    private ParticleSystem[] _particleSystems;

    private Action _damageAction;

    private Action _burstDamageAction;

    private Action _fireAction;

    public Action CompleteAction { get; private set; }

    private void OnEnable()
    {
        // Collected again on each enable, so a re-enabled object is watched afresh. With no
        // particle systems no watcher starts, and only OnAnimationEnd can run the completion
        // action.
        _particleSystems = GetComponentsInChildren<ParticleSystem>();

        if (_particleSystems.Length <= 0)
        {
            return;
        }

        // TakeUntilDisable ends the per-frame check when this component is disabled.
        Observable.EveryUpdate()
            .TakeUntilDisable(this)
            .Subscribe(x =>
            {
                if (_particleSystems == null || _particleSystems.All(p => p.isStopped) == false)
                {
                    return;
                }

                if (gameObject.activeSelf == false || CompleteAction == null)
                {
                    return;
                }

                if (_fireAction != null)
                    OnFire();

                CompleteAction();

                // Clearing the array stops later frames from running CompleteAction again. The
                // error handler clears it for the same reason.
                _particleSystems = null;

                return;

            }, ex =>
            {
                _particleSystems = null;
            });
    }

    /// <summary>
    /// Replaces all four actions at once, and any argument left out becomes null.
    /// </summary>
    public void SetEventAction(Action completeAction, Action damageAction = null, Action burstDamageAction = null, Action fireAction = null)
    {
        CompleteAction = completeAction;

        _damageAction = damageAction;

        _burstDamageAction = burstDamageAction;

        _fireAction = fireAction;
    }

    private void OnDamage()
    {
        if (_damageAction == null)
        {
            return;
        }

        _damageAction();
        // Cleared after it runs, so repeated damage events call it only once.
        _damageAction = null;
    }

    private void OnBurstDamage()
    {
        if (_burstDamageAction == null)
        {
            return;
        }

        _burstDamageAction();
        _burstDamageAction = null;
    }

    public void OnFire()
    {
        if (_fireAction == null)
        {
            return;
        }

        _fireAction();
        _fireAction = null;
    }

    public void OnCameraHorizontalFixedShake()
    {
        CameraController.Instance.OnHorizontalFixedShake();
    }

    public void OnCameraVerticalFixedShake()
    {
        CameraController.Instance.OnVerticalFixedShake();
    }

    private void OnCameraHorizontalShake(int playType)
    {
        // A playType of 0 passes true and any other value passes false.
        CameraController.Instance.OnHorizontalShake(playType == 0);
    }

    private void OnCameraVerticalShake(int playType)
    {
        CameraController.Instance.OnVerticalShake(playType == 0);
    }

    private void OnVerticalHorizontalFixedShake(int shakeType)
    {
        CameraController.Instance.OnVerticalHorizontalFixedShake((CameraAnimation.ShakeType)shakeType);
    }

    private void OnAnimationEnd()
    {
        if (gameObject.activeSelf == false || CompleteAction == null)
        {
            return;
        }

        CompleteAction();
        // Cleared after running, unlike the particle watcher, which keeps CompleteAction set.
        CompleteAction = null;
    }
}
