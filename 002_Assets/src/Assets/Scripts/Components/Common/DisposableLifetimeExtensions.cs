/*
 * Ties the end of an IDisposable to a Unity object through UniRx triggers, and adds a dispose that
 * accepts null and returns null so a held field can be reassigned.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Assets.Scripts.Components.Common
{
    public static class DisposableLifetimeExtensions
    {
        /// <summary>
        /// 対象が無効になった時に破棄する
        /// </summary>
        public static IDisposable DisposeByOnDisable(this IDisposable disposable, GameObject gameObject)
        {
            // First() lets only the first disable dispose it, and then the trigger subscription
            // completes; enabling the object again starts nothing new.
            gameObject.transform.OnDisableAsObservable().First().Subscribe(_ => disposable.Dispose());
            // The same instance is returned so the call can end a Subscribe chain.
            return disposable;
        }

        public static IDisposable DisposeByOnDisable(this IDisposable disposable, Component component)
        {
            return disposable.DisposeByOnDisable(component.gameObject);
        }

        /// <summary>
        /// 破棄して null を返す（保持しているフィールドに代入し直す用）。null なら何もしない
        /// </summary>
        public static IDisposable DisposeAndReturnNull(this IDisposable disposable)
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
            // Use as _field = _field.DisposeAndReturnNull(); a later call on that field then finds
            // null and does nothing.
            return null;
        }
    }
}
