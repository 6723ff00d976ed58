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
            gameObject.transform.OnDisableAsObservable().First().Subscribe(_ => disposable.Dispose());
            return disposable;
        }

        public static IDisposable DisposeByOnDisable(this IDisposable disposable, Component component)
        {
            return disposable.DisposeByOnDisable(component.gameObject);
        }
    }
}
